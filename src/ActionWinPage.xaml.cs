/*
 * Routes an activation URI by its "type" query value. For "InstallIsRequired" or "ShowApp", a
 * click that carries an app guid, URL or phone number goes to TileClickLogic.Run2 or
 * ToastClickLogic.Run2, and then the app exits. For "Rate", the last shell tile is optionally
 * deleted and the root Frame opens ReviewWinPage. For "MoreApps",
 * TileReminderClickLogic.RunMoreApps2 runs, after a Yes-only prompt when a reminder caption is
 * set, and then the app exits. Query values come from ParseQueryString, and absent keys become
 * empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using GarlaZa.Business;
using GarlaZa.Common;
using GarlaZa.Data;

namespace GarlaZa
{
    public class ActionWinPageSubstitutor
    {
        /// <summary>
        /// Because this is async void, callers cannot await it or catch its exceptions. The
        /// parameter must be an absolute URI, or the Uri constructor throws before any branch runs.
        /// </summary>
        public static async void Run(string parameter)
        {
            var queryStringArray = ParseQueryString(new Uri(parameter));
            var type = queryStringArray.ContainsKey("type") ? queryStringArray["type"] : string.Empty;

            if (type == "InstallIsRequired" || type == "ShowApp")
            {
                var adId = queryStringArray.ContainsKey("adid") ? queryStringArray["adid"] : string.Empty;
                var title = queryStringArray.ContainsKey("title") ? queryStringArray["title"] : string.Empty;
                var appGuid = queryStringArray.ContainsKey("appguid") ? queryStringArray["appguid"] : string.Empty;
                var appUrlSchemaString = queryStringArray.ContainsKey("url") ? queryStringArray["url"] : string.Empty;
                var phoneNumber = queryStringArray.ContainsKey("phonenumber") ? queryStringArray["phonenumber"] : string.Empty;
                
                // bool.Parse accepts only "true" or "false", ignoring case and surrounding
                // whitespace. Any other makecall value throws FormatException here, and nothing
                // further runs.
                var makeCall = queryStringArray.ContainsKey("makecall") ? bool.Parse(queryStringArray["makecall"]) : false;
                var utmCampaign = queryStringArray.ContainsKey("trc") ? queryStringArray["trc"] : string.Empty;

                // An ad id or title alone is not enough: without an app guid, URL or phone number,
                // the click is ignored and the app keeps running.
                if (!string.IsNullOrEmpty(appGuid) || !string.IsNullOrEmpty(appUrlSchemaString) || !string.IsNullOrEmpty(phoneNumber))
                {
                    if (type == "InstallIsRequired")
                    {
                        TileClickLogic.Run2(adId, title, appGuid, appUrlSchemaString,
                            phoneNumber, makeCall, utmCampaign, parameter);
                    }
                    else
                    {
                        ToastClickLogic.Run2(adId, title, appGuid, 
                            appUrlSchemaString, phoneNumber, makeCall, utmCampaign);                                                    
                    }
                    // Exit follows both the tile and the toast handler.
                    Application.Current.Exit();                        
                }
            }
            else if (type == "Rate")
            {
                // DeleteLast receives the raw activation parameter before navigation. The Rate
                // branch does not exit, and it needs Window.Current.Content to be a Frame because
                // the as-cast result is dereferenced directly.
                if (AdSettings.Instance.TileAutoDelete)
                {
                    ShellTileHelper.DeleteLast(parameter);
                }

                // ReSharper disable once PossibleNullReferenceException
                (Window.Current.Content as Frame).Navigate(typeof (ReviewWinPage), "");
            }
            else if (type == "MoreApps")
            {
                // A null or empty caption skips the prompt and runs the more-apps action at once.
                if (string.IsNullOrEmpty(AdSettings.Instance.MoreAppsReminderCaption))
                {
                    TileReminderClickLogic.RunMoreApps2(parameter);
                }
                else
                {
                    // The dialog offers only "Yes", so RunMoreApps2 runs only on that exact
                    // result. The app exits after this branch either way.
                    var res = await System.Windows.MessageBox.ShowAsync(AdSettings.Instance.MoreAppsReminderBody,
                        AdSettings.Instance.MoreAppsReminderCaption, new[] { "Yes" });
                    if (res == "Yes")
                        TileReminderClickLogic.RunMoreApps2(parameter);
                }

                Application.Current.Exit();
            }
        }

        /// <summary>
        /// Decodes the query's name/value pairs. ToDictionary throws ArgumentException on a
        /// repeated name, such as ?type=a&amp;type=b, and lookups are case-sensitive, so "TYPE"
        /// does not match "type".
        /// </summary>
        public static Dictionary<string, string> ParseQueryString(Uri uri)
        {
            return new Windows.Foundation.WwwFormUrlDecoder(uri.Query).ToDictionary(x => x.Name, x => x.Value);
        }
    }

}
