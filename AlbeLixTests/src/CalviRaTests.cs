using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using NUnit.Framework;
using AbSettingsKeeper;
using CalviRa;

namespace AlbeLix.Tests
{
    /// <summary>
    /// Each test has its own temporary folder with a lang subfolder and its own settings app name,
    /// and the UI culture is restored afterwards.
    /// </summary>
    [TestFixture]
    class CalviRaTests
    {
        private string dir;
        private string appName;
        private CultureInfo uiCulture;

        [SetUp]
        public void SetUp()
        {
            dir = Path.Combine(Path.GetTempPath(), "CalviRaTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "lang"));
            appName = "CalviRaTests" + Guid.NewGuid().ToString("N");
            // The UI culture is saved because the tests change CurrentUICulture, which would
            // otherwise carry over to later tests on this thread.
            uiCulture = Thread.CurrentThread.CurrentUICulture;
        }

        [TearDown]
        public void TearDown()
        {
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            Directory.Delete(dir, true);
            string settings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName);
            if (Directory.Exists(settings))
                Directory.Delete(settings, true);
        }

        /// <summary>
        /// Writes a .lang file with the given name and key/value pairs.
        /// </summary>
        private static void Write(string file, string languageName, params string[] keyValues)
        {
            LanguageInfo li = new LanguageInfo();
            li.LanguageName = languageName;
            li.Program = "CCFinder";
            li.TranslatedForProgramVersion = "1.0";
            // keyValues alternates key and value, so its length must be even.
            for (int i = 0; i < keyValues.Length; i += 2)
                li.Entries[keyValues[i]] = keyValues[i + 1];
            CalviRa.CalviRa.WriteToFile(li, file);
        }

        private CalviRa.CalviRa Load(params string[] languageNames)
        {
            for (int i = 0; i < languageNames.Length; i++)
                Write(Path.Combine(dir, i + ".lang"), languageNames[i]);
            return new CalviRa.CalviRa(dir);
        }

        [Test]
        public void LoadDropsDuplicatesMergesAbCoreAndSetsBackup()
        {
            Write(Path.Combine(dir, "de1.lang"), "German - Germany [de-DE]", "A", "a1", "B", "b1");
            Write(Path.Combine(dir, "lang", "de2.lang"), "German - Germany [de-DE]", "A", "a2", "B", "b2");
            Write(Path.Combine(dir, "lang", "AbCore_de.lang"), "German - Germany [de-DE]", "A", "core", "C", "c-core");
            Write(Path.Combine(dir, "en.lang"), "English - United States [en-US]", "A", "en");

            CalviRa.CalviRa cr = new CalviRa.CalviRa(dir);
            // There are two languages: the second de-DE file is dropped, and the AbCore_ file is
            // merged in rather than counted.
            Assert.AreEqual(2, cr.AllLanguages.Count);
            LanguageInfo de = cr.GetLanguage("de", "de", true);
            LanguageInfo en = cr.GetStandardLanguage();
            // The file directly in dir is kept over the one with the same language name in lang.
            Assert.AreEqual("de1.lang", de.FileName);
            Assert.AreEqual("b1", de.GetEntry("B"));
            // The AbCore_ entry overrides the language's own "A" and adds "C".
            Assert.AreEqual("core", de.GetEntry("A"));
            Assert.AreEqual("c-core", de.GetEntry("C"));
            Assert.AreEqual("en", en.GetEntry("A"));
            // The standard language is the backup of the other languages but has no backup of its
            // own.
            Assert.AreSame(en, de.BackupLanguage);
            Assert.IsNull(en.BackupLanguage);
        }

