using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace CyneRex.ProtectedToken
{
    /// <summary>
    /// The token a program puts into the environment of a helper process it starts, so that the
    /// helper runs only for the live process that started it: the token names that process (its
    /// id and start time) and is sealed with a hash of both.
    /// </summary>
    public static class ProtectedTokenHelper
    {
        // Start times read by two processes differ by a few milliseconds.
        private static readonly TimeSpan StartTimeTolerance = TimeSpan.FromSeconds(1);

        public static void AddProtectToken(int pid, ProcessStartInfo startInfo, string variableName, string prefix)
        {
            var ticks = Process.GetProcessById(pid).StartTime.ToUniversalTime().Ticks;
            lock (startInfo.EnvironmentVariables)
            {
                startInfo.EnvironmentVariables[variableName] =
                    string.Format("{0}{1}.{2}.{3}", prefix, pid, ticks, Seal(prefix, pid, ticks, variableName));
            }
        }

        /// <summary>
        /// Whether this process's environment holds a token made for the running process
        /// <paramref name="parentPid"/>.
        /// </summary>
        public static bool CheckProtectToken(int parentPid, string variableName, string prefix)
        {
            var token = Environment.GetEnvironmentVariable(variableName);
            if (string.IsNullOrEmpty(token) || !token.StartsWith(prefix))
                return false;

            var parts = token.Substring(prefix.Length).Split('.');
            if (parts.Length != 3 || !int.TryParse(parts[0], out var pid) || pid != parentPid ||
                !long.TryParse(parts[1], out var ticks) || parts[2] != Seal(prefix, pid, ticks, variableName))
                return false;

            try
            {
                var started = Process.GetProcessById(pid).StartTime.ToUniversalTime().Ticks;
                return Math.Abs(started - ticks) <= StartTimeTolerance.Ticks;
            }
            catch (Exception)
            {
                // The process that made the token is gone.
                return false;
            }
        }

        private static string Seal(string prefix, int pid, long ticks, string variableName)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(prefix + "|" + pid + "|" + ticks + "|" + variableName));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }
    }
}
