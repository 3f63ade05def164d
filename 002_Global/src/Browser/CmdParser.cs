/*
 * Parses long-form switches of the shape "--name" or "--name=value" from a command-line array.
 * Lookups prefix the name with two dashes when they are missing and, for values, append "=", then
 * match arguments by prefix and take the first match. The typed and enum overloads build on the
 * string GetSwitchValue, which returns the caller's default when the switch is absent or nothing
 * follows the equals sign.
 */
namespace Global.Browser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class CmdParser
    {
        /// <summary>
        /// Returns the index of the first argument that begins with the dashed name, or -1 if there
        /// is none; "--port=80" still matches "port".
        /// </summary>
        public static int GetSwitchIndex(string[] args, string switchName)
        {
            switchName = AddDashesIfRequired(switchName);
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith(switchName))
                {
                    return i;
                }
            }

            return -1;
        }

        public static bool HasSwitch(IEnumerable<string> args, string switchName)
        {
            if (!switchName.StartsWith("--"))
            {
                switchName = "--" + switchName;
            }

            return args.Any(x => x.StartsWith(switchName));
        }

        /// <summary>
        /// The default is turned into text so it can pass through the string overload, then the
        /// result is converted back. With T int and default 0, "--port=8080" gives 8080 and a
        /// missing switch gives 0. Text that cannot be converted makes ChangeType throw.
        /// </summary>
        public static T GetSwitchValue<T>(IEnumerable<string> args, string switchName, T defaultValue = default(T))
        {
            return (T)Convert.ChangeType(GetSwitchValue(args, switchName, $"{defaultValue}"), typeof(T));
        }

        public static T GetSwitchValue<T>(string arg, string switchName, T defaultValue = default(T))
        {
            return (T)Convert.ChangeType(GetSwitchValue(arg, switchName, $"{defaultValue}"), typeof(T));
        }

        public static string GetSwitchValue(IEnumerable<string> args, string switchName, string defaultValue = null)
        {
            switchName = AddDashesIfRequired(switchName);
            switchName = AddEqualsIfRequired(switchName);
            string switchAndValue = args.FirstOrDefault(x => x.StartsWith(switchName));
            return GetSwitchValue(switchAndValue, switchName, defaultValue);
        }

        public static string GetSwitchValue(string switchAndValue, string switchName, string defaultValue = null)
        {
            if (string.IsNullOrEmpty(switchAndValue))
            {
                return defaultValue;
            }

            // Normalizing again does no harm, because dashes and "=" are added only when they are
            // missing.
            switchName = AddDashesIfRequired(switchName);
            switchName = AddEqualsIfRequired(switchName);
            if (!switchAndValue.StartsWith(switchName))
            {
                return defaultValue;
            }

            // "--mode=fast" leaves "fast"; "--mode=" leaves nothing and falls back to the default
            // below.
            string result = switchAndValue.Substring(switchName.Length);
            if (string.IsNullOrEmpty(result))
            {
                return defaultValue;
            }

            return result;
        }

        private static string AddEqualsIfRequired(string switchName)
        {
            if (!switchName.EndsWith("="))
            {
                switchName += "=";
            }

            return switchName;
        }

        public static T GetEnumSwitchValue<T>(IEnumerable<string> args, string switchName, T defaultValue = default(T))
            where T : struct
        {
            string arg = GetSwitchValue(args, switchName);
            if (string.IsNullOrEmpty(arg))
            {
                return defaultValue;
            }

            // Case is ignored. A value that is present but does not parse throws instead of
            // returning the default.
            if (!Enum.TryParse<T>(arg, true, out var res))
            {
                throw new InvalidOperationException($"Invalid argument \"{switchName}\".");
            }

            return res;
        }

        public static string AddDashesIfRequired(string switchName)
        {
            if (!switchName.StartsWith("--"))
            {
                switchName = "--" + switchName;
            }

            return switchName;
        }
    }
}
