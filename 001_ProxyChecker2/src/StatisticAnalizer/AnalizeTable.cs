using CommonTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ProxyChecker2.StatisticAnalizer
{
    /// <summary>
    /// Таблица, которая содержит статистические данные. Для аналищера.
    /// Каждая колонка - состояние по ходу пути, строка - путь. В ячейке находятся совпадения включенных параметров
    /// для состояния, которое находится в этом же столбце, и в строке пути.
    /// </summary>
    public class AnalizeTable
    {
        private List<List<StatisticCost>> _table = new List<List<StatisticCost>>();
        public List<List<StatisticCost>> Table { get { return _table; } }

        /// <summary>
        /// Creates one empty row per path; columns are added later by the caller.
        /// </summary>
        public AnalizeTable(int waysCount)
        {
            for (int i = 0; i < waysCount; i++)
            {
                _table.Add(new List<StatisticCost>());
            }
        }
    }

    /// <summary>
    /// Информация для таблицы стоимости пути
    /// </summary>
    public class StatisticCost
    {
        /// <summary>
        /// Описывает временную метку
        /// </summary>
        public class TimeStamp
        {
            /// <summary>
            /// Временная метка, когда запись была добавлена
            /// </summary>
            public DateTime Time { get; set; }

            /// <summary>
            /// Количество счётчика
            /// </summary>
            public double Count{ get; set; }
        }

        /// <summary>
        /// Счетчики статистики
        /// </summary>
        private List<TimeStamp> _query = new List<TimeStamp>();
        public List<TimeStamp> Query
        {
            get
            {
                return _query;
            }
        }

        /// <summary>
        /// Периоды анализа
        /// </summary>
        public List<TimeSpan> Period { get; set; }

        /// <summary>
        /// Название
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Сортируемый параметр
        /// </summary>
        public int Value
        {
            get
            {
                int max = 0;
                DateTime now = DateTime.Now;
                foreach (TimeSpan span in this.Period)
                {
                    int currentMax = 0;
                    // Sums counts newer than the span; the list is scanned from the end, but every
                    // entry is still visited.
                    for (int i = Query.Count - 1; i >= 0; i--)
                    {
                        TimeStamp ts = Query[i];
                        if ((now - ts.Time) < span)
                        {
                            currentMax += (int)ts.Count;
                        }
                    }
                    // Divides by the Minutes component, so the spans here give per-minute rates. A
                    // span under one minute would divide by zero, and for an hour or more Minutes
                    // is not the total number of minutes.
                    currentMax /= span.Minutes;

                    // The highest rate over all periods wins. For example, a count of 30 in the
                    // last 5 minutes gives 6 for the 5-minute period even if the 20-minute rate is
                    // lower.
                    if (max < currentMax)
                        max = currentMax;
                }
                return max;
            }
        }

        /// <summary>
        /// Дополнительные свойства состояния
        /// </summary>
        public AnalizeData Data { get; set; }

        public StatisticCost()
        {
            // The default analysis windows are 20, 10, 5, 3 and 1 minutes; all are whole minutes,
            // as the division in Value requires.
            Period = new List<TimeSpan>()
            {
                new TimeSpan(0,20,0), new TimeSpan(0,10,0), new TimeSpan(0,5,0), new TimeSpan(0,3,0), new TimeSpan(0,1,0)
            };
        }
    }
}
