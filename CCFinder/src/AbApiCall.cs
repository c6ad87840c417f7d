using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using CalviRa;
using AbSettingsKeeper;

namespace CCFinder
{
    /// <summary>
    /// ObrotiaServer Api Call
    /// 
    /// Call() to initiate call.
    /// Resulting Xml-tree is iterated. Each element handled in HandleElement() 
    /// </summary>
    public class AbApiCall
    {
        private const string AbApiUrl = "https://www.vendor.example/api/";

        /// <summary>
        /// The address that the call is redirected to.
        /// </summary>
        public string ApiUrl = (AbApiUrl + C.S.AppName.ToLower() + "/api.php");
        /// <summary>
        /// The Command to be send.
        /// </summary>
        public string Command;
        /// <summary>
        /// The product key send as parameter.
        /// </summary>
        public string ProductKey;
        /// <summary>
        /// THEParameters.
        /// </summary>
        public string Parameters;

        /// <summary>
        /// Sets the default parameters.
        /// </summary>
        public virtual void SetDefaultCallParameters()
        {
            Parameters = "?appversion=" + C.S.AppVersion;
            Parameters += "&licensetype=" + C.LicenseType;
            if (!string.IsNullOrWhiteSpace(C.S.Year))
            {
                Parameters += "&year=" + C.S.Year;
            }
            if (!string.IsNullOrWhiteSpace(C.S.HudsonBuildNumber))
            {
                Parameters += "&build=" + C.S.HudsonBuildNumber;
            }
            if (C.Affiliate != null && !string.IsNullOrWhiteSpace(C.Affiliate))
            {
                Parameters += "&affiliate=" + Uri.EscapeDataString(C.Affiliate);
            }
            if (C.L.LanguageInfo != null && !string.IsNullOrWhiteSpace(C.L.LanguageInfo.LanguageCultureName))
            {
                Parameters += "&lang=" + C.L.LanguageInfo.LanguageCultureName;
            }
            if (!string.IsNullOrWhiteSpace(Command))
            {
                Parameters += "&command=" + Uri.EscapeDataString(Command);
            }
            if (!string.IsNullOrWhiteSpace(ProductKey))
            {
                Parameters += "&productkey=" + Uri.EscapeDataString(ProductKey);
            }
            if (!string.IsNullOrWhiteSpace(C.Flickr_key))
            {
                Parameters += "&flickrkey=" + C.Flickr_key;
            }
        }

        private string CallForXml()
        {
            SetDefaultCallParameters();
            string callApiUrl = ApiUrl + Parameters;
            return AlbeLix.Internet.InternetTools.DownloadURL(callApiUrl);
        }

        /// <summary>
        /// Obrotia Server interaction.
        /// </summary>
        public virtual void Call()
        {
            if (C.IsInternetAliasGoogleReachable)
            {
                string result = CallForXml();
                if (!string.IsNullOrWhiteSpace(result))
                {
                    try
                    {
                        XElement xmlDocument = XDocument.Parse(result).Element("xml");
                        foreach (var xml in xmlDocument.Elements())
                        {
                            if(xml.Name=="TextMessage")
                            {
                                HandleElementTextMessage(xml);
                            }
                            else if (xml.Name == "ChangeApiKeyTo")
                            {
                                HandleElementChangeApiKeyTo(xml);
                            }
                            else if (xml.Name == "UpdateAvailableAt")
                            {
                                HandleElementUpdateAvailableAt(xml);
                            }
                            else
                            {
                                HandleElement(xml);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        C.log(ex);
                    }
                }
            }
        }
       
        protected virtual void HandleElement(XElement xml)
        {
        }

        protected virtual void HandleElementTextMessage(XElement xml)
        {
            if (xml != null)
            {
                string value =xml.Value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    MessageBox.Show(value, C.S.AppName);
                }
            }
        }

        protected virtual void HandleElementChangeApiKeyTo(XElement xml)
        {
            if (xml != null)
            {
                string value = xml.Value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    C.log("Replacing key " + C.Flickr_key);
                    C.Flickr_key = value;
                    C.log("Key replaced with " + C.Flickr_key);
                }
            }
        }

        protected virtual void HandleElementUpdateAvailableAt(XElement xml)
        {
            if (xml != null)
            {
                string urlToDownload = xml.Value;
                if (!string.IsNullOrWhiteSpace(urlToDownload))
                {
                    C.log("An update should be available at "+ urlToDownload);
                    // Only an https address on the server's own host is fetched or opened.
                    Uri updateUri;
                    if (C.AutomaticUpdatesEnabledStatic
                        && Uri.TryCreate(urlToDownload, UriKind.Absolute, out updateUri)
                        && updateUri.Scheme == Uri.UriSchemeHttps
                        && updateUri.Host == new Uri(ApiUrl).Host)
                    {
                        System.Windows.Threading.Dispatcher mainThreadDispatcher = System.Windows.Application.Current.Dispatcher;
                        mainThreadDispatcher.BeginInvoke(
                                                          new System.Threading.ThreadStart(delegate
                        {
                            MessageBoxResult result = MessageBox.Show(C.Language.GetEntry("AbCore.AbUpdater.GuiBasedUpdateCheck.NewUpdateFound").Replace("%1", C.S.ApplicationTitle), C.S.ApplicationTitle, MessageBoxButton.YesNo);
                            if (result == MessageBoxResult.Yes)
                            {
                                if (urlToDownload.EndsWith(".exe"))
                                {
                                    WebClient c = new WebClient();
                                    c.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(c_DownloadFileCompleted);
                                    try
                                    {
                                        c.DownloadFileAsync(new Uri(urlToDownload),
                                            C.DownloadPathStatic + "\\update.exe"
                                            );
                                    }
                                    catch (Exception)
                                    {
                                        MessageBox.Show(C.Language.GetEntry("AbCore.AbUpdater.MessageFailure"), C.S.ApplicationTitle);
                                    }
                                }
                                else
                                {
                                    System.Diagnostics.Process.Start(urlToDownload);
                                }
                            }
                        }));
                    }
                }
            }
        }

        void c_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            string downloadedExe = 
                C.DownloadPathStatic +"\\update.exe";
            if (e.Error != null || e.Cancelled)
            {
                MessageBox.Show(C.Language.GetEntry("AbCore.AbUpdater.MessageFailure"), C.S.ApplicationTitle);
            }
            else if (File.Exists(downloadedExe))
            {
                System.Diagnostics.Process.Start(downloadedExe);
                Application.Current.Shutdown();
            }
        }
    }
}
