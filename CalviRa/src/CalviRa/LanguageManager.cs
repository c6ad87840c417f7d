/*
 * Creates one process-wide LanguageManager from stored settings and exposes it through Instance,
 * which stays null until InitializeLanguageManager runs. The constructor loads the saved language,
 * or auto-guesses one and saves it, and callers then ask GetTranslation for text that falls back
 * to a default.
 */
using System.Collections.Generic;
using AbSettingsKeeper;

namespace CalviRa
{
    public class LanguageManager
    {
        // Initialize
        private static LanguageManager languageManager;

        public static void InitializeLanguageManager(SettingsKeeper settingsKeeper)
        {
            // Calling it again replaces the instance and rereads the settings.
            languageManager = new LanguageManager(settingsKeeper);
        }

        // Main class
        private CalviRa calviRa = null;

        private LanguageManager(SettingsKeeper settingsKeeper)
        {
            calviRa = new CalviRa();
            language = calviRa.GetLanguage(settingsKeeper);

            // Only a saved language changes the thread's UI culture; an auto-guessed one is saved,
            // but the culture is left as it is.
            if (language == null)
            {
                // Try to auto guess the best language
                language = calviRa.GetBestLanguageAutoGuess();
                calviRa.SaveLanguage(settingsKeeper, language);
            }
            else
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language.LanguageCultureString);
            }

            // Get Current Language Name
            if (language != null) currentLanguageName = language.LanguageName;
        }

        // Properties
        public static LanguageManager Instance
        {
            get { return languageManager; }
        }

        public CalviRa Aft
        {
            get { return calviRa; }
        }

        private LanguageInfo language = null;

        public LanguageInfo Language
        {
            get { return language; }
        }

        // Get Supported Languages
        public List<LanguageInfo> GetSupportedLanguages()
        {
            // A new list on each call, so callers can change it without touching the set held by
            // CalviRa, though the LanguageInfo objects themselves are shared.
            List<LanguageInfo> returnValue = new List<LanguageInfo>();
            returnValue.AddRange(calviRa.AllLanguages);
            return returnValue;
        }

        // Current Language Name
        private string currentLanguageName="";

        public string CurrentLanguageName {
            get { return currentLanguageName; }
            set { currentLanguageName = value; }
        }

        // Method to get a translation
        public string GetTranslation(string key, string defaultValue)
        {
            if (language == null) return defaultValue;
            string result = language.GetEntry(key);
            // An empty string counts as missing, so a key with a blank translation still yields
            // the default.
            if (string.IsNullOrEmpty(result)) return defaultValue;
            return result;
        }

        // Method to get a translation
        public string GetTranslation(string key)
        {
            return GetTranslation(key, "");
        }
    }
}
