using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Store;

namespace GarlaZa.Common
{
    internal class AppHelper
    {
        internal static string GetAppId()
        {
            return CurrentApp.AppId.ToString();
        }

        /// <summary>
        /// True when the app's manifest, AppxManifest.xml in its installed location, declares the
        /// internetClient capability.
        /// </summary>
        internal static bool HasNetworkingCapability()
        {
            var path = Path.Combine(Package.Current.InstalledLocation.Path, "AppxManifest.xml");
            return File.Exists(path) && XDocument.Load(path).Descendants()
                .Any(e => e.Name.LocalName == "Capability" && (string)e.Attribute("Name") == "internetClient");
        }

        /// <summary>
        /// True when the device's hardware id can be read.
        /// </summary>
        internal static bool HasIdentityDeviceCapability()
        {
            try
            {
                return !string.IsNullOrEmpty(DeviceHelper.GetHardwareId());
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
