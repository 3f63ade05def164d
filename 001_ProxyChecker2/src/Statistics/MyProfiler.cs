using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace ProxyChecker2.Statistics
{
    /// <summary>
    /// Данный класс служит для статистического анализа фрагментов кода.
    /// </summary>
    public class MyProfiler
    {
        /// <summary>
        /// Список ВСЕХ записей
        /// </summary>
        public static List<MyProfilerNote> Notes = new List<MyProfilerNote>();

        /// <summary>
        /// Записывает информацию об одном фрагменте кода.
        /// В случае если она уже была записана, то изменяет её, вычесляя среднее арифметическое времени выполнения.
        /// </summary>
        /// <param name="note">Фрагмент кода, который нужно записать.</param>
        public static void WriteNote(MyProfilerNote note)
        {
            // Если в коллекции записей уже есть такие записи
            if (Notes.Contains(note))
            {
                // Notes is a static List with no lock, so notes written from several threads can
                // corrupt it.
                MyProfilerNote foundedNote = Notes.Find(n => n.Name == note.Name);
                foundedNote.LastTime = note.Time;
                foundedNote.Iteration++;
                // Running mean: with mean 100 after 3 runs and a new time of 200, the mean becomes
                // (100*3+200)/4 = 125.
                foundedNote.Time = (long)((double)(foundedNote.Time * (foundedNote.Iteration - 1) + foundedNote.LastTime) / foundedNote.Iteration);
            }
            else
                // Если таких записей нет, просто добавляет
                Notes.Add(note);

        }
    }

    /// <summary>
    /// Основной класс для работы данного пространства имён.
    /// Служит для одной записи о фрагменте кода. При выполнении операции, фрагмент кода записывается в
    /// коллекцию таких методов и выполняется статистическая обработка
    /// </summary>
    public class MyProfilerNote
    {
        /// <summary>
        /// Название фрагмента кода
        /// </summary>
        [DisplayName("Операция")]
        [ReadOnly(false)]
        public string Name { get; set; }

        /// <summary>
        /// Значение последнего времени исполнения кода
        /// </summary>
        [DisplayName("Последнее время")]
        [ReadOnly(true)]
        public long LastTime { get; set; }

        /// <summary>
        /// Среднее арифметическое времени выполнения данного фрагмента кода
        /// </summary>
        [DisplayName("Среднее время")]
        [ReadOnly(true)]
        public long Time { get; set; }

        /// <summary>
        /// Число итераций для данного фрагмента кода
        /// </summary>
        [DisplayName("Число итераций")]
        [ReadOnly(true)]
        public long Iteration { get; set; }

        /// <summary>
        /// Equality uses only Name, so Contains finds an earlier note with the same name.
        /// GetHashCode is not overridden, so hashed collections do not see this equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            MyProfilerNote note = obj as MyProfilerNote;
            if (note == null)
                return false;
            return Name == note.Name;
        }
    }

    /// <summary>
    /// Помощник при написании кода для анализа.
    /// Достаточно в начале метода сообщить using (new MyProfilerHelper("Название метода"))
    /// и всю работу метода будет взвешена, также пометка будет добавлена в экран статистики
    /// </summary>
    public class MyProfilerHelper : IDisposable
    {
        private readonly string _name;
        private readonly Stopwatch _stopwatch;

        /// <summary>
        /// Создаёт экземпляр и запускает StopWatch
        /// </summary>
        /// <param name="name">Название метода</param>
        public MyProfilerHelper(string name)
        {
            // Timing runs from construction until Dispose, so put the using block around the whole
            // section being measured.
            _name = name;
            _stopwatch = Stopwatch.StartNew();
        }

        /// <summary>
        /// Выполняется по окончанию работы метода
        /// </summary>
        public void Dispose()
        {
            // Формирует отчёт
            MyProfilerNote note = new MyProfilerNote()
            {
                Name = _name,
                Time = _stopwatch.ElapsedMilliseconds,
                LastTime = _stopwatch.ElapsedMilliseconds,
                Iteration = 1
            };

            // И вносит его в статистику
            MyProfiler.WriteNote(note);
        }
    }
}
