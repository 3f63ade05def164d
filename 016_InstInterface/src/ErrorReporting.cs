/*
 * Switches Windows Error Reporting off or back on by writing DWORD values under the machine-wide
 * and per-user Windows Error Reporting registry keys. The disable path also registers each given
 * process name through a native faultrep.dll call. Each method stops silently at the first
 * exception, so the steps after a failure are skipped.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace InstInterface
{
    public class ErrorReporting
    {
        /// <summary>
        /// The C# name differs from the native export, so EntryPoint binds it, and Unicode marshals
        /// the name as a wide string; callers ignore the returned bool.
        /// </summary>
        [DllImport("faultrep.dll", EntryPoint = "AddERExcludedApplication", CharSet = CharSet.Unicode)]
        public static extern bool AddWERExcludedApplication(string procName);

        public static void DisableErrorReporting(List<string> procNames)
        {
            try
            {
                // Opened writable; OpenSubKey returns null when the key is absent, so a missing
                // key is skipped rather than created.
                RegistryKey registry = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\Windows Error Reporting", true);
                if (registry != null)
                {
                    registry.SetValue("DontShowUI", 2, RegistryValueKind.DWord);
                    registry.Close();
                }

                registry = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Windows Error Reporting", true);
                if (registry != null)
                {
                    registry.SetValue("Disabled", 1, RegistryValueKind.DWord);
                    registry.Close();
                }

                registry = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\Windows Error Reporting", true);
                if (registry != null)
                {
                    registry.SetValue("Disabled", 1, RegistryValueKind.DWord);
                    registry.Close();
                }

                // Runs only after all three registry writes succeed; a null list throws here and
                // is swallowed by the catch below.
                foreach (string procName in procNames)
                {
                    AddWERExcludedApplication(procName);
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Writes 0 to the same three values but does not undo the per-process exclusions added by
        /// DisableErrorReporting.
        /// </summary>
        public static void EnableErrorReporting()
        {
            try
            {
                RegistryKey registry = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\Windows Error Reporting", true);
                if (registry != null)
                {
                    registry.SetValue("DontShowUI", 0, RegistryValueKind.DWord);
                    registry.Close();
                }

                registry = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Windows Error Reporting", true);
                if (registry != null)
                {
                    registry.SetValue("Disabled", 0, RegistryValueKind.DWord);
                    registry.Close();
                }

                registry = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\Windows Error Reporting", true);
                if (registry != null)
                {
                    registry.SetValue("Disabled", 0, RegistryValueKind.DWord);
                    registry.Close();
                }
            }
            catch (Exception)
            {
                return;
            }
        }
    }
}
