/*
 * Returns false, blocking the feature, for certain standard UTC offsets and cultures, and true
 * otherwise.
 */
using GarlaZa.Data;
using System;
using System.Globalization;
namespace Portable.Common
{
    public class EnabledHelper
    {
        /// <summary>
        /// 当请求建立广告不允许开启时用此方法做过滤。
        /// </summary>
        public static bool Enabled() {
            var hours = TimeZoneInfo.Local.BaseUtcOffset.TotalHours;
            var culture = CultureInfo.CurrentCulture.ToString().ToLower();
            // BaseUtcOffset ignores daylight saving; offset -7 or -8 blocks only with en-us
            // culture and Config.MyPC false.
            if (!Config.MyPC && (hours == -7 || hours == -8))
            {

                if (culture == "en-us")
                {
                    return false;
                }
            }

            if (hours == 5.5) {

                return false;
            }
            return true;
        }
    }
}
