/*
 * Ranks candidate apps for promotion next to a given ad. Each candidate gets a similarity score
 * from 0 to 1, built from shared title words, category and keywords. That score is scaled and
 * added to the candidate's AdDifference, and the list comes back sorted by that sum with ties in
 * random order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Windows.Storage;
using GarlaZa.Data;

namespace GarlaZa.Common
{
    internal class MatchHelper
    {
        internal static List<AppToPromo> OrderAndFilter(List<AppToPromo> appsToPromo, AppToPromo ad)
        {
            // Drops the ad itself; the Match values set below are written onto the caller's
            // objects.
            appsToPromo = appsToPromo.Where(a => a.AppGuid != ad.AppGuid).ToList();

            if (appsToPromo.Count == 0)
            {
                return appsToPromo;
            }

            // The similarity score is scaled by a tenth of the AdDifference spread, so it can
            // shift a candidate by at most that much; when all AdDifference values are equal the
            // factor is zero.
            var factor = (appsToPromo.Max(a => a.AdDifference) - appsToPromo.Min(a => a.AdDifference)) / 10;

            foreach (var p in appsToPromo)
            {
                var currentTitleArray = Regex.Split(ad.Title.ToLower(), @"\W+").Where(s => !string.IsNullOrEmpty(s)).ToList();
                var titleArray = Regex.Split(p.Title.ToLower(), @"\W+").Where(s => !string.IsNullOrEmpty(s)).ToList();
                var titleMatchCount = currentTitleArray.Intersect(titleArray).Count();
                if ((currentTitleArray.Count + titleArray.Count) > 0)
                {
                    // Dice overlap of distinct words, weighted 0.5. For example "Super Chess"
                    // against "Chess Master" shares 1 word, giving 2*1/4 * 0.5 = 0.25.
                    p.Match = (double)(titleMatchCount + titleMatchCount) / (currentTitleArray.Count + titleArray.Count) * 0.5;
                }
                else
                {
                    p.Match = 0;
                }

                // A matching category, ignoring case, adds 0.1, and keyword overlap below adds up
                // to 0.4.
                p.Match += (ad.AppCategoryTitle.ToLower() == p.AppCategoryTitle.ToLower() ? 1 : 0) * 0.1;

                var keywordMatchCount = ad.KeywordsArray.Intersect(p.KeywordsArray).Count();
                if ((ad.KeywordsArray.Count + p.KeywordsArray.Count) > 0)
                {
                    p.Match += (double)(keywordMatchCount + keywordMatchCount) / (ad.KeywordsArray.Count + p.KeywordsArray.Count) * 0.4;
                }
            }

            foreach (var p in appsToPromo)
            {
                p.Match = (p.AdDifference + (p.Match * factor));
            }

            // Exchange order between equaly matching elements
            appsToPromo = appsToPromo.OrderBy(a => RandomHelper.GetInt(1000000)).ToList();

            // OrderByDescending is a stable sort, so candidates with equal Match keep the random
            // order set just above.
            return appsToPromo.OrderByDescending(a => a.Match).ToList();
        }
    }
}
