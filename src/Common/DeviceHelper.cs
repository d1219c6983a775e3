/*
 * Reads the OS name and device id from a new EasClientDeviceInformation on each call;
 * IsWindowsPhone needs an exact, case-sensitive match.
 */
using Windows.Security.ExchangeActiveSyncProvisioning;

namespace GarlaZa.Common
{
    internal class DeviceHelper
    {
        internal static bool IsWindowsPhone()
        {
            return new EasClientDeviceInformation().OperatingSystem == "WindowsPhone";
        }

        internal static string GetHardwareId()
        {
            return new EasClientDeviceInformation().Id.ToString();
        }
    }
}
