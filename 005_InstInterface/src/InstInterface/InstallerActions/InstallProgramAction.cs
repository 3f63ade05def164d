using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using InstResources;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Дейстие для запуска программы
    /// </summary>
    public class InstallProgramAction : InstallerAction
    {
        /// <summary>
        /// Наименование ресурса с запускаемой программой
        /// </summary>
        public string ResourceName {get ; set;}

        /// <summary>
        /// Параметры запуска
        /// </summary>
        public string Parameters { get; set; }

        #region InstallerAction Members
        /// <summary>
        /// Возвращает логичтескую стадию внутри процесса выполняемую данным действием
        /// </summary>
        public override string Name
        {
            get { return "Запуск установщика"; }
        }

        /// <summary>
        /// Распаковывает программу из ресурсов во временную папку и запускает её
        /// </summary>
        public override bool Do()
        {
            string tempPath = null;

            this.Processor.ReportProgress(this.Name, this.StartPercent, true);

            // создаем временную папку для распаковки программы
            tempPath = string.Format("{0}Zenvalor_setup", Path.GetTempPath());
            if(!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);

            try
            {
                byte[] bytes = ResourcesProvider.GetResource(ResourceName);
                // The file name is the resource name placed directly in the temporary folder, so a
                // resource name containing path separators would point into subfolders that are
                // not created here.
                string fileName = string.Format(@"{0}\{1}", tempPath, ResourceName);

                File.WriteAllBytes(fileName, bytes);


                ProcessStartInfo startInfo = new ProcessStartInfo();

                startInfo.FileName = fileName;
                startInfo.Arguments = Parameters;

                Process process = new Process();
                process.StartInfo = startInfo;

                process.Start();
                // Blocks until the setup program exits, so ExitCode below is available and the
                // folder is not deleted while the program still runs from it.
                process.WaitForExit();

                int result = process.ExitCode;

                // проверка кода возврата
                if (SuccessCodes != null &&
                    SuccessCodes.Count > 0 &&
                    !SuccessCodes.Contains(result))
                {
                    throw new Exception("Ошибка при работе программы");
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Выполнение действия " + this.Name + " закончилось исключением. " + ex, Logger.MessageStatus.Error);
                Processor.InstallProcessError("Ошибка при выполнении действия " + ex.Message);
                return false;
            }

            finally
            {
                // Cleanup runs on success and on failure; a failure to delete only gets logged and
                // never changes the step's result.
                try
                {
                    // удаляем временную папку
                    if (Directory.Exists(tempPath))
                        Directory.Delete(tempPath, true);
                }
                catch (Exception ex)
                {
                    Logger.Write("Не удалось очистить временную папку: " + tempPath + ".\r\n" + ex, Logger.MessageStatus.Error);
                }
            }

            // Reached only when no exception occurred, because the catch block returns false
            // first.
            this.Processor.ReportProgress(this.Name, this.EndPercent, true);
            return true;
        }

        /// <summary>
        /// В данной реалзиации нет нужды выполнять действия отменяющего работу функции
        /// </summary>
        public override void Undo()
        { }
        #endregion

        public List<int> SuccessCodes;
    }
}
