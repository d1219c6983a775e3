using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace GarlaZa.Data
{
    /// <summary>
    /// An app as the ad server lists it: one to promote, or in AdSettings.Ad the host app itself.
    /// </summary>
    public class AppToPromo
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string AppGuid { get; set; }
        public string PublisherTitle { get; set; }
        public string AppCategoryTitle { get; set; }
        public string Keywords { get; set; }
        public long AdDifference { get; set; }

        public bool IsBanner { get; set; }
        public bool IsOnStartPopup { get; set; }
        public bool IsOnRunTimePopup { get; set; }
        public bool IsOnClosePopup { get; set; }
        public bool IsTile { get; set; }

        public bool UseImage1 { get; set; }
        public bool UseImage2 { get; set; }
        public int Image1Position { get; set; }
        public int Image2Position { get; set; }
        public string Text1 { get; set; }
        public string Text2 { get; set; }
        public string Text3 { get; set; }
        public string Text4 { get; set; }
        public string MessageBoxCaption { get; set; }
        public string MessageBoxBody { get; set; }

        public string Url { get; set; }
        public string PhoneNumber { get; set; }
        public bool MakeCall { get; set; }
        public int? FromHour { get; set; }
        public int? ToHour { get; set; }

        public double Match { get; set; }
        public bool AlreadyShowed { get; set; }

        /// <summary>
        /// The comma-separated keywords, lower-cased and trimmed, empty ones dropped.
        /// </summary>
        [XmlIgnore]
        public List<string> KeywordsArray
        {
            get { return Keywords.ToLower().Split(',').Select(k => k.Trim()).Where(k => k.Length > 0).ToList(); }
        }

        /// <summary>
        /// True when there is something to open: an app guid, a URL or a phone number.
        /// </summary>
        public bool HasTarget
        {
            get { return !string.IsNullOrEmpty(AppGuid) || !string.IsNullOrEmpty(Url) || !string.IsNullOrEmpty(PhoneNumber); }
        }

        public string Image1Url
        {
            get { return UseImage1 ? ImageUrl(1) : null; }
        }

        public string Image2Url
        {
            get { return UseImage2 ? ImageUrl(2) : null; }
        }

        private string ImageUrl(int image)
        {
            return string.Format("{0}v3.0/Ad_Image.aspx?adid={1}&image={2}", Config.PromoMeServerUrl, Id, image);
        }
    }
}
