// Stand-in for the suite's UpdateCheckAPI assembly, which no package registry serves: only the two
// members that BasicVirusCheckAPI.InternetConnect calls, answered from this machine's network interfaces.
using System.Linq;
using System.Net.NetworkInformation;

namespace UpdateCheckAPI
{
    /// <summary>
    /// Checks of the machine's network environment.
    /// </summary>
    public static class CUpdateEnvironmentCheck
    {
        /// <summary>
        /// Determines whether an interface other than loopback is up.
        /// </summary>
        /// <returns><c>true</c> if such an interface is up; otherwise, <c>false</c>.</returns>
        public static bool IsInternetAvailable()
        {
            return UpInterfaces().Any(networkInterface => networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }

        /// <summary>
        /// Determines whether an up interface is a dial-up (PPP or modem) one.
        /// </summary>
        /// <returns><c>true</c> if a dial-up interface is up; otherwise, <c>false</c>.</returns>
        public static bool IsInternetTypeDUN()
        {
            return UpInterfaces().Any(networkInterface => networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ppp
                || networkInterface.NetworkInterfaceType == NetworkInterfaceType.GenericModem);
        }

        /// <summary>
        /// Gets the interfaces that are up.
        /// </summary>
        /// <returns>The interfaces whose operational status is up.</returns>
        private static NetworkInterface[] UpInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up)
                .ToArray();
        }
    }
}
