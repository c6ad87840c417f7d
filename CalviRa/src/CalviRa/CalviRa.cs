/*
 * Loads translation files ending in .lang from an optional caller directory, its lang subfolder,
 * the application base directory's lang subfolder and the base directory itself, and keeps one
 * LanguageInfo per culture and subculture pair. Construction runs the whole scan, merges AbCore
 * files into the matching languages, links every language to the en-us standard as its backup, and
 * picks a current language from the thread's UI culture. Lookups then match culture and subculture
 * without regard to case and fall back step by step. A SettingsKeeper can store and restore the
 * chosen culture pair, and the static members read or write single files through the same XML
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using AbSettingsKeeper;
using log4net;

[assembly: log4net.Config.XmlConfigurator(ConfigFile = "logging.config", Watch = false)]
namespace CalviRa
{
    /// <summary>
    /// Holds the loaded languages for one program; all lookup methods search the allLanguages list
    /// that init fills, so they only give results after a constructor has run.
    /// </summary>
    public class CalviRa
    {
        // logger
        private static readonly ILog log = LogManager.GetLogger("CalviRaLogger");
        /// <summary>
        /// Files whose name contains this text, in any case, are not listed as languages but merged
        /// into the languages of their culture.
        /// </summary>
        private const string ABCORE = "AbCore";
        // Variables
        private LanguageInfo currentLanguageInfo = null;
        /// <summary>
        /// Filled once by init; a file whose culture and subculture pair is already present is
        /// skipped, so the first file found in directory order wins.
        /// </summary>
        private List<LanguageInfo> allLanguages = new List<LanguageInfo>();
        public CalviRa()
        {
            // Scans only the application base directory and its lang subfolder.
            init(null);
        }
        public CalviRa(String additionalDirectory)
        {
            // The given directory and its lang subfolder are searched before the base directory,
            // so their files win over base directory files of the same culture pair.
            init(additionalDirectory);
        }
        public LanguageInfo CurrentLanguageInfo
        {
            get { return currentLanguageInfo; }
            // Not checked against AllLanguages; any LanguageInfo, or null, is accepted.
            set { currentLanguageInfo = value; }
        }
        public List<LanguageInfo> AllLanguages
        {
            // Hands out the live list, so a caller that changes it changes what every later lookup
            // searches.
            get { return allLanguages; }
        }
        private bool init(String additionalDirectory)
        {
            // find all *.lang-files in the pathes
            List<String> dirs = new List<String>();
            // A null or empty directory adds nothing; for a value like "C:\app" the entries become
            // "C:\app\" and "C:\app\lang".
            if (additionalDirectory != null && additionalDirectory.Length > 0)
            {
                String ad = additionalDirectory;
                if (!ad.EndsWith("\\") && !ad.EndsWith("/"))
                    ad = ad + "\\";
                dirs.Add(ad);
                dirs.Add(ad + "lang");
            }
            dirs.Add(AppDomain.CurrentDomain.BaseDirectory + "\\lang");
            dirs.Add(AppDomain.CurrentDomain.BaseDirectory);
            // First pass: only files whose name lacks AbCore become languages.
            foreach (String dir in dirs)
            {
                log.Info("Checking language directory: " + dir);
                // A missing or unreadable directory throws here and is skipped, together with any
                // files of that directory not yet handled.
                try
                {
                    DirectoryInfo di = new DirectoryInfo(dir);
                    FileInfo[] fis = di.GetFiles("*.lang");
                    foreach (FileInfo fi in fis)
                    {
                        log.Info("Reading file: " + fi.FullName);
                        LanguageInfo li = ExtractFileInfo(fi);
                        if (li == null)
                            continue;
                        // filter entries which name contains "AbCore"
                        if (fi.Name.ToLower().Contains(ABCORE.ToLower()))
                            continue;
                        // check, if an entry with this culture exists
                        bool isInList = true;
                        foreach (LanguageInfo tli in allLanguages)
                        {
                            if (tli.LanguageCultureName.Equals(li.LanguageCultureName) && tli.LanguageSubcultureName.Equals(li.LanguageSubcultureName))
                            {
                                isInList = false;
                                break;
                            }
                        }
                        if (isInList)
                        {
                            allLanguages.Add(li);
                            log.Info("Language found: " + li.LanguageName);
                        }
                    }
                }
                catch (Exception)
                {
                    // no directory?
                }
            }
            // allLanguages is never null here, so only the count matters; the message goes to the
            // console, not the log.
            if (allLanguages == null || allLanguages.Count < 1)
                System.Console.WriteLine("No language files found in dirs: " + additionalDirectory + ", " + String.Join(", ", dirs.ToArray()));

            // append all language files with ABCORE at Name to the language files
            foreach (String dir in dirs)
            {
                // Second pass over the same directories: each AbCore file fills gaps in every
                // language of its culture.
                try
                {
                    DirectoryInfo di = new DirectoryInfo(dir);
                    FileInfo[] fis = di.GetFiles("*.lang");
                    foreach (FileInfo fi in fis)
                    {
                        LanguageInfo li = ExtractFileInfo(fi);
                        if (li == null)
                            continue;
                        if (!fi.Name.ToLower().Contains(ABCORE.ToLower()))
                            continue;
                        foreach (LanguageInfo tli in allLanguages)
                        {
                            // For a language whose subculture also matches, both calls run: the
                            // first fills gaps and the second then replaces existing values, so
                            // the AbCore value wins. For example an AbCore de-DE file overwrites
                            // keys of de-DE but only fills missing keys of de-AT.
                            if (tli.LanguageCultureName.Equals(li.LanguageCultureName))
                                AddItemsToLanguageInfo(tli, li, false); // lowest priority AbCore version
                            if (tli.LanguageCultureName.Equals(li.LanguageCultureName) && tli.LanguageSubcultureName.Equals(li.LanguageSubcultureName))
                                AddItemsToLanguageInfo(tli, li, true); // higher priority AbCore version
                        }
                    }
                }
                catch (Exception)
                {
                    // no directory?
                }
            }

            // inform languages about their backuplanguage
            LanguageInfo standardLanguage = GetStandardLanguage();
            // Runs after the merge, so each backup already carries its AbCore entries; if no en
            // language was loaded, every BackupLanguage becomes null.
            foreach (LanguageInfo li in allLanguages)
            {
                // dont inform standardLanguage about its backuplanguage  ;-)
                if(li != standardLanguage)
                    li.BackupLanguage = standardLanguage;
            }

            // inform about the current language and its culture
            currentLanguageInfo = this.GetBestLanguageAutoGuess();

            // Always true; every failure inside is swallowed or logged.
            return true;
        }
        /// <summary>
        /// Copies each key of li into the dictionary that linf.GetAllEntries() returns; a missing
        /// key is always added, and an existing one is replaced only when overwrite is true.
        /// </summary>
        private static void AddItemsToLanguageInfo(LanguageInfo linf, LanguageInfo li, bool overwrite)
        {
            Dictionary<String, String> all = li.GetAllEntries();
            foreach (KeyValuePair<String,String> kvp in all)
            {
                if (!linf.GetAllEntries().ContainsKey(kvp.Key))
                    linf.GetAllEntries().Add(kvp.Key, kvp.Value);
                else
                {
                    if (overwrite)
                    {
                        // Removing before adding avoids the exception that Add throws for a key
                        // already present.
                        linf.GetAllEntries().Remove(kvp.Key);
                        linf.GetAllEntries().Add(kvp.Key, kvp.Value);
                    }
                }
            }
        }
        /// <summary>
        /// For callers that do not need the error text; the message is discarded.
        /// </summary>
        private static LanguageInfo ExtractFileInfo(FileInfo info)
        {
            String err = "";
            return ExtractFileInfo(info, ref err);
        }
        /// <summary>
        /// Returns null on any failure; errorMessage is set only when an exception is caught, not
        /// when the file has no entries.
        /// </summary>
        private static LanguageInfo ExtractFileInfo(FileInfo info, ref String errorMessage)
        {
            try
            {
                log.Info("Analyzing File: " + info.Name);
                XmlSerializer ser = new XmlSerializer(typeof(LanguageInfo));
                StreamReader sr = info.OpenText();
                XmlReaderSettings xrs = new XmlReaderSettings();
                // DTD processing is prohibited and no resolver is set, so a file cannot pull in
                // external entities.
                xrs.DtdProcessing = DtdProcessing.Prohibit;
                xrs.XmlResolver = null;
                LanguageInfo li;
                using (sr)
                    li = ser.Deserialize(XmlReader.Create(sr, xrs)) as LanguageInfo;
                // FileName and FilePath are what WriteToFile(LanguageInfo) later joins to write
                // the file back.
                li.FileName = info.Name;
                li.FilePath = info.DirectoryName;

                // save values from the LanguageInfo object, which are
                // contained within the dictionary
                Dictionary<String, String> entries = li.Entries;
                if (entries == null)
                    return null; // incorrect lang file format - maybe ANSI???

                li.BackupLanguage = null;
                // The load time, not a date stored in the file, becomes DateOfTranslation.
                li.DateOfTranslation = DateTime.Now;
                // The indexer throws KeyNotFoundException when one of these five keys is missing;
                // the outer catch turns that into a warning and a null result.
                li.LanguageCultureName = entries[LanguageInfoKeyConstants.KEY_LANGUAGE_CULTURE_NAME];
                li.LanguageName = entries[LanguageInfoKeyConstants.KEY_LANGUAGE_NAME];
                li.LanguageSubcultureName = entries[LanguageInfoKeyConstants.KEY_LANGUAGE_SUBCULTURE_NAME];
                li.Program = entries[LanguageInfoKeyConstants.KEY_LANGUAGE_PROGRAM];
                li.TranslatedForProgramVersion = entries[LanguageInfoKeyConstants.KEY_LANGUAGE_PROGRAM_VERSION];
                // A missing or non-numeric version gives 1 instead of failing the file.
                try { li.Version = Int32.Parse(entries[LanguageInfoKeyConstants.KEY_LANGUAGE_VERSION]); }
                catch (Exception) { li.Version = 1; }
                List<String> translators = new List<String>();
                String tmp = null;
                // The five optional translator keys are trimmed and blank ones dropped, so the
                // array is packed: TRANSLATOR1 of "  " and TRANSLATOR2 of " ab " give a single
                // entry "ab".
                if (entries.ContainsKey(LanguageInfoKeyConstants.KEY_TRANSLATOR1))
                {
                    tmp = entries[LanguageInfoKeyConstants.KEY_TRANSLATOR1];
                    if (tmp != null && tmp.Trim().Length > 0)
                        translators.Add(tmp.Trim());
                }
                if (entries.ContainsKey(LanguageInfoKeyConstants.KEY_TRANSLATOR2))
                {
                    tmp = entries[LanguageInfoKeyConstants.KEY_TRANSLATOR2];
                    if (tmp != null && tmp.Trim().Length > 0)
                        translators.Add(tmp.Trim());
                }
                if (entries.ContainsKey(LanguageInfoKeyConstants.KEY_TRANSLATOR3))
                {
                    tmp = entries[LanguageInfoKeyConstants.KEY_TRANSLATOR3];
                    if (tmp != null && tmp.Trim().Length > 0)
                        translators.Add(tmp.Trim());
                }
                if (entries.ContainsKey(LanguageInfoKeyConstants.KEY_TRANSLATOR4))
                {
                    tmp = entries[LanguageInfoKeyConstants.KEY_TRANSLATOR4];
                    if (tmp != null && tmp.Trim().Length > 0)
                        translators.Add(tmp.Trim());
                }
                if (entries.ContainsKey(LanguageInfoKeyConstants.KEY_TRANSLATOR5))
                {
                    tmp = entries[LanguageInfoKeyConstants.KEY_TRANSLATOR5];
                    if (tmp != null && tmp.Trim().Length > 0)
                        translators.Add(tmp.Trim());
                }
                li.Translators = translators.ToArray();

                return li;
            }
            catch (Exception ex)
            {
                log.Warn("Cannot use language: " + ex.Message);
                errorMessage= ex.Message;
            }
            return null;
        }
        public LanguageInfo GetStandardLanguage()
        {
            // Tries en-us, then an en entry without subculture, then any en entry; null if no
            // English file was loaded.
            return GetLanguage("en", "us", false);
        }
        public bool HasLocalLanguage()
        {
            // For a name like "de-AT" culture becomes "de" and subculture "at"; for a name without
            // a dash the index [1] throws, which leaves the first part as culture and subculture
            // null.
            String culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name.ToLower();
            String subculture = null;
            try
            {
                culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Split(new Char[] { '-' })[0].ToLower();
                subculture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Split(new Char[] { '-' })[1].ToLower();
            }
            catch (Exception) {/*nichts tun*/}

            try
            {
                // If no language is loaded, li is null and the resulting exception makes the
                // method return false.
                LanguageInfo li = GetBestLanguageAutoGuess();
                if (!li.LanguageCultureName.ToLower().Equals(culture.ToLower()))
                    return false;
                // Without a UI subculture only a language with null or empty subculture counts as
                // local.
                if (subculture == null && li.LanguageSubcultureName == null)
                    return true;
                if (subculture == null && li.LanguageSubcultureName.Equals(""))
                    return true;
                if (subculture == null)
                    return false;
                // A language chosen by a fallback step, such as de-DE for a de-AT user, gives
                // false here.
                if (!li.LanguageSubcultureName.ToLower().Equals(subculture.ToLower()))
                    return false;
                return true;
            }
            catch (Exception) {/*nichts tun*/}
            return false;
        }
        /// <summary>
        /// Fallback order: the closest match for the UI culture, then the standard language, then
        /// the first loaded language, then null. For example, with UI culture "de-AT" and only
        /// de-DE loaded, GetLanguage skips the exact and subculture-free steps and returns de-DE.
        /// </summary>
        public LanguageInfo GetBestLanguageAutoGuess()
        {
            String culture = null;
            String subculture = null;
            try
            {
                culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name.ToLower();
                String[] lists = System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Split(new Char[] { '-' });
                culture = lists[0].ToLower();
                if (lists.Length > 1)
                    subculture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Split(new Char[] { '-' })[1].ToLower();
            }
            catch (Exception) {/*nichts tun*/}
            LanguageInfo l = GetLanguage(culture, subculture, false);
            if (l == null)
                l = GetStandardLanguage();
            if (l == null && allLanguages != null && allLanguages.Count > 0)
                l = allLanguages[0];
            return l;
        }
        /// <summary>
        /// Uses exact matching, so a stored subculture that is not loaded gives null instead of
        /// another subculture; with no stored culture it returns null too.
        /// </summary>
        public LanguageInfo GetLanguage(SettingsKeeper sk)
        {
            if (sk == null)
                return null;
            LanguageInfo li = null;
            SettingEntry se = sk.GetEntry("abcore.calvira.culture");
            SettingEntry se1 = sk.GetEntry("abcore.calvira.subculture");
            if (se != null)
            {
                String sub = null;
                if (se1 != null)
                    sub = se1.Value;
                // A missing subculture entry becomes null, which lets GetLanguage accept any
                // subculture of the culture.
                li = GetLanguage(se.Value, sub, true);
            }
            return li;
        }
        public void SaveLanguage(SettingsKeeper sk, LanguageInfo language)
        {
            if (language == null)
                return;
            // Only the names are stored; GetLanguage(SettingsKeeper) resolves them again against
            // the loaded list.
            SaveLanguage(sk, language.LanguageCultureName, language.LanguageSubcultureName);
        }
        public void SaveLanguage(SettingsKeeper sk, String culture, String subCulture)
        {
            // Without a culture nothing is written, so an earlier stored pair stays.
            if (sk == null || culture == null)
                return;
            sk.SetEntry("abcore.calvira.culture", culture);
            sk.SetEntry("abcore.calvira.subculture", subCulture);
        }
        /// <summary>
        /// A null culture gives the standard language. With a subculture the exact pair is tried
        /// first; when exactMatchOnly is false or no subculture was given, it then tries the
        /// culture with an empty subculture and finally any subculture of the culture, in list
        /// order.
        /// </summary>
        public LanguageInfo GetLanguage(String culture, String subculture, bool exactMatchOnly)
        {
            // exact match?
            if (culture == null)
                return this.GetStandardLanguage();
            if(subculture != null && !subculture.Equals(""))
                foreach (LanguageInfo li in allLanguages)
                {
                    if (li.LanguageCultureName.ToLower().Equals(culture.ToLower()) && li.LanguageSubcultureName.ToLower().Equals(subculture.ToLower()))
                        return li;
                }

            // no subculture given / not wanted -> search at next instance
            if (subculture == null || subculture.Equals("") || !exactMatchOnly)
            {
                // try to find an entry without subculture
                foreach (LanguageInfo li in allLanguages)
                {
                    if (li.LanguageCultureName.ToLower().Equals(culture.ToLower())
                        && (li.LanguageSubcultureName == null || li.LanguageSubcultureName.Equals("")))
                        return li;
                }

                // try to find a language with CultureName match
                foreach (LanguageInfo li in allLanguages)
                {
                    if (li.LanguageCultureName.ToLower().Equals(culture.ToLower()))
                        return li;
                }

            }
            return null;
        }
        // static members
        public static LanguageInfo LoadFromFile(String filename)
        {
            String err = "";
            return LoadFromFile(filename, ref err);
        }
        public static LanguageInfo LoadFromFile(String filename, ref String errorMessage)
        {
            FileInfo fi = new FileInfo(filename);
            // The LanguageInfo is not added to allLanguages of any instance.
            return ExtractFileInfo(fi, ref errorMessage);
        }
        // only allowed for the translator translating the language, the user should *not* save language properties (author is that fearfull translator ;-)
        public static bool WriteToFile(LanguageInfo li)
        {
            // A null FilePath leaves only FileName, which is then taken relative to the current
            // directory.
            String filename = li.FilePath;
            if (filename != null)
            {
                if (!filename.EndsWith("\\") && !filename.EndsWith("/"))
                    filename += "\\";
            }
            return WriteToFile(li, filename + li.FileName);
        }
        /// <summary>
        /// Copies the properties back into Entries before serializing, since the properties are
        /// filled from those keys when the file is read.
        /// </summary>
        public static bool WriteToFile(LanguageInfo li, String filename)
        {
            // correct Names
            li.FillCultureByName();
            // write values into the dictionary

            if(li.Translators.Length > 0)
                li.Entries[LanguageInfoKeyConstants.KEY_TRANSLATOR1] = li.Translators[0];
            // Only as many translator keys as array items are set; keys beyond the array length
            // keep whatever value Entries already holds.
            if(li.Translators.Length > 1)
                li.Entries[LanguageInfoKeyConstants.KEY_TRANSLATOR2] = li.Translators[1];
            if(li.Translators.Length > 2)
                li.Entries[LanguageInfoKeyConstants.KEY_TRANSLATOR3] = li.Translators[2];
            if(li.Translators.Length > 3)
                li.Entries[LanguageInfoKeyConstants.KEY_TRANSLATOR4] = li.Translators[3];
            if(li.Translators.Length > 4)
                li.Entries[LanguageInfoKeyConstants.KEY_TRANSLATOR5] = li.Translators[4];

            // Written with the current culture's default date format; reading does not parse this
            // key back.
            li.Entries[LanguageInfoKeyConstants.KEY_LANGUAGE_DATE] = li.DateOfTranslation.ToString();
            li.Entries[LanguageInfoKeyConstants.KEY_LANGUAGE_CULTURE_NAME] = li.LanguageCultureName;
            li.Entries[LanguageInfoKeyConstants.KEY_LANGUAGE_NAME] = li.LanguageName;
            li.Entries[LanguageInfoKeyConstants.KEY_LANGUAGE_SUBCULTURE_NAME] = li.LanguageSubcultureName;
            li.Entries[LanguageInfoKeyConstants.KEY_LANGUAGE_PROGRAM] = li.Program;
            li.Entries[LanguageInfoKeyConstants.KEY_LANGUAGE_PROGRAM_VERSION] = li.TranslatedForProgramVersion;
            // Turns the integer into the text that ExtractFileInfo parses back with Int32.Parse.
            li.Entries[LanguageInfoKeyConstants.KEY_LANGUAGE_VERSION] = "" + li.Version;
            XmlSerializer ser = new XmlSerializer(typeof(LanguageInfo));
            // StreamWriter replaces an existing file of that name.
            TextWriter tw = new StreamWriter(filename);
            ser.Serialize(tw, li);
            tw.Close();
            // Returns true whenever it finishes; exceptions from writing or serializing reach the
            // caller.
            return true;
        }
    }
}
