/*
 * Keeps the promo apps whose hour window contains the current local hour, preserving input order.
 */
using System;
using System.Collections.Generic;
using GarlaZa.Data;

namespace GarlaZa.Common
{
    class TimeHelper
    {
        internal static List<AppToPromo> Filter(List<AppToPromo> appsToPromo)
        {
            List<AppToPromo> apps = new List<AppToPromo>();

            var dateNow = DateTime.Now;
            var hourNow = dateNow.Hour;

            foreach (var appToPromo in appsToPromo)
            {
                // An app missing either bound is always kept.
                if (!appToPromo.FromHour.HasValue || !appToPromo.ToHour.HasValue){
                    apps.Add(appToPromo);
                    continue;
                }
                
                // Plain window with FromHour inclusive and ToHour exclusive: 9–17 keeps the app
                // for hours 9 through 16.
                if (appToPromo.FromHour < appToPromo.ToHour && appToPromo.FromHour.HasValue && appToPromo.ToHour.HasValue &&
                    appToPromo.FromHour <= hourNow && hourNow < appToPromo.ToHour)
                    apps.Add(appToPromo);

                // Window wrapping midnight: 22–6 matches hours 22–23 and 0–5; equal bounds such as
                // 8–8 match every hour.
                if (appToPromo.FromHour >= appToPromo.ToHour && appToPromo.FromHour.HasValue && appToPromo.ToHour.HasValue &&
                    (appToPromo.FromHour <= hourNow || hourNow < appToPromo.ToHour))
                    apps.Add(appToPromo);
            }

            return apps;
        }
    }
}