        [Test]
        public void GetLanguageAndAutoGuessFallBack()
        {
            CalviRa.CalviRa cr = Load("English - United States [en-US]", "German [de]", "German - Austria [de-AT]", "French - Canada [fr-CA]");
            // Culture and subculture match regardless of case.
            Assert.AreEqual("German - Austria [de-AT]", cr.GetLanguage("DE", "at", true).LanguageName);
            Assert.AreEqual("German [de]", cr.GetLanguage("de", "ch", false).LanguageName);
            // "fr"/"fr" is not found even though fr-CA is loaded. A null culture gives the
            // standard language.
            Assert.IsNull(cr.GetLanguage("fr", "fr", true));
            Assert.AreEqual("English - United States [en-US]", cr.GetLanguage(null, null, true).LanguageName);

            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-AT");
            // The guess prefers an exact match, then the plain culture (de-CH gives [de]), then
            // any language of that culture (fr-FR gives fr-CA), then the standard language.
            Assert.AreEqual("German - Austria [de-AT]", cr.GetBestLanguageAutoGuess().LanguageName);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-CH");
            Assert.AreEqual("German [de]", cr.GetBestLanguageAutoGuess().LanguageName);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
            Assert.AreEqual("French - Canada [fr-CA]", cr.GetBestLanguageAutoGuess().LanguageName);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("it-IT");
            Assert.AreEqual("English - United States [en-US]", cr.GetBestLanguageAutoGuess().LanguageName);
        }

        [Test]
        public void SavedLanguageIsReadBackFromSettings()
        {
            CalviRa.CalviRa cr = Load("English - United States [en-US]", "German [de]");
            SettingsKeeper sk = new SettingsKeeper(appName);
            // Nothing has been saved yet, so the result is null.
            Assert.IsNull(cr.GetLanguage(sk));
            cr.SaveLanguage(sk, cr.GetStandardLanguage());
            // A fresh SettingsKeeper is used to show that the choice reached the file.
            Assert.AreEqual("English - United States [en-US]", cr.GetLanguage(new SettingsKeeper(appName)).LanguageName);
            cr.SaveLanguage(sk, "de", null);
            Assert.AreEqual("German [de]", cr.GetLanguage(new SettingsKeeper(appName)).LanguageName);
            cr.SaveLanguage(sk, "de", "at");
            // A saved pair with no loaded language (de-AT) reads back as null rather than falling
            // back to German [de].
            Assert.IsNull(cr.GetLanguage(new SettingsKeeper(appName)));
        }

        [Test]
        public void WriteToFileThenLoadFromFile()
        {
            LanguageInfo li = new LanguageInfo();
            li.LanguageName = "French - Canada [fr-CA]";
            li.Program = "CCFinder";
            li.TranslatedForProgramVersion = "2.1";
            li.Version = 3;
            li.Translators = new string[] { "Ann", "Bob" };
            li.Entries["Hello"] = "Bonjour";
            li.FilePath = dir;
            li.FileName = "fr.lang";
            // Without a path argument, the file is written to FilePath\FileName.
            Assert.IsTrue(CalviRa.CalviRa.WriteToFile(li));

            LanguageInfo back = CalviRa.CalviRa.LoadFromFile(Path.Combine(dir, "fr.lang"));
            // Culture and subculture are not stored separately; they come back parsed from the
            // name's tag.
            Assert.AreEqual("fr", back.LanguageCultureName);
            Assert.AreEqual("CA", back.LanguageSubcultureName);
            Assert.AreEqual("French - Canada [fr-CA]", back.LanguageName);
            Assert.AreEqual("CCFinder", back.Program);
            Assert.AreEqual("2.1", back.TranslatedForProgramVersion);
            Assert.AreEqual(3, back.Version);
            Assert.AreEqual(new string[] { "Ann", "Bob" }, back.Translators);
            Assert.AreEqual("Bonjour", back.GetEntry("Hello"));

            File.WriteAllText(Path.Combine(dir, "bad.lang"), "not a language file");
            string err = "";
            // A file that cannot be read gives null, and the reason goes into err.
            Assert.IsNull(CalviRa.CalviRa.LoadFromFile(Path.Combine(dir, "bad.lang"), ref err));
            Assert.IsNotEmpty(err);
        }

