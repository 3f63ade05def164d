/*
 * Reads and writes two named environment variables. Reads search the process, user and machine
 * scopes in that order. Writes first read the target scope and skip the write when the value
 * already matches. An ignoreException flag, which defaults to true in the public setters, makes
 * reads and writes swallow failures, so a failed read yields null and failures do not reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Global.Env
{
    public static class EnvironmentVariables
    {
        public static string ZenviRexDllPath => GetEnvironmentVariable(VarNames.ZENVIREX_DLL_PATH);
        public static string ZenviRexCurrentPath => GetEnvironmentVariable(VarNames.ZENVIREX_CURRENT_PATH);

        /// <summary>
        /// Defaults to the process scope, while the current-path setter below defaults to the user
        /// scope.
        /// </summary>
        public static void SetZenviRexDllPath(string value, EnvironmentVariableTarget target = EnvironmentVariableTarget.Process, bool ignoreException = true)
        {
            SetEnvironmenVariableIfRequired(VarNames.ZENVIREX_DLL_PATH, value, target, ignoreException);
        }

        public static void SetZenviRexCurrentPath(string value, EnvironmentVariableTarget target = EnvironmentVariableTarget.User, bool ignoreException = true)
        {
            SetEnvironmenVariableIfRequired(VarNames.ZENVIREX_CURRENT_PATH, value, target, ignoreException);
        }

        private static string GetEnvironmentVariable(string variable)
        {
            // A value that is null, empty or whitespace at one scope counts as missing, and the
            // search moves on. The machine-scope value is returned as is and may be null.
            string value = Environment.GetEnvironmentVariable(variable, EnvironmentVariableTarget.Process);
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            value = Environment.GetEnvironmentVariable(variable, EnvironmentVariableTarget.User);
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            return Environment.GetEnvironmentVariable(variable, EnvironmentVariableTarget.Machine);
        }

        private static string GetEnvironmentVariable(string variable, EnvironmentVariableTarget target, bool ignoreException)
        {
            string result = null;

            try
            {
                result = Environment.GetEnvironmentVariable(variable, target);
            }
            catch
            {
                // With ignoreException true, a failed read returns null, which the caller then
                // compares against the new value.
                if (!ignoreException)
                {
                    throw;
                }
            }

            return result;
        }

        private static void SetEnvironmentVariable(string variable, string value, EnvironmentVariableTarget target, bool ignoreException)
        {
            try
            {
                Environment.SetEnvironmentVariable(variable, value, target);
            }
            catch
            {
                if (!ignoreException)
                {
                    throw;
                }
            }
        }

        private static void SetEnvironmenVariableIfRequired(string variable, string value, EnvironmentVariableTarget target, bool ignoreException)
        {
            try
            {
                string current = GetEnvironmentVariable(variable, target, ignoreException);
                // This is ordinal string equality, so when both are null nothing is written. If a
                // new value of null is passed while a value exists, the variable is removed,
                // because Environment.SetEnvironmentVariable deletes on null.
                if (current == value)
                {
                    return;
                }

                SetEnvironmentVariable(variable, value, target, ignoreException);
            }
            catch
            {
                if (!ignoreException)
                {
                    throw;
                }
            }
        }

        private static void SetEnvironmenVariablesIfRequired(List<EnvironmentVariable> variables, bool ignoreException)
        {
            try
            {
                // When failures are ignored, every variable is attempted. Otherwise the first
                // failure stops the loop and later variables are not written.
                foreach (var variable in variables)
                {
                    SetEnvironmenVariableIfRequired(variable.Name, variable.Value, variable.Target, ignoreException);
                }
            }
            catch
            {
                if (!ignoreException)
                {
                    throw;
                }
            }
        }


        private static Task SetEnvironmenVariablesIfRequiredAsync(List<EnvironmentVariable> variables, bool ignoreException)
        {
            // Runs the batch on a thread-pool task. Any exception that is not ignored surfaces
            // through the returned Task rather than on the caller's thread.
            return Task.Factory.StartNew(() => {
                SetEnvironmenVariablesIfRequired(variables, ignoreException);
            });
        }

        private static Task SetEnvironmenVariableIfRequiredAsync(string variable, string value, EnvironmentVariableTarget target, bool ignoreException)
        {
            return SetEnvironmenVariablesIfRequiredAsync(
                new List<EnvironmentVariable> { new EnvironmentVariable(variable, value, target) },
                ignoreException);
        }

        /// <summary>
        /// Names of the two variables read by the properties above.
        /// </summary>
        public class VarNames
        {
            public const string ZENVIREX_DLL_PATH = "ZenviRexDllPath";
            public const string ZENVIREX_CURRENT_PATH = "ZenviRexCurrentPath";
        }
    }
}
