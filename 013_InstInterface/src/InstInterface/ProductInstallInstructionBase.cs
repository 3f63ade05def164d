using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using InstInterface.InstallerActions;
using InstInterface.Requirements;

namespace InstInterface
{
    /// <summary>
    /// Базовый класс для работы с продуктом выполняет основные действия по установке продукта
    /// </summary>
    public abstract class ProductInstallInstructionBase : IProductInstallInstruction, IComparable
    {
        // в protected даем потомкам иметь доступ к данной переменной чтобы иметь информацию на каком это этапы установка, требуется для отражения в прогрессе
        protected int actionNumber = 0;

        // в protected даем потомкам иметь доступ к данной переменной
        protected int percens = 0;

        /// <summary>
        /// Действия для продукта
        /// </summary>
        protected List<InstallerAction> actions = new List<InstallerAction>();

        /// <summary>
        /// Ярлыки для продукта
        /// </summary>
        protected List<ProductShortcut> shortcuts = new List<ProductShortcut>();

        /// <summary>
        /// Лицензии для продукта
        /// </summary>
        protected List<InstInterface.ILicense> licenses = new List<ILicense>();

        /// <summary>
        /// Кастомные параметры продукта чтобы их можно было задавать снаружи
        /// </summary>
        protected Dictionary<string, string> customParams = new Dictionary<string, string>();

        /// <summary>
        /// Доступ к реализации интерфейса через который идет доступ к установщику
        /// </summary>
        IProductInstallInstructionProcessor instructionProcessor = null;

        /// <summary>
        /// Удалять ли при деинсталляции папку продукта в Program Files
        /// </summary>
        bool uninstallIsDeleteFromProgramFiles = true;

        /// <summary>
        /// Удалять ли при деинсталляции папку продукта в AppData
        /// </summary>
        bool uninstallIsDeleteFromAppdata = false;

        /// <summary>
        /// Описание обновляемого продукта
        /// </summary>
        ProductDescription updateProductDescription = null;

        /// <summary>
        /// Описание продукта
        /// </summary>
        public abstract ProductDescription ProductDescription { get; }

        /// <summary>
        /// Путь к данным продукта в AppData
        /// </summary>
        public abstract string ProductAppDataPath { get; }

        /// <summary>
        /// Если true то надо импортировать старые настройки
        /// </summary>
        bool importOldSettings = false;

        /// <summary>
        /// Если true то продукт обновляет старую версию
        /// </summary>
        bool onlyUpdateOldVersion = false;

        /// <summary>
        /// Выбранная операция - установка, обновление или удаление
        /// </summary>
        ProductInstructionStatusEnum status = ProductInstructionStatusEnum.None;

        #region методы и свойства интерфейса InstInterface

        /// <summary>
        /// Получаем список требований к системе
        /// </summary>
        /// <returns></returns>
        public abstract List<ProductRequirement> GetRequirements();

        /// <summary>
        /// Действия при установке продукта
        /// </summary>
        protected abstract List<InstallerAction> InstallActions();

        /// <summary>
        /// Действия при удалении продукта
        /// </summary>
        protected abstract List<InstallerAction> UninstallActions();

        /// <summary>
        /// Действия при обновлении продукта
        /// </summary>
        protected abstract List<InstallerAction> UpdateActions();

        /// <summary>
        /// Ярлыки продукта
        /// </summary>
        protected abstract List<ProductShortcut> GetShortcuts();

        /// <summary>
        /// Процесс, запускаемый после установки
        /// </summary>
        public abstract RunAfterProcessDesc GetRunAfterProcess();

        /// <summary>
        /// Доступ к реализации интерфейса через который идет доступ к установщику
        /// </summary>
        public IProductInstallInstructionProcessor InstructionProcessor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return instructionProcessor; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { instructionProcessor = value; }
        }

