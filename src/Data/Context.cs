/*
 * Turns the report percentages stored in AdSettings into yes/no decisions, one property per
 * counter, each drawing a fresh random number through Chance. Nothing is cached, so a change to
 * AdSettings.Instance or its values takes effect on the next read.
 */
using GarlaZa.Common;

namespace GarlaZa.Data
{
    /// <summary>
    /// Whether a report is sent this time: each flag holds with its counter's percent chance from
    /// AdSettings, so 100 always sends and 0 never does.
    /// </summary>
    internal static class Context
    {
        /// <summary>
        /// Every read is a new draw, so two reads of the same property for one event can disagree;
        /// read once per report and reuse the result.
        /// </summary>
        internal static bool IsRCAdInAppCountOnStart_Popup { get { return Chance(AdSettings.Instance.RCAdInAppCountOnStart_Popup); } }
        internal static bool IsRCAdInAppCountOnRunTime_Popup { get { return Chance(AdSettings.Instance.RCAdInAppCountOnRunTime_Popup); } }
        internal static bool IsRCAdInAppCountOnClose_Popup { get { return Chance(AdSettings.Instance.RCAdInAppCountOnClose_Popup); } }
        internal static bool IsRCAdInAppClickCountOnStart_Popup { get { return Chance(AdSettings.Instance.RCAdInAppClickCountOnStart_Popup); } }
        internal static bool IsRCAdInAppClickCountOnRunTime_Popup { get { return Chance(AdSettings.Instance.RCAdInAppClickCountOnRunTime_Popup); } }
        internal static bool IsRCAdInAppClickCountOnClose_Popup { get { return Chance(AdSettings.Instance.RCAdInAppClickCountOnClose_Popup); } }
        internal static bool IsRCAdInAppCount_Banner { get { return Chance(AdSettings.Instance.RCAdInAppCount_Banner); } }
        internal static bool IsRCAdInAppClickCount_Banner { get { return Chance(AdSettings.Instance.RCAdInAppClickCount_Banner); } }
        internal static bool IsRCAdInAppCount_Tile { get { return Chance(AdSettings.Instance.RCAdInAppCount_Tile); } }
        internal static bool IsRCAdInAppClickCount_Tile { get { return Chance(AdSettings.Instance.RCAdInAppClickCount_Tile); } }
        internal static bool IsRCAdInAppClickCount_Toast { get { return Chance(AdSettings.Instance.RCAdInAppClickCount_Toast); } }
        internal static bool IsRCCount_Rating { get { return Chance(AdSettings.Instance.RCCount_Rating); } }
        internal static bool IsRCClickCount_Rating { get { return Chance(AdSettings.Instance.RCClickCount_Rating); } }

        /// <summary>
        /// Uses a strict less-than against RandomHelper.GetInt(100). For percent 30, the flag is
        /// true exactly when the draw is below 30.
        /// </summary>
        private static bool Chance(int percent)
        {
            return RandomHelper.GetInt(100) < percent;
        }
    }
}
