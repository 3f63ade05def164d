using System;
using Microsoft.Win32;

namespace Global.IE
{
    public enum ActionType
    {
        GetCurStatus,
        Enable,
        Disable
    }

    public enum Condition
    {
        Enabled,
        Disabled
    }

    /// <summary>
    /// System settings the program prepares for its work.
    /// </summary>
    public static class Preparing
    {
        private const string ErrorReportingKey = @"Software\Microsoft\Windows\Windows Error Reporting";

        private const string DontShowUIValue = "DontShowUI";

        /// <summary>
        /// Reads or switches the system's error reports (the "program stopped working" window a
        /// crashed worker process would leave on screen) for the current user. Returns the state
        /// after the action.
        /// </summary>
        public static Condition ManageErrorReporting(ActionType action)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ErrorReportingKey))
                {
                    if (action == ActionType.Disable)
                        key.SetValue(DontShowUIValue, 1, RegistryValueKind.DWord);
                    else if (action == ActionType.Enable)
                        key.SetValue(DontShowUIValue, 0, RegistryValueKind.DWord);

                    return Convert.ToInt32(key.GetValue(DontShowUIValue, 0)) == 1 ? Condition.Disabled : Condition.Enabled;
                }
            }
            catch (Exception)
            {
                return Condition.Enabled;
            }
        }
    }
}
