using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using InstInterface;
using InstInterface.Requirements;
using Xunit;

namespace ProxyChecker.Tests
{
    /// <summary>
    /// The 008 instruction run through its engine as the installer program runs it: install,
    /// uninstall and rollback into a temporary folder, with packs made here.
    /// </summary>
    [Collection("Installed product")]
    public class InstallerTests : IDisposable
    {
        private const string PackName = "ZenvalorProxyCheckerDemo-EN-v3.8.2.0.pack";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "inst" + Guid.NewGuid().ToString("N"));

        public InstallerTests()
        {
            Directory.CreateDirectory(dir);
            // The instruction opens its product pack by a path relative to the working folder.
            File.WriteAllBytes(PackName, Zip("Progs/ProxyChecker.exe", "Progs/Data/proxies.txt"));
        }

        public void Dispose()
        {
            File.Delete(PackName);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void InstallPutsTheFilesInPlaceAndRegistersAndUninstallTakesThemAway()
        {
            UsePayload(dir, Zip("Settings/"), Zip("uninstall.dll"));
            var processor = new Processor(dir);

            var install = Run(new Instructions.Instructions(), ProductInstructionStatusEnum.Install, processor);

            Assert.Empty(processor.Errors);
            Assert.Equal(new List<bool> {true}, processor.Done);
            Assert.True(File.Exists(install.InstallProductPath + "Progs\\ProxyChecker.exe"));
            Assert.True(File.Exists(dir + "\\EN ZenvalorProxyChecker Demo 3.8.2.0\\uninstall.exe"));
            ProductDescription registered;
            Assert.True(IsRegistered(out registered));
            Assert.Equal(install.InstallProductPath, registered.InstallDir);

            Run(new Instructions.Instructions {UpdatedProduct = registered}, ProductInstructionStatusEnum.Uninstall, processor);

            Assert.Empty(processor.Errors);
            Assert.False(File.Exists(install.InstallProductPath + "Progs\\ProxyChecker.exe"));
            Assert.False(File.Exists(dir + "\\EN ZenvalorProxyChecker Demo 3.8.2.0\\uninstall.exe"));
            Assert.False(IsRegistered(out registered));
        }

        [Fact]
        public void AFailingActionStopsTheRunAndRollbackUndoesTheStepsBeforeIt()
        {
            // The uninstaller pack lacks the uninstaller, so creating it fails after the product
            // was registered and extracted. A settings file the user already has is kept.
            string userSettings = "settings" + Guid.NewGuid().ToString("N") + ".xml";
            string userFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyneRex", "ProxyChecker", "3", userSettings);
            Directory.CreateDirectory(Path.GetDirectoryName(userFile));
            File.WriteAllText(userFile, "user");
            UsePayload(dir, Zip("Settings/", userSettings), Zip("readme.txt"));
            var processor = new Processor(dir);
            var install = Run(new Instructions.Instructions(), ProductInstructionStatusEnum.Install, processor);
            Assert.NotEmpty(processor.Errors);
            Assert.Empty(processor.Done);
            Assert.True(File.Exists(install.InstallProductPath + "Progs\\ProxyChecker.exe"));

            install.RollbackActions();

            Assert.Equal(new List<bool> {false}, processor.Done);
            Assert.False(File.Exists(install.InstallProductPath + "Progs\\ProxyChecker.exe"));
            ProductDescription registered;
            Assert.False(IsRegistered(out registered));
            Assert.Equal("user", File.ReadAllText(userFile));
            File.Delete(userFile);
        }

        [Fact]
        public void RequirementsThatRunHereLetTheInstallGoOnOrStopIt()
        {
            var requirements = new Instructions.Instructions().GetRequirements();
            var memory = (AmountOfFreeMemoryRequirement)requirements.Find(r => r is AmountOfFreeMemoryRequirement);
            var dotNet = (DotNetFrameworkRequirement)requirements.Find(r => r is DotNetFrameworkRequirement);
            memory.Define();
            Assert.True(memory.IsAvailable);
            // Told to add no software, the .NET check passes without running the bundled setup.
            dotNet.NoAddSoftware = true;
            dotNet.Define();
            Assert.True(dotNet.IsAvailable);

            var tooMuch = new AmountOfFreeMemoryRequirement {NeedFreeMemory = int.MaxValue};
            tooMuch.Define();
            Assert.False(tooMuch.IsAvailable);
            Assert.True(tooMuch.BreakProccess);

            var running = new RunningProcessRequirement {ProcessName = Process.GetCurrentProcess().ProcessName};
            running.Define();
            Assert.False(running.IsAvailable);
            var notRunning = new RunningProcessRequirement {ProcessName = "no-such-process-" + Guid.NewGuid().ToString("N")};
            notRunning.Define();
            Assert.True(notRunning.IsAvailable);
        }

        private static Instructions.Instructions Run(Instructions.Instructions instruction, ProductInstructionStatusEnum status, Processor processor)
        {
            instruction.InstructionProcessor = processor;
            instruction.Status = status;
            instruction.DoActions();
            return instruction;
        }

        internal static bool IsRegistered(out ProductDescription registered)
        {
            List<ProductDescription> others;
            return SupportLib.Utils.CheckProductRegistration("CyneRex", "EN", "ZenvalorProxyChecker Demo", "3.8.2.0", out registered, out others);
        }

        /// <summary>
        /// The settings and uninstaller packs are resources of the installer image, which the
        /// installer program's build embeds; here they are handed to the resource provider.
        /// </summary>
        internal static void UsePayload(string dir, byte[] settings, byte[] uninstall)
        {
            using (var writer = new ResourceWriter(Path.Combine(dir, "payload.resources")))
            {
                writer.AddResource("settings", settings);
                writer.AddResource("uninstall", uninstall);
            }
            typeof(InstResources.ResourcesProvider).GetField("manager", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, ResourceManager.CreateFileBasedResourceManager("payload", dir, null));
        }

        internal static byte[] Zip(params string[] names)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipOutputStream(stream))
            {
                zip.IsStreamOwner = false;
                foreach (string name in names)
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    if (!name.EndsWith("/"))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(name);
                        zip.Write(data, 0, data.Length);
                    }
                }
            }
            return stream.ToArray();
        }

        private class Processor : IProductInstallInstructionProcessor
        {
            public readonly List<string> Errors = new List<string>();
            public readonly List<bool> Done = new List<bool>();

            public Processor(string installPath)
            {
                InstallPath = installPath;
                ChosenPath = installPath;
            }

            public string InstallPath { get; set; }
            public string ChosenPath { get; private set; }
            public bool IsAbortedByUser => false;
            public void ReportProgress(string message, int percent, bool important) { }
            public void InstallProcessError(string message) => Errors.Add(message);
            public void InstallProcessDone(bool success) => Done.Add(success);
        }
    }
}
