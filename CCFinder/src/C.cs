using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using AbSettingsKeeper;
using CalviRa;

namespace CCFinder
{
    /// <summary>
    /// The program's central class: its settings, language, logging and the helpers every screen
    /// uses.
    /// </summary>
    public class C : ViewModelBase
    {
        public static readonly C Instance = new C();

        public static readonly ProgramSettings S = new ProgramSettings();

        /// <summary>
        /// Created by App at startup.
        /// </summary>
        public static SettingsKeeper Sk;

        /// <summary>
        /// The overview that a picture detail returns to.
        /// </summary>
        public static UserControl SavedOverviewControl;

        public static string Affiliate = "default";

        public static string LicenseType = "Lite";

        public static CCFinder.Language L
        {
            get { return CCFinder.Language.Instance; }
        }

        public static LanguageInfo Language
        {
            get { return LanguageManager.Instance.Language; }
        }

        /// <summary>
        /// The Flickr key, kept in the settings so a key sent by the vendor server is used by the
        /// next Flickr call and outlives a restart. Empty until the server sends one.
        /// </summary>
        public static string Flickr_key
        {
            get
            {
                SettingEntry entry = Sk.GetEntry("FlickrKey");
                return entry != null ? entry.Value : "";
            }
            set
            {
                Sk.SetEntry("FlickrKey", value);
                Search.flickr = new FlickrNet.Flickr(value);
            }
        }

        public static bool IsInternetAliasGoogleReachable
        {
            get { return AlbeLix.Internet.InternetTools.DownloadURL("http://www.google.com") != null; }
        }

        public static bool AutomaticUpdatesEnabledStatic
        {
            get { return Sk.GetValue("AutomaticUpdatesEnabled", true); }
            set { Sk.SetEntry("AutomaticUpdatesEnabled", value); }
        }

        /// <summary>
        /// Defaults to a CCFinder folder in the user's pictures.
        /// </summary>
        public static string DownloadPathStatic
        {
            get
            {
                SettingEntry entry = Sk.GetEntry("DownloadPath");
                return entry != null ? entry.Value : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), S.AppName);
            }
            set { Sk.SetEntry("DownloadPath", value); }
        }

        public event KeyEventHandler KeyPressed;

        public void InvokeKeyPressed(KeyEventArgs e)
        {
            KeyEventHandler handler = KeyPressed;
            if (handler != null) handler(this, e);
        }

        public static void log(string message)
        {
            G.log(message);
        }

        public static void log(Exception exception)
        {
            G.log(exception);
        }

        /// <summary>
        /// Logs the exception and opens a mail to the vendor with it.
        /// </summary>
        public static void ReportBug(Exception exception)
        {
            log(exception);
            Process.Start("mailto:support@vendor.example?subject=" + Uri.EscapeDataString("Bug report " + S.ApplicationTitle)
                + "&body=" + Uri.EscapeDataString(exception.ToString()));
        }

        /// <summary>
        /// Lets the UI dispatcher run what is queued before it.
        /// </summary>
        public static void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }

        public static void Speichertrick()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        public static void IncrementDownloadCounter()
        {
            Sk.SetEntry("DownloadCounter", Sk.GetValue("DownloadCounter", 0) + 1);
        }

        public static System.Drawing.Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            // The filters run on a pool thread, the image belongs to the UI thread.
            if (!bitmapImage.CheckAccess())
            {
                return bitmapImage.Dispatcher.Invoke(() => BitmapImage2Bitmap(bitmapImage));
            }
            using (var stream = new MemoryStream())
            {
                var encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                encoder.Save(stream);
                using (var decoded = new System.Drawing.Bitmap(stream))
                {
                    return new System.Drawing.Bitmap(decoded);
                }
            }
        }

        public static void CheckForUpdatesStatic(bool showMessages, bool forced)
        {
            new AbApiCall().Call();
        }

        public class ProgramSettings
        {
            public string AppName
            {
                get { return "CCFinder"; }
            }

            public string AppVersion
            {
                get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
            }

            public string ApplicationTitle
            {
                get { return AppName + " " + AppVersion; }
            }

            /// <summary>
            /// The year the program was built.
            /// </summary>
            public string Year
            {
                get { return File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).Year.ToString(); }
            }

            /// <summary>
            /// Empty: not a build server's build.
            /// </summary>
            public string HudsonBuildNumber
            {
                get { return ""; }
            }

            public string BuyLink_de
            {
                get { return "https://www.vendor.example/de/ccfinder/kaufen"; }
            }
        }
    }
}