        /// <summary>
        /// Получаем список лицензий из продуктов которые ставятся
        /// </summary>
        public List<ILicense> Licenses
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return licenses;
            }
        }

        /// <summary>
        /// Если в данном свойстве true то программа будет удалять после деинсталляции из Program Files
        /// </summary>
        public bool UninstallIsDeleteFromProgramFiles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return uninstallIsDeleteFromProgramFiles; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { uninstallIsDeleteFromProgramFiles = value; }
        }

        /// <summary>
        /// Если в данном свойстве true то программа будет удалять после деинсталляции из AppData
        /// </summary>
        public bool UninstallIsDeleteFromAppData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return uninstallIsDeleteFromAppdata; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { uninstallIsDeleteFromAppdata = value; }
        }

        /// <summary>
        /// Path to product's folder
        /// </summary>
        public string InstallProductPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Needs InstructionProcessor to be set; it is null until assigned.
                ProductDescription pDescr = (ProductDescription)ProductDescription;
                return string.Format(@"{0}\{1}\{2}\{3}",
                    InstructionProcessor.InstallPath,
                    pDescr.Locale,
                    pDescr.Name,
                    pDescr.Version);
            }
        }

        /// <summary>
        /// Список ярлыков которые ставятся продуктом
        /// </summary>
        public List<ProductShortcut> ProductShortcuts
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return shortcuts; }
        }

        /// <summary>
        /// Обновленный продукт
        /// </summary>
        public ProductDescription UpdatedProduct
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return updateProductDescription; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { updateProductDescription = value; }
        }

        /// <summary>
        /// Если true то надо импортировать старые настройки в данный продукт
        /// </summary>
        public bool ImportOldSettings
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return importOldSettings; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { importOldSettings = value; }
        }

        /// <summary>
        /// Если true то продукт обновить старую версию а не ставить рядом с ней
        /// </summary>
        public bool OnlyUpdateOldVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return onlyUpdateOldVersion; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { onlyUpdateOldVersion = value; }
        }

        /// <summary>
        /// Операция которую надо выполнить в инсталлере
        /// </summary>
        public ProductInstructionStatusEnum Status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return status; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { status = value; }
        }

        /// <summary>
        /// Добавление параметров из вне, например для для установки папки и т.п.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCustomParam(string name, string value)
        {
            // Null or empty names are ignored silently, so GetCustomParam for them always returns
            // null.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // An existing name is overwritten, so the last value set wins and Add never throws on
            // a duplicate.
            if (customParams.ContainsKey(name))
            {
                customParams[name] = value;
                return;
            }

            customParams.Add(name, value);
        }

        /// <summary>
        /// Получить значение параметра, если его нет отдается null
        /// </summary>
        /// <param name="name"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCustomParam(string name)
        {
            return string.IsNullOrEmpty(name) ? null : (customParams.ContainsKey(name) ? customParams[name] : null);
        }

        /// <summary>
        /// Переопределяемые дополнительные действия продукта
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void DoCustomOperations()
        {
        }

        /// <summary>
        /// Конвертирование файла изображения в String формат base64 в объект Image
        /// </summary>
        /// <param name="base64String">Файл в формате String base64</param>
        /// <returns>Объект Image</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Image Base64ToImage(string base64String)
        {
            // Convert base 64 string to byte[]
            byte[] image = Convert.FromBase64String(base64String);

            // Convert byte[] to Image
            MemoryStream ms = new MemoryStream(image, 0, image.Length);
            {
                // The stream was already created over these bytes. This write overwrites them with
                // the same data and leaves the position at the end. Image.FromStream with
                // validation still reads the image.
                ms.Write(image, 0, image.Length);
                // GDI+ needs the stream open for as long as the Image is used, so the stream is
                // left open and is released together with the image.
                return Image.FromStream(ms, true);
            }
        }

        /// <summary>
        /// Иниализация акций продукта в зависимости от выбранной операции.
        /// При обновлении путь установки берется из обновляемого продукта.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void InitActions()
        {
            // Only actions are cleared. Shortcuts keep accumulating, so calling this twice for
            // Install or Update duplicates them.
            actions.Clear();

            switch (Status)
            {
                case ProductInstructionStatusEnum.Install:
                    actions.AddRange(InstallActions());
                    shortcuts.AddRange(GetShortcuts());
                    break;

                case ProductInstructionStatusEnum.Uninstall:
                    actions.AddRange(UninstallActions());
                    break;

                case ProductInstructionStatusEnum.Update:
                    // Update requires UpdatedProduct to be set before DoActions runs; with null
                    // this throws before any action starts.
                    if (UpdatedProduct.OldInstallStyle)
                    {
                        // Old-style installs keep the product directly under the root, so only the
                        // last \Name part is removed.
                        string oldName = string.Format(@"\{0}", UpdatedProduct.Name);
                        int nameIndex = UpdatedProduct.InstallDir.LastIndexOf(oldName, StringComparison.Ordinal);
                        InstructionProcessor.InstallPath = nameIndex < 0 ? UpdatedProduct.InstallDir : UpdatedProduct.InstallDir.Remove(nameIndex, oldName.Length);
                    }
                    else
                    {
                        string[] strpath = UpdatedProduct.InstallDir.Split(new string[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);

                        // Non-old-style install dirs end in locale\name\version, as
                        // InstallProductPath builds them; dropping the last three segments gives
                        // the root. A root of C:\P with locale ru, name X and version 1.0 gives
                        // C:\P\ru\X\1.0, which maps back to C:\P. Fewer than three segments make
                        // the count negative and Join throws.
                        InstructionProcessor.InstallPath = string.Join(@"\", strpath, 0, strpath.Length - 3);
                    }

                    actions.AddRange(UpdateActions());
                    shortcuts.AddRange(GetShortcuts());
                    break;

                // None, or any other status, leaves the list empty. DoActions then goes straight
                // to post actions and reports success.
                default:
                    break;
            }
        }

        /// <summary>
        /// Выполнение установка - вызывается в последний момент из класса в котором у нас информация о продукте и в потоке этот метод выполняется
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void DoActions()
        {
            InstructionProcessor.ReportProgress("Starting installation", 0, true);

            InitActions();

            // actionNumber stays on the failed or throwing step after an early return, and
            // RollbackActions undoes from that index down to 0. The failed step itself is undone
            // too.
            actionNumber = 0;

            for (; actionNumber < actions.Count; actionNumber++)
            {
                // Processor and Product are set just before each Do, so action lists built by
                // derived classes need not set them.
                actions[actionNumber].Processor = InstructionProcessor;

                actions[actionNumber].Product = this;

                // An action's end percent is the next action's start percent, or 100 for the last
                // one. This assumes derived lists give StartPercent values in ascending order.
                // Starts of 0, 40 and 70 give ranges 0-40, 40-70 and 70-100.
                int apcMax = actionNumber < actions.Count - 1 ? actions[actionNumber + 1].StartPercent : 100;

                actions[actionNumber].EndPercent = apcMax;

                try
                {
                    Logger.Write(string.Format("DoActions:{0}", actions[actionNumber].Name));

                    bool result = actions[actionNumber].Do();

                    Logger.Write(string.Format("Action '{0}' with status '{1}' done.", actions[actionNumber].Name, result));

                    if (result == false)
                    {
                        // A false result is reported as a user abort only when the processor says
                        // so; otherwise the failing step is named.
                        if (InstructionProcessor.IsAbortedByUser == false)
                        {
                            InstructionProcessor.InstallProcessError(string.Format("Cannot install, step '{0}' failed", actions[actionNumber].Name));
                        }
                        else
                        {
                            InstructionProcessor.InstallProcessError("Installation is aborted");
                        }

                        // On failure InstallProcessDone is not called here. The error report is
                        // the only signal, and post actions are skipped.
                        return;
                    }
                }
                catch (Exception ex)
                {
                    InstructionProcessor.InstallProcessError("Error on step: " + ex.Message);
                    return;
                }
            }// for

            // Uninstall runs the folder cleanup in this thread with no time limit. Install and
            // update run PostActions on a separate thread instead.
            if (Status == ProductInstructionStatusEnum.Uninstall)
            {
                UninstallPostActions();
            }
            else
            {
                InstructionProcessor.ReportProgress("Running post actions", 100, true);

                // Пост акшены для продукта
                try
                {
                    Thread th1 = new Thread(PostActions);

                    th1.Start();

                    int count = 0;

                    // Polling goes on while the thread is alive, also while it sleeps or blocks
                    // in WaitSleepJoin, so the limit applies to the whole of PostActions.
                    while (th1.IsAlive)
                    {
                        Thread.Sleep(1000);

                        count++;

                        // The limit is about 61 one-second polls, so PostActions gets roughly one
                        // minute.
                        if (count > 60)
                        {
                            // Thread.Abort raises ThreadAbortException inside PostActions at any
                            // point. Overrides should expect to be cut off mid-step.
                            th1.Abort();

                            InstructionProcessor.ReportProgress("Post actions aborted by timeout", 100, true);

                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    InstructionProcessor.ReportProgress("Error in post actions: " + ex.Message, 100, true);
                }

                // This is reported even after a timeout or an error above, so progress always ends
                // with this message.
                InstructionProcessor.ReportProgress("Post actions done", 100, true);
            }

            InstructionProcessor.ReportProgress("Installation done", 100, true);

            // The one-second pause gives the last progress message time to show before completion
            // is signalled.
            Thread.Sleep(1000);

            // True is signalled even when post actions timed out or threw; only action-step
            // failures return early.
            InstructionProcessor.InstallProcessDone(true);
        }

        /// <summary>
        /// Вызывается в случае если произошла ошибка инсталляции и надо выполнить действия чтобы продукт удалился
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void RollbackActions()
        {
            // If DoActions finished, actionNumber equals actions.Count and this index is out of
            // range. The first pass then throws, the catch logs it, and the loop goes on downward.
            // An empty list gives index 0 on an empty list and the same logged exception.
            int oldActionNumber = actionNumber;

            // Each Undo has its own try, so one failing undo does not stop the earlier steps from
            // rolling back.
            for (; oldActionNumber >= 0; oldActionNumber--)
            {
                try
                {
                    Logger.Write(string.Format("RollBack single action {0}", actions[oldActionNumber].Name));
                    actions[oldActionNumber].Undo();
                }
                catch(Exception ex)
                {
                    Logger.Write("RollbackActions: Exception: " + ex,
                        Logger.MessageStatus.Warning);
                }
            }

            // Rollback always ends by signalling completion with false, whatever the individual
            // undos did.
            InstructionProcessor.ReportProgress("Rollback done", 0, true);

            Thread.Sleep(1000);

            InstructionProcessor.InstallProcessDone(false);
        }

        /// <summary>
        /// Переопределяемая операция выполняемая после установки
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void PostActions()
        {
        }

        /// <summary>
        /// Пост-акшены для деинсталяции приложения
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UninstallPostActions()
        {
            Logger.Write("UninstallIsDeleteFromProgramFiles=" + UninstallIsDeleteFromProgramFiles.ToString());

            // удаляем программу - Program Files
            if (UninstallIsDeleteFromProgramFiles == true)
            {
                try
                {
                    // This path is built from ChosenPath, while InstallProductPath uses
                    // InstallPath. Both follow the root\locale\name\version layout. Recursive
                    // delete removes only the version folder, not the shared locale or name
                    // parents.
                    Directory.Delete(string.Format(@"{0}\{1}\{2}\{3}",
                        InstructionProcessor.ChosenPath, this.ProductDescription.Locale, ((ProductDescription)ProductDescription).Name,
                        ProductDescription.Version), true);

                    Logger.Write("UninstallPostActions: program files removed");
                }
                catch (Exception e)
                {
                    // Delete failures are only logged as warnings, so uninstall still completes
                    // when files are locked or missing.
                    Logger.Write("UninstallPostActions: " + e, Logger.MessageStatus.Warning);
                }
            }

            Logger.Write("UninstallPostActions: UninstallIsDeleteFromAppData==" + UninstallIsDeleteFromAppData.ToString());

            if (UninstallIsDeleteFromAppData == true)
            {
                try
                {
                    Logger.Write("Deleting of AppData invoked:" + ProductAppDataPath);

                    string d = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                    // An empty ProductAppDataPath skips the delete. Without this check,
                    // Path.Combine would return the AppData root itself and the recursive delete
                    // would target it.
                    if (!string.IsNullOrEmpty(ProductAppDataPath))
                    {
                        // A rooted ProductAppDataPath makes Path.Combine ignore the AppData
                        // folder, so the delete then targets that path directly.
                        Directory.Delete(Path.Combine(d, ProductAppDataPath), true);

                        Logger.Write("Cleaning of AppData done");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write("UninstallPostActions: AppData: " + ex, Logger.MessageStatus.Warning);
                }
            }
        }

        #endregion

        #region Реализация интерфейса IComparable

        /// <summary>
        /// Реализация метода CompareTo интерфейса IComparable для кастомного сравнения объектов
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(object obj)
        {
            // Приводим к интерфейсу ...
            IProductInstallInstruction prod = obj as IProductInstallInstruction;

            if (prod == null)
            {
                // Anything that is not an instruction, including null, sorts before this one, so
                // comparisons with other types are not symmetric.
                return -1;
            }

            // Ordering uses only TypeID, so products with the same type compare equal whatever
            // their version or locale.
            return ProductDescription.TypeID.CompareTo(prod.ProductDescription.TypeID);
        }
      
        #endregion
    };
}
