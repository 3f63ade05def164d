using System;
using System.Net.NetworkInformation;

namespace Global
{
    /// <summary>
    /// Whether the machine has a network connection, kept up to date from the system's
    /// availability events once InitConnectionChecker has run.
    /// </summary>
    public static class InternetConnectionState
    {
        public static bool IsAvailable { get; private set; } = true;

        public static void InitConnectionChecker()
        {
            try
            {
                IsAvailable = NetworkInterface.GetIsNetworkAvailable();
                NetworkChange.NetworkAvailabilityChanged += (sender, e) => IsAvailable = e.IsAvailable;
            }
            catch (Exception)
            {
                // No availability events on this system: the connection counts as available.
            }
        }
    }
}
