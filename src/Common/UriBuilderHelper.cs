/*
 * Builds the query URL sent to the promo server. Create adds a fixed set of device, culture and
 * settings arguments through AddArguments, then appends caller-supplied pairs. VersionHelper
 * supplies the OS version string, reading it by reflection when the newer Windows runtime types
 * exist and falling back to fixed strings otherwise.
 */
using System;
using GarlaZa.Data;
using System.Reflection;
using System.Globalization;

namespace GarlaZa.Common
{
    internal class UriBuilderHelper
    {
        /// <summary>
        /// The objs array is read as alternating name and value: { "a", "1", "b", "2" } adds a=1
        /// and b=2 after the standard arguments.
        /// </summary>
        internal static UriBuilder Create(string baseUrl, BaseSettings settings, int representativeChance, params string[] objs)
        {
            var uriBuilder = new UriBuilder(baseUrl);
            var queryStringBuilder = new QueryStringBuilder();

            AddArguments(queryStringBuilder, representativeChance, settings);

            // Add all arguments in objs array
            if (objs != null)

                for (var i = 0; i < objs.Length; i += 2)
                {
                    queryStringBuilder.AddArgument(objs[i], objs[i + 1]);
                }

            // Assigning Query replaces whatever query string the base URL carried.
            uriBuilder.Query = queryStringBuilder.ToString();
            return uriBuilder;
        }

        private static void AddArguments(QueryStringBuilder queryStringBuilder, int representativeChance, BaseSettings settings)
        {
            queryStringBuilder.AddArgument("adid", settings.Ad.Id.ToString());
            queryStringBuilder.AddArgument("iid", settings.InstallationId.ToString());
            queryStringBuilder.AddArgument("sdkversion", Data.Config.SDKVersion);
            queryStringBuilder.AddArgument("os", DeviceHelper.IsWindowsPhone() ? "WPUniversal" : "WinUniversal");
            queryStringBuilder.AddArgument("osversion", VersionHelper.GetVersion());
            queryStringBuilder.AddArgument("deviceid", DeviceHelper.GetHardwareId());
            queryStringBuilder.AddArgument("cul", CultureInfo.CurrentCulture.Name);
            queryStringBuilder.AddArgument("uicul", CultureInfo.CurrentUICulture.Name);
            // The hash of InstallationId goes out alongside the id itself.
            queryStringBuilder.AddArgument("psw", settings.InstallationId.GetHashCode().ToString());
            // TickCount changes between calls, so two otherwise identical requests get different
            // URLs.
            queryStringBuilder.AddArgument("rnd", Environment.TickCount.ToString());
            queryStringBuilder.AddArgument("ss", settings.ShowSelf.ToString());
            queryStringBuilder.AddArgument("arc", settings.RunCount.ToString());
            queryStringBuilder.AddArgument("rc", representativeChance.ToString());
            // The invariant culture gives the same date format on every device, whatever the
            // user's regional settings.
            queryStringBuilder.AddArgument("dt", DateTime.Now.ToString(CultureInfo.InvariantCulture));
            queryStringBuilder.AddArgument("refadid", settings.ReferralAdId);
            queryStringBuilder.AddArgument("refadtype", settings.ReferralAdType);
        }
    }

    internal class VersionHelper
    {
        public static string GetVersion()
        {
            try
            {
                // The types are looked up by name so the code still loads where they are absent; a
                // null result leads to the "8.1" fallback below.
                var analyticsInfoType = Type.GetType(@"Windows.System.Profile.AnalyticsInfo, Windows, ContentType=WindowsRuntime");
                var analyticsVersionInfoType = Type.GetType(@"Windows.System.Profile.AnalyticsVersionInfo, Windows, ContentType=WindowsRuntime");

                if (analyticsInfoType == null || analyticsVersionInfoType == null)
                {
                    return "8.1";
                }

                var versionInfoProperty = analyticsInfoType.GetRuntimeProperty("VersionInfo");
                var deviceFamilyVersionProperty = analyticsVersionInfoType.GetRuntimeProperty("DeviceFamilyVersion");

                var versionInfo = versionInfoProperty.GetValue(null);
                var deviceFamilyVersion = deviceFamilyVersionProperty.GetValue(versionInfo);

                var majorMinorBuildString = deviceFamilyVersion.ToString();
                long version;
                // DeviceFamilyVersion is a decimal string of a 64-bit packed number; if it does
                // not parse, "8" is returned.
                if (!long.TryParse(majorMinorBuildString, out version))
                {
                    return "8";
                }

                var f1 = (ushort)(version >> 48);
                var f2 = (ushort)(version >> 32);
                var f3 = (ushort)(version >> 16);
                var f4 = (ushort)version;

                return new Version(f1, f2, f3, f4).ToString();
            }
            catch (Exception)
            {
                return "8";
            }
        }
    }
}
