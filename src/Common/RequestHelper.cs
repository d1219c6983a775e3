using System;

namespace GarlaZa.Common
{
    /// <summary>
    /// Provides convenience methods to make HTTP requests.
    /// </summary>
    public class RequestHelper
    {
        /// <summary>
        /// Starts a download from the server without waiting for it to complete.
        /// </summary>
        /// <param name="uri">Uri to download from.</param>
        /// <param name="condition">Condition which has to be met to initiate download.</param>
        public static void DownloadWithConditionAsync(Uri uri, bool condition)
        {
            try
            {
                if (condition)
                {
                    var webRequest = new System.Net.Http.HttpClient();
                    // The task is not awaited. Its outcome is dropped, and the catch only sees
                    // exceptions thrown before the request starts.
                    webRequest.GetAsync(uri);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
