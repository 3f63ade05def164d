/*
 * Describes one product's installation to a base installer framework: product metadata, system
 * requirements, shortcuts, a program to offer after setup, and ordered action lists for install,
 * uninstall, update and reinstall. Each action carries a StartPercent that places it on the
 * progress scale. Update and reinstall rebuild the install and uninstall lists and squeeze each
 * into one half of the 0 to 100 range. Install registers the product and extracts the packed
 * program into InstallProductPath. When an old-style earlier install exists, it also copies that
 * install's data and chosen settings into the AppData folder named by ProductAppDataPath, then
 * extracts default settings there and patches Configuration.xml. The private helpers catch their
 * own exceptions, so a failed file step only logs or is ignored.
 */
using InstInterface;
using InstInterface.InstallerActions;
using InstInterface.Requirements;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Instructions
{
    public class Instructions : ProductInstallInstructionBase
    {
        /// <summary>
        /// These three constants feed the description, the name of the packed archive and the
        /// shortcut names, so changing one changes all of them together.
        /// </summary>
        private const string ProductName = "ZenvalorProxyChecker Demo";
        private const string ProductVersion = "3.8.2.0";
        private const string ProductLocale = "EN";

        public Instructions()
        {
            // The custom parameter is passed as the string "true", not as a bool.
            AddCustomParam("IsFreeDemo", "true");
            OnlyUpdateOldVersion = false;
        }

        public override ProductDescription ProductDescription
        {
            get
            {
                // Only a locale of "RU" in any letter case gives "ru". Every other locale,
                // including the current "EN", falls back to "en" in the three help links below.
                string lang = string.Equals(ProductLocale, "RU", StringComparison.OrdinalIgnoreCase) ? "ru" : "en";

                // The getter builds a new description on every read, including the icon decoding
                // below. GetShortcuts reads this property twice per shortcut name.
                var description = new ProductDescription()
                {
                    Manufacturer = "CyneRex",
                    Name = ProductName,
                    TypeID = "22222222-5048-4da3-8267-65a25fc1157c",
                    BuildId = "234972.02.05.2025",
                    BuildDate = new DateTime(2025, 2, 5),
                    Version = ProductVersion,

                    Locale = ProductLocale,
                    ProductType = ProductTypeEnum.Demo,

                    UninstallIconName = @"\Progs\ProxyChecker.exe",

                    HelpLink = $"http://www.product-site.example/{lang}/products/proxychecker/",
                    URLInfoAbout = $"http://www.product-site.example/{lang}/products/proxychecker/",
                    URLUpdateInfo = $"http://www.product-site.example/{lang}/products/proxychecker/",

                    ProductSize = 495
                };

                // If the embedded image fails to decode, the exception is swallowed and the
                // description is returned with Icon left unset, so a bad image never stops the
                // install.
                try
                {
                    description.Icon = Base64ToImage("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAHmSURBVDhPYxgFCHBQX1LxmL5E+gl9ieJTpnKON1z1maFSYHDMQFLyqIFE/FGg/GFzRZfL7kZMUCkGhpMGEvU3jCR+HtCX/L9FV+I/kP3/rrHkhbsuurr3jMRZrxhJNt41kvh6WF/i/y6g/EVDyf+nTWT23Giv4mM4ZSIb98BY4v8yLfHfyyzUehboSBXN1ZG+dFJf/P9TR40ND4wkdrw3lfi/WUf853Jz1WnLjBSKFmhL3H5gJP7/nI3aTIbrRpLH7hqI/d/hb18OdRDDBVtV9guu+uW3TKVffTST+L/bWPb5sVgfG6g0w41Aa907huL/7ptJv2O4YSjx4Zq+6P/HOZGmUHmGM6ZyitcNxW+8MJH4v0ZX6uEVG5UZ5/XFvaDSDHdDHBQvGor/vQb0FgNQwZ5LhhL/DxjLHjhtqWx1xEAy84KhxNtzRpL/5+jL3b3sqme/E+jvm8aSf88bSvSdM5SwOaQvse0yUM8yc9UTDHN9HS271cS+bQUqAgXSPgOp/3MM5P/36MmfuNheJblJQ5ixUU2idxZQ7JCRzP+DQDXrdCT+N6qI/pjl52gHdlKHlrRxkark2lxliUulalJHu821cl/U57GBJaEgX0XcM09ZYkuWssTlTGWJTQ0akmZQqREOGBgAc6C6Ovt1f7cAAAAASUVORK5CYII=");
                }
                catch { }

                return description;
            }
        }

        /// <summary>
        /// Requirements are returned in the order they are added here.
        /// </summary>
        public override List<ProductRequirement> GetRequirements()
        {
            var reqiurementsList = new List<ProductRequirement>();

            reqiurementsList.Add(new WindowsXPRequirement { MinVersion = "3.1.2.0" });
            // A required free-memory amount of zero means the memory requirement is present but
            // asks for nothing.
            reqiurementsList.Add(new AmountOfFreeMemoryRequirement { NeedFreeMemory = 0 });

            reqiurementsList.Add(new WMIRequirement());
            reqiurementsList.Add(new BitGuardWarningRequirement());

            // The runtime installer runs with /norestart. Exit codes 1641 and 3010 appear in both
            // lists, so they count as success but also mark a reboot. Code 0 is plain success.
            reqiurementsList.Add(new DotNetFrameworkRequirement
            {
                VersionDotNet = "v4.8.0",
                ResourceName = "dotnet",
                Parameters = "/norestart",
                SuccessCodes = new List<int> { 0, 1641, 3010 },
                RebootCodes = new List<int> { 1641, 3010 },
            });
            // The four redistributable entries differ only in year and bitness. The two x64
            // entries are flagged OnlyForx64, and the 2015 pair also accepts 1638 as a success
            // code.
            reqiurementsList.Add(new RedistributableRequirement { ResourceName = "vcredist2013x86", Version = "2013 x86",
                Link = "https://www.microsoft.com/en-US/download/details.aspx?id=40784",
                Parameters = $"/q /norestart", SuccessCodes = new List<int> { 0, 3010, 5100 } });
            reqiurementsList.Add(new RedistributableRequirement { ResourceName = "vcredist2013x64", Version = "2013 x64", OnlyForx64 = true,
                Link = "https://www.microsoft.com/en-US/download/details.aspx?id=40784",
                Parameters = $"/q /norestart", SuccessCodes = new List<int> { 0, 3010, 5100 } });
            reqiurementsList.Add(new RedistributableRequirement { ResourceName = "vcredist2015x86", Version = "2015 x86",
                Link = "https://www.microsoft.com/en-US/download/details.aspx?id=48145",
                Parameters = $"/q /norestart", SuccessCodes = new List<int> { 0, 1638, 3010, 5100 } });
            reqiurementsList.Add(new RedistributableRequirement { ResourceName = "vcredist2015x64", Version = "2015 x64", OnlyForx64 = true,
                Link = "https://www.microsoft.com/en-US/download/details.aspx?id=48145",
                Parameters = "/q /norestart", SuccessCodes = new List<int> { 0, 1638, 3010, 5100 } });
            return reqiurementsList;
        }

        /// <summary>
        /// This relative path is combined with the user's roaming ApplicationData folder by the
        /// copy, extract and settings-update steps below, so all of them point at the same folder.
        /// </summary>
        public override string ProductAppDataPath => @"CyneRex\ProxyChecker\3";

        protected override List<InstallerAction> InstallActions()
        {
            var installerActions = new List<InstallerAction>();

            var registerProductAction = new RegisterProductAction
            {
                StartPercent = 0,
            };

            // Spaces are removed after the parts are joined. For example, name "A B", locale "EN"
            // and version "1.0" give "AB-EN-v1.0.pack". The archive inside the installer stream
            // must carry exactly this name.
            string productZipName = (ProductName + "-" + ProductLocale + "-v" + ProductVersion + ".pack").Replace(" ", "");

            // FromStream with NeedRegister extracts the program archive into the install folder.
            // This must happen before the settings steps and the uninstaller, which sit at higher
            // percentages.
            var extractFilesAction = new ExtractFilesAction
            {
                StartPercent = 10,
                NeedRegister = true,
                FromStream = true,
                ArchivePath = productZipName,
                TargetDir = InstallProductPath
            };

            
            CopyFolderAction copyDataFolderAction = null;
            CopyFolderAction copySettingsFolderAction = null;

            // An old-style previous install forces settings import. ImportOldSettings may also
            // already be true from the base class, which is why the next check reads the property
            // rather than repeating this condition.
            if (UpdatedProduct != null && UpdatedProduct.OldInstallStyle) { ImportOldSettings = true; }
            if (ImportOldSettings)
            {
                // Data from the old install's Progs\Data folder goes to the AppData Data folder.
                // This runs at 71, before the default settings are extracted at 80.
                copyDataFolderAction = new CopyFolderAction
                {
                    StartPercent = 71,
                    FolderPath = $"{UpdatedProduct.InstallDir}\\Progs\\Data",
                    CopyFolderPath = $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\\{ProductAppDataPath}\\Data",
                };

                // Only the four whitelisted settings files are carried over from the old Settings
                // folder. Anything else there is left behind.
                copySettingsFolderAction = new CopyFolderAction
                {
                    StartPercent = 73,
                    FolderPath = $"{UpdatedProduct.InstallDir}\\Progs\\Settings",
                    CopyFolderPath = $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\\{ProductAppDataPath}\\Settings",
                    WhiteList = new List<string> { "globalsettings.settings", "Configuration.xml", "ProxyParsingStructs.xml", "ProxyChecker_FirstRunMessageShowed" }
                };
            }

            // Default settings are extracted into AppData with Overwrite off. Because this runs
            // after the old-settings copies at 71 and 73, it is meant to fill in missing files
            // without replacing the ones carried over.
            var copySettings = new ExtractFilesAction
            {
                StartPercent = 80,
                NeedRegister = false,
                ArchiveResource = "settings",
                Overwrite = false,
                TargetDir = $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\\{ProductAppDataPath}",
            };

            var createUninstaller = new CreateUninstallerAction
            {
                StartPercent = 90,
                UninstallDllName = "Instructions.dll",
                UninstallResourceName = "uninstall",
            };

            // License data is set at 95, and files are looked up relative to the extracted Progs
            // folder.
            var readTokensAction = new SetLicensesAction
            {
                StartPercent = 95,
                Licenses = Licenses,
                LocalExtractDirectory = "Progs"
            };

            var clearData = new CustomAction { CustomName = "Clear AppData", StartPercent = 99, DoFunc = ClearPreviousAppData };
            // Both custom actions are given 99, so the progress bar stays near the end while they
            // run.
            var updateSettings = new CustomAction { CustomName = "Update settings", StartPercent = 99, DoFunc = UpdateSettings };
            
            installerActions.Add(registerProductAction);
            installerActions.Add(extractFilesAction);
            // The copy actions join the list only for an old-style previous install. When
            // ImportOldSettings is true for another reason, the two copy actions are built but
            // never run.
            if (UpdatedProduct != null && UpdatedProduct.OldInstallStyle)
            {
                installerActions.Add(copyDataFolderAction);
                installerActions.Add(copySettingsFolderAction);
            }
            installerActions.Add(copySettings);
            installerActions.Add(createUninstaller);
            // updateSettings runs last, so it patches Configuration.xml after the old-settings
            // copy and the default extraction have put a copy of that file in place.
            installerActions.Add(updateSettings);

            return installerActions;
        }

        protected override List<InstallerAction> UninstallActions()
        {
            var installerActions = new List<InstallerAction>();

            // With no updated product, an empty registry path is passed, so the file list comes
            // from nothing registered.
            var getFileListUninstall = new GetFileListAction { StartPercent = 0, RegistryPath = UpdatedProduct != null ? UpdatedProduct.RegistryPath : string.Empty };
            // The remove step takes its path list from the file-list action that runs just before
            // it. The two must stay in this order.
            var removeFiles1 = new RemoveFilesAction { StartPercent = 10, PathList = getFileListUninstall.PathList };
            // Unregistering runs last, at 90, after the files are gone.
            var unregisterAction = new UnregisterProductAction() { StartPercent = 90, Updated = UpdatedProduct };
            
            installerActions.Add(getFileListUninstall);
            installerActions.Add(removeFiles1);
            installerActions.Add(unregisterAction);

            return installerActions;
        }

        /// <summary>
        /// Install actions are halved into the first half, and uninstall actions are moved into the
        /// second half. For example, extract at 10 becomes 5, and unregister at 90 becomes 50 + 45
        /// = 95. The new version is therefore installed before the old one's files are removed.
        /// </summary>
        protected override List<InstallerAction> UpdateActions()
        {
            var list = new List<InstallerAction>();
            var installActions = InstallActions();
            var uninstallActions = UninstallActions();
            foreach (var act in installActions)
            {
                act.StartPercent = (act.StartPercent / 2);
            }
            foreach (var act in uninstallActions)
            {
                act.StartPercent = 50 + (act.StartPercent / 2);
            }
            list.AddRange(installActions);
            list.AddRange(uninstallActions);
            return list;
        }

        /// <summary>
        /// This is the mirror of UpdateActions. Uninstall actions take the first half and install
        /// actions the second, so remove at 10 becomes 5 and extract at 10 becomes 55.
        /// </summary>
        protected override List<InstallerAction> ReinstallActions()
        {
            var list = new List<InstallerAction>();
            var installActions = InstallActions();
            var uninstallActions = UninstallActions();
            foreach (var act in uninstallActions)
            {
                act.StartPercent = (act.StartPercent / 2);
            }
            foreach (var act in installActions)
            {
                act.StartPercent = 50 + (act.StartPercent / 2);
            }
            list.AddRange(uninstallActions);
            list.AddRange(installActions);
            return list;
        }

        /// <summary>
        /// Each shortcut target and icon is the install path joined with Progs\ProxyChecker.exe, or
        /// with Progs\Diagnostic.exe for the diagnostic shortcut.
        /// </summary>
        protected override List<ProductShortcut> GetShortcuts()
        {
            var shorcuts = new List<ProductShortcut>();
            var binPath = InstallProductPath;

            var zenvalorDesk = new ProductShortcut
            {
                Destination = ShortcutDestinationEnum.ProgMenu,
                Name = $"ProxyChecker {ProductDescription.Locale} {ProductDescription.Version}",
                IconLocation = Path.Combine(binPath, "Progs\\ProxyChecker.exe"),
                TargetPath = Path.Combine(binPath, "Progs\\ProxyChecker.exe")
            };

            var zenvalorPath = new ProductShortcut
            {
                Destination = ShortcutDestinationEnum.Desktop,
                Name = $"ProxyChecker {ProductDescription.Locale} {ProductDescription.Version}",
                IconLocation = Path.Combine(binPath, "Progs\\ProxyChecker.exe"),
                TargetPath = Path.Combine(binPath, "Progs\\ProxyChecker.exe")
            };

            shorcuts.Add(zenvalorDesk);
            shorcuts.Add(zenvalorPath);

            var diagnostic = new ProductShortcut
            {
                Destination = ShortcutDestinationEnum.Desktop,
                Name = "Diagnostic",
                IconLocation = Path.Combine(binPath, "Progs\\Diagnostic.exe"),
                TargetPath = Path.Combine(binPath, "Progs\\Diagnostic.exe")
            };

            shorcuts.Add(diagnostic);

            return shorcuts;
        }

        /// <summary>
        /// Выполать какие-либо действия при установке продукта после
        /// извлечения файлов и моментаульных настроек
        /// </summary>
        public override void DoCustomOperations()
        {
        }

        public override void PostActions()
        {
            try
            {
                // An empty list is passed. Any failure is ignored, so post-install steps never
                // fail the install.
                ErrorReporting.DisableErrorReporting(new List<string>());
            }
            catch { }
        }

        /// <summary>
        /// The offer to launch the program after setup points at Progs\ProxyChecker.exe under the
        /// install path and starts out checked.
        /// </summary>
        public override RunAfterProcessDesc GetRunAfterProcess()
        {
            var runAfterProcess = new RunAfterProcessDesc();

            runAfterProcess.Name = "Запустить программу после завершения установки";
            runAfterProcess.Path = $"{InstallProductPath}\\Progs\\ProxyChecker.exe";
            runAfterProcess.Checked = true;

            return runAfterProcess;
        }

        /// <summary>
        /// Deletes a whole folder under ApplicationData recursively when it exists. A failure is
        /// logged as a warning, and the method still returns true, so the action is treated as
        /// successful.
        /// </summary>
        private bool ClearPreviousAppData()
        {
            try
            {
                string path = string.Format("{0}\\CyneRex\\ZenviRex", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
            catch (Exception ex)
            {
                Logger.Write("Ошибка очистки ZenviRex AppData: " + ex.Message, Logger.MessageStatus.Warning);
            }

            return true;
        }

        /// <summary>
        /// Reads Configuration.xml from the AppData Settings folder, swaps two exact, XML-escaped
        /// regex elements for new patterns, and writes the file back. If the old text does not
        /// match character for character, Replace changes nothing and the file is rewritten
        /// unchanged. A missing file is logged and still returns true.
        /// </summary>
        private bool UpdateSettings()
        {
            try
            {
                string pcPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProductAppDataPath);
                string configPath = System.IO.Path.Combine(pcPath, "Settings", "Configuration.xml");
                string configXml = System.IO.File.ReadAllText(configPath);
                configXml = configXml.Replace("<RegexGoogle>(?&lt;=&lt;h3 class=\"r\"&gt;&lt;a href=\").*?(?=\")</RegexGoogle>", "<RegexGoogle>(?&lt;=&lt;a href=\").*?(?=\" onmousedown=\")</RegexGoogle>");
                configXml = configXml.Replace("<RegexBing>(?&lt;=&lt;h2&gt;&lt;a href=\").*?(?=\")</RegexBing>", "<RegexBing>(?&lt;=&lt;cite&gt;).*?(?=&lt;/cite&gt;)</RegexBing>");
                System.IO.File.WriteAllText(configPath, configXml);
            }
            catch (Exception ex)
            {
                Logger.Write("Error updating Settings\\Configuration.xml: " + ex.Message, Logger.MessageStatus.Warning);
            }

            return true;
        }

        /// <summary>
        /// Removes four layout folders and files under an AppData subfolder through SafeDelete.
        /// Each SafeDelete call swallows its own errors, so one failure does not stop the next
        /// path.
        /// </summary>
        private bool ClearPreviousAppDataForUpdate()
        {
            try
            {
                string zennopath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                SafeDelete($"{zennopath}\\CyneRex\\ZenviRex\\4\\ProjectMaker\\Browser");
                SafeDelete($"{zennopath}\\CyneRex\\ZenviRex\\4\\ProjectMaker\\Layout");
                SafeDelete($"{zennopath}\\CyneRex\\ZenviRex\\4\\ProjectMaker\\ProjectEditor\\EditorLayout.xml");
                SafeDelete($"{zennopath}\\CyneRex\\ZenviRex\\4\\ProjectMaker\\ProjectEditor\\ToolBoxLayout.xml");


            }
            catch (Exception ex)
            {
                Logger.Write("Ошибка очистки ZenviRex AppData: " + ex.Message, Logger.MessageStatus.Warning);
            }

            return true;
        }
        /// <summary>
        /// Accepts a path that may be either a folder or a file. It tries a recursive folder delete
        /// first and then, only if that did not happen, a file delete.
        /// </summary>
        private void SafeDelete(string path)
        {
            bool deleted = false;
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                    deleted = true;
                }
            }
            catch (Exception)
            {
                // Задействованный каталог
            }
            try
            {
                // A folder whose delete threw leaves deleted false, but File.Exists is false for a
                // folder, so nothing more happens. A locked folder is simply left in place.
                if (!deleted && File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
                // Задействованный файл
            }
        }
    }
}