        [Test]
        public void GetEntryWithParameterUsesBackupAndTenParameters()
        {
            Write(Path.Combine(dir, "en.lang"), "English - United States [en-US]", "Saved", "Saved %1 of %2");
            // The German "Saved" entry is empty, so its backup's English text is used. "%10" is
            // replaced as the tenth parameter, not as "%1" followed by "0".
            Write(Path.Combine(dir, "de.lang"), "German [de]", "Saved", "", "Ten", "%10-%1");
            LanguageInfo de = new CalviRa.CalviRa(dir).GetLanguage("de", null, true);
            Assert.AreEqual("Saved 3 of 5", de.GetEntryWithParameter("Saved", new string[] { "3", "5" }));
            Assert.AreEqual("j-a", de.GetEntryWithParameter("Ten", new string[] { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j" }));
            // A missing key with null parameters gives "".
            Assert.AreEqual("", de.GetEntryWithParameter("Missing", null));
        }

        [Test]
        public void FillCultureByNameReadsTheTag()
        {
            LanguageInfo li = new LanguageInfo();
            li.LanguageName = "Azeri (Cyrillic) - Azerbaijan [az-AZ-Cyrl]";
            // "az-AZ-Cyrl" keeps only its first two parts.
            li.FillCultureByName();
            Assert.AreEqual("az", li.LanguageCultureName);
            Assert.AreEqual("AZ", li.LanguageSubcultureName);
            Assert.AreEqual("az-AZ", li.LanguageCultureString);
            li.LanguageName = "Chinese (Simplified) [zh-CHS]";
            li.FillCultureByName();
            Assert.AreEqual("zh", li.LanguageCultureString);
            // A name without a bracketed tag gives culture "" and subculture null.
            li.LanguageName = "de";
            li.FillCultureByName();
            Assert.AreEqual("", li.LanguageCultureName);
            Assert.IsNull(li.LanguageSubcultureName);
        }

        [Test]
        public void LanguageManagerTranslatesWithDefault()
        {
            // The file goes into the lang folder under the assembly's base directory. The folder
            // is removed afterwards only when empty, so files already there are kept.
            string lang = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang");
            Directory.CreateDirectory(lang);
            string file = Path.Combine(lang, "CalviRaTests_en.lang");
            Write(file, "English - United States [en-US]", "Hello", "Hello", "Empty", "");
            try
            {
                SettingsKeeper sk = new SettingsKeeper(appName);
                LanguageManager.InitializeLanguageManager(sk);
                Assert.AreEqual("Hello", LanguageManager.Instance.GetTranslation("Hello", "x"));
                // An empty translation counts as missing, so the default is returned.
                Assert.AreEqual("x", LanguageManager.Instance.GetTranslation("Empty", "x"));
                Assert.AreEqual("x", LanguageManager.Instance.GetTranslation("Missing", "x"));
                // The chosen culture is stored in the settings under "abcore.calvira.culture".
                Assert.AreEqual("en", sk.GetEntry("abcore.calvira.culture").Value);
            }
            finally
            {
                File.Delete(file);
                if (Directory.GetFileSystemEntries(lang).Length == 0)
                    Directory.Delete(lang);
            }
        }

        [Test]
        public void ConvertersOfferStandardValues()
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(LanguageInfo));
            TypeConverter names = props["LanguageName"].Converter;
            TypeConverter programs = props["Program"].Converter;
            // Because the values are exclusive, a property grid allows only these names.
            Assert.IsTrue(names.GetStandardValuesSupported() && names.GetStandardValuesExclusive());
            CollectionAssert.AreEqual(AlbeLix.Language.LanguageSelection.possibleLanguages, names.GetStandardValues());
            Assert.IsTrue(programs.GetStandardValuesSupported() && programs.GetStandardValuesExclusive());
            CollectionAssert.AreEqual(new string[] { "WinOpta" }, programs.GetStandardValues());
        }
    }
}
