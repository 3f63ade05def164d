/*
 * Describes how one product is installed, updated and removed by overriding hooks of
 * ProductInstallInstructionBase. It supplies product metadata, prerequisite checks, ordered
 * installer action lists tagged with a start percentage for progress, and shortcuts. UpdateActions
 * reuses the install and uninstall lists and squeezes their percentages into the two halves of the
 * range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using InstInterface;
using InstInterface.InstallerActions;
using InstInterface.Requirements;

namespace Instructions
{
	[ComVisible(true)]
	public class Loader
	{
		/// <summary>
		/// Creates a Loader only to return its runtime type, which is always Loader here.
		/// </summary>
		public static Type Init()
		{
			return new Loader().GetType();
		}
	}

	[ComVisible(true)]
	public class Instructions : ProductInstallInstructionBase
	{
		/// <summary>
		/// Used for the help, about and update links in ProductDescription.
		/// </summary>
		private const string ProductUrl = "http://vendor.example/ru/products/proxychecker/";

		/// <summary>
		/// Relative to InstallProductPath; GetShortcuts joins them for the main shortcut target and
		/// icon.
		/// </summary>
		private const string ProgramExe = "Progs\\ProxyChecker.exe";

		/// <summary>
		/// Base64 image text decoded by Base64ToImage on each ProductDescription read.
		/// </summary>
		private const string IconData = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAHmSURBVDhPYxgFCHBQX1LxmL5E+gl9ieJTpnKON1z1maFSYHDMQFLyqIFE/FGg/GFzRZfL7kZMUCkGhpMGEvU3jCR+HtCX/L9FV+I/kP3/rrHkhbsuurr3jMRZrxhJNt41kvh6WF/i/y6g/EVDyf+nTWT23Giv4mM4ZSIb98BY4v8yLfHfyyzUehboSBXN1ZG+dFJf/P9TR40ND4wkdrw3lfi/WUf853Jz1WnLjBSKFmhL3H5gJP7/nI3aTIbrRpLH7hqI/d/hb18OdRDDBVtV9guu+uW3TKVffTST+L/bWPb5sVgfG6g0w41Aa907huL/7ptJv2O4YSjx4Zq+6P/HOZGmUHmGM6ZyitcNxW+8MJH4v0ZX6uEVG5UZ5/XFvaDSDHdDHBQvGor/vQb0FgNQwZ5LhhL/DxjLHjhtqWx1xEAy84KhxNtzRpL/5+jL3b3sqme/E+jvm8aSf88bSvSdM5SwOaQvse0yUM8yc9UTDHN9HS271cS+bQUqAgXSPgOp/3MM5P/36MmfuNheJblJQ5ixUU2idxZQ7JCRzP+DQDXrdCT+N6qI/pjl52gHdlKHlrRxkark2lxliUulalJHu821cl/U57GBJaEgX0XcM09ZYkuWssTlTGWJTQ0akmZQqREOGBgAc6C6Ovt1f7cAAAAASUVORK5CYII=";

		public Instructions()
		{
			OnlyUpdateOldVersion = false;
		}

		public override ProductDescription ProductDescription
		{
			get
			{
				// A new description is built, and the icon decoded again, on every get, so
				// GetShortcuts, which reads Locale and Version twice per shortcut, rebuilds it
				// four times.
				ProductDescription description = new ProductDescription
				{
					Manufacturer = "CyneRex",
					Name = "ZenvalorProxyChecker Demo",
					TypeID = "22222222-5048-4da3-8267-65a25fc1157c",
					BuildDate = new DateTime(2019, 9, 13),
					Version = "3.4.0.0",
					Locale = "EN",
					ProductType = ProductTypeEnum.Demo,
					UninstallIconName = "\\Progs\\ProxyChecker.exe",
					HelpLink = ProductUrl,
					URLInfoAbout = ProductUrl,
					URLUpdateInfo = ProductUrl,
					ProductSize = 369L
				};
				// A decoding failure is swallowed, leaving the description without an icon.
				try
				{
					description.Icon = Base64ToImage(IconData);
				}
				catch
				{
				}
				return description;
			}
		}

		public override List<ProductRequirement> GetRequirements()
		{
			List<ProductRequirement> requirements = new List<ProductRequirement>();
			requirements.Add(new WindowsXPRequirement { MinVersion = "3.1.2.0" });
			requirements.Add(new AmountOfFreeMemoryRequirement { NeedFreeMemory = 49 });
			requirements.Add(new WMIRequirement());
			requirements.Add(new BitGuardWarningRequirement());
			// 3010 and 1641 are the Windows codes for success with a reboot required and success
			// with a reboot started, so they appear in both lists.
			requirements.Add(new DotNetFrameworkRequirement
			{
				VersionDotNet = "v4.5.2",
				ResourceName = "dotnet",
				Parameters = "/norestart",
				SuccessCodes = new List<int> { 0, 1641, 3010 },
				RebootCodes = new List<int> { 1641, 3010 }
			});
			requirements.Add(new RedistributableRequirement
			{
				ResourceName = "vcredist2013x86",
				Version = "2013 x86",
				Link = "https://www.microsoft.com/en-US/download/details.aspx?id=40784",
				Parameters = "/q /norestart",
				SuccessCodes = new List<int> { 0, 3010, 5100 }
			});
			// The x64 packages carry OnlyForx64; the x86 entries do not set the flag.
			requirements.Add(new RedistributableRequirement
			{
				ResourceName = "vcredist2013x64",
				Version = "2013 x64",
				OnlyForx64 = true,
				Link = "https://www.microsoft.com/en-US/download/details.aspx?id=40784",
				Parameters = "/q /norestart",
				SuccessCodes = new List<int> { 0, 3010, 5100 }
			});
			// 1638 is the Windows installer code for "another version of this product is already
			// installed", accepted here as success.
			requirements.Add(new RedistributableRequirement
			{
				ResourceName = "vcredist2015x86",
				Version = "2015 x86",
				Link = "https://www.microsoft.com/en-US/download/details.aspx?id=48145",
				Parameters = "/q /norestart",
				SuccessCodes = new List<int> { 0, 1638, 3010, 5100 }
			});
			requirements.Add(new RedistributableRequirement
			{
				ResourceName = "vcredist2015x64",
				Version = "2015 x64",
				OnlyForx64 = true,
				Link = "https://www.microsoft.com/en-US/download/details.aspx?id=48145",
				Parameters = "/q /norestart",
				SuccessCodes = new List<int> { 0, 1638, 3010, 5100 }
			});
			return requirements;
		}

		/// <summary>
		/// Relative path, joined under the roaming AppData folder in InstallActions.
		/// </summary>
		public override string ProductAppDataPath
		{
			get
			{
				return "CyneRex\\ProxyChecker\\3";
			}
		}

		protected override List<InstallerAction> InstallActions()
		{
			List<InstallerAction> actions = new List<InstallerAction>();
			// Settings go under the roaming AppData folder, e.g.
			// AppData\Roaming\CyneRex\ProxyChecker\3.
			string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + ProductAppDataPath;

			// StartPercent values 0, 10, 71, 73, 80 and 90 rise in the same order the actions are
			// added.
			RegisterProductAction register = new RegisterProductAction { StartPercent = 0 };
			ExtractFilesAction extractProduct = new ExtractFilesAction
			{
				StartPercent = 10,
				NeedRegister = true,
				FromStream = true,
				ArchiveResource = "Product.pack",
				TargetDir = InstallProductPath
			};

			CopyFolderAction copyData = null;
			CopyFolderAction copySettings = null;
			// Old-style updates force settings import; ImportOldSettings may also already be true
			// from elsewhere.
			if (UpdatedProduct != null && UpdatedProduct.OldInstallStyle)
			{
				ImportOldSettings = true;
			}
			if (ImportOldSettings)
			{
				copyData = new CopyFolderAction
				{
					StartPercent = 71,
					FolderPath = UpdatedProduct.InstallDir + "\\Progs\\Data",
					CopyFolderPath = appDataPath + "\\Data"
				};
				copySettings = new CopyFolderAction
				{
					StartPercent = 73,
					WhiteList = new List<string>
					{
						"globalsettings.settings",
						"Configuration.xml",
						"ProxyParsingStructs.xml",
						"ProxyChecker_FirstRunMessageShowed"
					},
					FolderPath = UpdatedProduct.InstallDir + "\\Progs\\Settings",
					CopyFolderPath = appDataPath + "\\Settings"
				};
			}

			// Added after the copy actions; with Overwrite false it is set up not to replace files
			// already in appDataPath, such as the settings just imported.
			ExtractFilesAction extractSettings = new ExtractFilesAction
			{
				StartPercent = 80,
				NeedRegister = false,
				ArchiveResource = "settings",
				Overwrite = false,
				TargetDir = appDataPath
			};
			CreateUninstallerAction createUninstaller = new CreateUninstallerAction
			{
				StartPercent = 90,
				UninstallDllName = "Instructions.dll",
				UninstallResourceName = "uninstall"
			};

			actions.Add(register);
			actions.Add(extractProduct);
			// Tests the old-style condition again rather than ImportOldSettings, so copies built
			// only because ImportOldSettings was already true are never added.
			if (UpdatedProduct != null && UpdatedProduct.OldInstallStyle)
			{
				actions.Add(copyData);
				actions.Add(copySettings);
			}
			actions.Add(extractSettings);
			actions.Add(createUninstaller);
			return actions;
		}

		protected override List<InstallerAction> UninstallActions()
		{
			List<InstallerAction> actions = new List<InstallerAction>();
			// RegistryPath is empty when there is no updated product.
			GetFileListAction getFileList = new GetFileListAction
			{
				StartPercent = 0,
				RegistryPath = UpdatedProduct != null ? UpdatedProduct.RegistryPath : string.Empty
			};
			// Takes getFileList's PathList when built, and getFileList is listed first.
			RemoveFilesAction removeFiles = new RemoveFilesAction
			{
				StartPercent = 10,
				PathList = getFileList.PathList
			};
			UnregisterProductAction unregister = new UnregisterProductAction
			{
				StartPercent = 90,
				Updated = UpdatedProduct
			};
			actions.Add(getFileList);
			actions.Add(removeFiles);
			actions.Add(unregister);
			return actions;
		}

		/// <summary>
		/// Integer halving maps install actions into 0–45 and uninstall actions into 50–95. For
		/// example, copyData 71 becomes 35, copySettings 73 becomes 36, and unregister 90 becomes
		/// 50 + 45 = 95. The install steps are listed before the uninstall steps.
		/// </summary>
		protected override List<InstallerAction> UpdateActions()
		{
			List<InstallerAction> actions = new List<InstallerAction>();
			List<InstallerAction> installActions = InstallActions();
			List<InstallerAction> uninstallActions = UninstallActions();
			foreach (InstallerAction action in installActions)
			{
				action.StartPercent = action.StartPercent / 2;
			}
			foreach (InstallerAction action in uninstallActions)
			{
				action.StartPercent = 50 + action.StartPercent / 2;
			}
			actions.AddRange(installActions);
			actions.AddRange(uninstallActions);
			return actions;
		}

		protected override List<ProductShortcut> GetShortcuts()
		{
			List<ProductShortcut> shortcuts = new List<ProductShortcut>();
			string installPath = InstallProductPath;
			string programPath = Path.Combine(installPath, ProgramExe);

			shortcuts.Add(new ProductShortcut
			{
				Destination = ShortcutDestinationEnum.Desctop,
				Name = "ProxyChecker " + ProductDescription.Locale + " " + ProductDescription.Version,
				IconLocation = programPath,
				TargetPath = programPath
			});
			shortcuts.Add(new ProductShortcut
			{
				Destination = ShortcutDestinationEnum.ProgramsMenu,
				Name = "ProxyChecker " + ProductDescription.Locale + " " + ProductDescription.Version,
				IconLocation = programPath,
				TargetPath = programPath
			});
			string diagnosticPath = Path.Combine(installPath, "Progs\\Diagnostic.exe");
			shortcuts.Add(new ProductShortcut
			{
				Destination = ShortcutDestinationEnum.ProgramsMenu,
				Name = "Diagnostic",
				IconLocation = diagnosticPath,
				TargetPath = diagnosticPath
			});
			return shortcuts;
		}

		public override void DoCustomOperations()
		{
		}

		/// <summary>
		/// Passes an empty list and ignores any exception, so post-install never fails here.
		/// </summary>
		public override void PostActions()
		{
			try
			{
				ErrorReporting.DisableErrorReporting(new List<string>());
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns null, so no run-after process is described.
		/// </summary>
		public override RunAfterProcessDesc GetRunAfterProcess()
		{
			return null;
		}
	}
}
