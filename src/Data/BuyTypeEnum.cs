namespace GarlaZa.Data
{
    /// <summary>
    /// Explicit values keep each option stable if stored or sent as a number; every choice pairs
    /// buying with one alternative.
    /// </summary>
    public enum BuyTypeEnum
    {
        /// <summary>
        /// Choose between "Buy" and "Exit" options
        /// </summary>
        BuyProductOrExit = 0,

        /// <summary>
        /// Choose between "Buy" and "Download premium app" options
        /// </summary>
        BuyProductOrDownloadOtherApp = 1,

        /// <summary>
        /// Choose between "Buy" and "Rate" options
        /// </summary>
        BuyProductOrRateApp = 2
    }
}
