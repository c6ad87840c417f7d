using System.Runtime.CompilerServices;
using CalviRa;

namespace CCFinder
{
    /// <summary>
    /// The program's texts, each read from the current language under its own name.
    /// </summary>
    public class Language
    {
        private static Language instance;

        public static Language Instance
        {
            get { return instance ?? (instance = new Language()); }
        }

        public LanguageInfo LanguageInfo
        {
            get { return C.Language; }
        }

        public static bool IsGermanStatic()
        {
            return Instance.LanguageInfo.LanguageCultureName.ToLower() == "de";
        }

        private string Get([CallerMemberName] string key = null)
        {
            return LanguageInfo.GetEntry(key);
        }

        public string MitKommasTrennen { get { return Get(); } }
        public string NoRights { get { return Get(); } }
        public string AllRights { get { return Get(); } }
        public string AttributionNeeded { get { return Get(); } }
        public string NoAttributionNeeded { get { return Get(); } }
        public string Commercial { get { return Get(); } }
        public string NonCommercial { get { return Get(); } }
        public string Derivative { get { return Get(); } }
        public string NonDerivative { get { return Get(); } }
        public string Share { get { return Get(); } }
        public string ShareAlike { get { return Get(); } }
        public string LoadingPicture { get { return Get(); } }
        public string FirstTimeDownloadFile { get { return Get(); } }
        public string Change { get { return Get(); } }
        public string SorryFilterOnlyInFull { get { return Get(); } }
        public string SorryPDFOnlyInFull { get { return Get(); } }
        public string ErrorWithFlickrApiTryedAgainDidntWorkSendBugQuestion { get { return Get(); } }
        public string Buy_YesTitle { get { return Get(); } }
        public string Buy_YesText { get { return Get(); } }
        public string Buy_NoTitle { get { return Get(); } }
    }
}
