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
                        // Only processes whose executable lies inside the installation folder
                        // (the folder path followed by a separator) are killed.
                        string folder = Path.GetFullPath(WorkingDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        if (process.MainModule.FileName.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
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
