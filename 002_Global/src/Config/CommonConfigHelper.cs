/*
 * Passes CommonConfig from a parent process to a child through one environment variable that holds
 * JSON. The parent calls WriteConfigIntoEnvironment on the child's start info before starting it.
 * The child calls ReadConfigFromEnvironment at startup, which throws if the variable is absent or
 * blank.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Global.Config
{
    public static class CommonConfigHelper
    {
        private const string COMMON_CONFIG_KEY = "ZlCommonConfig";

        public static void ReadConfigFromEnvironment()
        {
            string json = Environment.GetEnvironmentVariable(COMMON_CONFIG_KEY);
            if (string.IsNullOrWhiteSpace(json))
            {
                throw new Exception("CommonConfig was not found in env");
            }

            CommonConfig.Instance = JsonConvert.DeserializeObject<CommonConfig>(json);
        }

        public static void WriteConfigIntoEnvironment(ProcessStartInfo processStartInfo)
        {
            lock (processStartInfo.EnvironmentVariables)
            {
                // An existing entry, such as one inherited from the current process, is kept
                // rather than re-serialized.
                if (processStartInfo.EnvironmentVariables.ContainsKey(COMMON_CONFIG_KEY))
                {
                    return;
                }

                processStartInfo.EnvironmentVariables.Add(COMMON_CONFIG_KEY, JsonConvert.SerializeObject(CommonConfig.Instance));
            }
        }
    }
}
