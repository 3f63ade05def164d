using System;
using System.Diagnostics;
using System.IO;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Действие для закрытия процессов, которые могут блокировать файлы в процессе установки
    /// </summary>
    public class KillProcessesAction : InstallerAction
    {
        #region InstallerAction Members

        /// <summary>
        /// Возвращает логичтескую стадию внутри процесса выполняемую данным действием
        /// </summary>
        public override string Name
        {
            get { return "Закрытие процессов"; }
        }

        /// <summary>
        /// Закрытие процессов, которые могут блокировать файлы в процессе установки
        /// </summary>
        public override bool Do()
        {
            try
            {
                // Progress is reported only at the start; no end percent is reported by this step.
                Processor.ReportProgress("Завершение процедуры установки.", StartPercent, true);

                Process[] apps = Process.GetProcesses();
                foreach (Process process in apps)
                {
                    // Reading MainModule can throw for processes that cannot be inspected, such as
                    // system processes or ones of another bitness; such processes are skipped
                    // silently so one failure does not stop the loop.
                    try
                    {
                        // This is a substring match on the full path, so any process whose
                        // executable path contains the installation folder path is killed,
                        // including ones in sibling folders whose names start with the same text.
                        if (process.MainModule.FileName.Contains(Path.GetFullPath(WorkingDirectory)))
                        {
                            Logger.Write("Остановка процесса " + process.ProcessName);
                            process.Kill();
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Выполнение действия " + this.Name + " закончилось исключением. " + ex, Logger.MessageStatus.Error);
                Processor.InstallProcessError("Ошибка при выполнении действия " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// В данной реалзиации действия отменяющего работу функции быть не может
        /// </summary>
        public override void Undo()
        {

        }

        #endregion

        /// <summary>
        /// Путь к папке с программой
        /// </summary>
        public string WorkingDirectory { get; set; }
    }
}
