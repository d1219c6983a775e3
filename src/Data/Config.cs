using GarlaZa.Common;

namespace GarlaZa.Data
{
    /// <summary>
    /// Ad placement kinds; the popup members mirror the three PopupEnum moments.
    /// </summary>
    public enum AdTypeEnum
    {
        /// <summary>
        /// Banner
        /// </summary>
        Banner,

        /// <summary>
        /// Popup - is showed on start
        /// </summary>
        PopupOnStart,

        /// <summary>
        /// Popup - is showed on background task
        /// </summary>
        PopupOnRunTime,

        /// <summary>
        /// Popup - is showed on application close
        /// </summary>
        PopupOnClose,

        /// <summary>
        /// Primary tile
        /// </summary>
        Tile,

        /// <summary>
        /// Toast notification
        /// </summary>
        Toast,

        /// <summary>
        /// It's defined by owner
        /// </summary>
        Custom,
    }

    /// <summary>
    /// Horizontal alignment of an ad image.
    /// </summary>
    public enum ImagePositionEnum
    {
        /// <summary>
        /// Align to center
        /// </summary>
        Center,

        /// <summary>
        /// Align to left
        /// </summary>
        Left,

        /// <summary>
        /// Align to right
        /// </summary>
        Right
    }

    /// <summary>
    /// When a popup is shown; matches PopupOnStart, PopupOnRunTime and PopupOnClose in AdTypeEnum.
    /// </summary>
    public enum PopupEnum
    {
        /// <summary>
        /// Show on application start
        /// </summary>
        OnStart,

        /// <summary>
        /// Show on background task
        /// </summary>
        OnRunTime,

        /// <summary>
        /// Show on application close
        /// </summary>
        OnClose
    }
}
