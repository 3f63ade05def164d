/*
 * For each license in Licenses, the code queues three actions in one composite action: save the
 * license content to a file, extract that file as an archive into its own folder with
 * registration, and then delete the file on a background thread. The saved file's path is either
 * CustomSaveDir, or it is built from an install directory and a product description. The processor
 * and product of this action are used when they are set, and the Custom values are used otherwise.
 * After the loop, the composite gets this action's product, processor and progress range, and its
 * Do result becomes this action's result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.CompilerServices;

namespace InstInterface.InstallerActions
{
    public class SetLicensesAction : InstallerAction
    {
        /// <summary>
        /// Holds the queued save, extract and delete steps. Do fills this list and then runs it.
        /// </summary>
        private CompositeAction extractLicenses = new CompositeAction();

        private List<ILicense> licenses;
        private String customInstallDir;
        private ProductDescription customProduct;
        private String customSaveDir;
        private string localExtractDirectory;

        /// <summary>
        /// Определяет поведение действия при вызове метода Do(). Если равно TRUE, происходит установка. Если
        /// FALSE, происходит уведомление процессора установки об ошибке.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Do()
        {
            // Each license adds three actions in a fixed order. Extraction reads the file that the
            // save step writes, and deletion has to come after extraction.
            foreach (ILicense license in Licenses)
            {
                String savePath;

                if (license == null)
                    Logger.WriteE("Лицензия не задана");

                // A null or empty CustomSaveDir means the path is built here. Otherwise the same
                // CustomSaveDir path is used for every license in the list.
                if (String.IsNullOrEmpty(CustomSaveDir))
                {
                    String saveFileLocalDir;
                    // The processor's install path is used when a processor is attached.
                    // CustomInstallDir is the fallback for running without one.
                    if (Processor == null)
                        saveFileLocalDir = CustomInstallDir;
                    else
                        saveFileLocalDir = Processor.InstallPath;

                    ProductDescription p;
                    // Product.ProductDescription is used when Product is set. CustomProduct is the
                    // fallback.
                    if (Product == null)
                        p = CustomProduct;
                    else
                        p = Product.ProductDescription;

                    // Only placeholders {0} to {3} appear, so the fifth argument is not part of
                    // the result. The directory is joined with no separator, so it must end with
                    // one. For example, "C:\App\", Locale "ru", Name "Prod" and Version "1.0" give
                    // "C:\App\oru_Prod.1.0.rtf".
                    savePath = String.Format("{0}o{1}_{2}.{3}.rtf", saveFileLocalDir, p.Locale, p.Name, p.Version, this.LocalExtractDirectory);
                }
                else
                    savePath = CustomSaveDir;

                extractLicenses.Actions.Add(new SaveFileAction
                {
                    SavePath = savePath,
                    FileContent = license.Content
                });

                // The target folder is the folder of the saved file, so the extracted files land
                // beside it.
                extractLicenses.Actions.Add(new ExtractFilesAction
                                            {
                                                TargetDir = Path.GetDirectoryName(savePath),
                                                ArchivePath = savePath,
                                                NeedRegister = true,
                                                FilesOnly = true
                                            });

                extractLicenses.Actions.Add(new CustomAction
                                            {
                                                CustomName = "Удаление временного файла лицензии",
                                                DoFunc = () =>
                                                             {
                                                                 // The step blocks for one second before it starts
                                                                 // the deletion.
                                                                 Thread.Sleep(1000);
                                                                 try
                                                                 {
                                                                     // Deletion runs on a new thread, so this step
                                                                     // returns at once. Any error from the delete or from
                                                                     // starting the thread is swallowed, so this step
                                                                     // always reports true.
                                                                     new System.Threading.Thread(() =>
                                                                            {
                                                                                try
                                                                                {
                                                                                    File.Delete(savePath);
                                                                                }
                                                                                catch
                                                                                {
                                                                                }
                                                                            }).Start();
                                                                 }
                                                                 catch
                                                                 {
                                                                 }

                                                                 return true;
                                                             }
                                            });
            }

            // Handing these over lets the composite use the same processor and report progress
            // within this action's StartPercent to EndPercent range.
            extractLicenses.Product = Product;
            extractLicenses.Processor = Processor;
            extractLicenses.StartPercent = StartPercent;
            extractLicenses.EndPercent = EndPercent;

            return extractLicenses.Do();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
        }

        /// <summary>
        /// Название действия.
        /// </summary>
        public override string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Не отображать лицензию при установке"; }
        }

        /// <summary>
        /// Do iterates this list directly, so it must be set before Do runs.
        /// </summary>
        public List<ILicense> Licenses
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return licenses; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { licenses = value; }
        }

        /// <summary>
        /// Read only when Processor is null.
        /// </summary>
        public String CustomInstallDir
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return customInstallDir; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { customInstallDir = value; }
        }
        /// <summary>
        /// Read only when Product is null.
        /// </summary>
        public ProductDescription CustomProduct
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return customProduct; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { customProduct = value; }
        }
        /// <summary>
        /// When non-empty, this value is used as the complete file path of the saved license, and
        /// its parent folder becomes the extraction target.
        /// </summary>
        public String CustomSaveDir
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return customSaveDir; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { customSaveDir = value; }
        }

        public string LocalExtractDirectory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return localExtractDirectory; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { localExtractDirectory = value; }
        }
    }
}
