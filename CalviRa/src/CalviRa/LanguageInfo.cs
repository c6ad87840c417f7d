/*
 * Holds one translation: metadata about the language and target program plus a key-to-text
 * dictionary, with an optional backup LanguageInfo consulted when a key is missing or empty.
 * Lookups funnel through GetEntryWithParameter, which walks the backup chain and then fills %n
 * placeholders; the GetEntry and list overloads only reshape their arguments. The IXmlSerializable
 * methods persist only the entry dictionary, not the metadata, as a data element holding a count
 * followed by that many key/value elements. FillCultureByName derives the culture parts from a
 * bracketed language name, and LanguageCultureString joins them back for CultureInfo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;
using AbSettingsKeeper;

namespace CalviRa
{
    public class LanguageInfo : IXmlSerializable
    {
        // Every language pack will generate an info class
        private string languageName;

        /// <summary>
        /// FillCultureByName parses the culture code out of this name, so it is expected to contain
        /// a bracketed part such as "[en-US]".
        /// </summary>
        [TypeConverter(typeof(CalviRaEditor.LanguageSelectionConverter))]
        public string LanguageName
        {
            get { return languageName; }
            set { languageName = value; }
        }

        private string languageCultureName;

        [Browsable(false)]
        public string LanguageCultureName
        {
            get { return languageCultureName; }
            set { languageCultureName = value; }
        }

        private string languageSubcultureName;

        [Browsable(false)]
        public string LanguageSubcultureName
        {
            get { return languageSubcultureName; }
            set { languageSubcultureName = value; }
        }

        /// <summary>
        /// Rebuilt on each read: culture "en" with subculture "US" gives "en-US", while a null or
        /// non-two-letter subculture such as "Latn" is dropped and just "en" is returned.
        /// </summary>
        [Browsable(false)]
        public string LanguageCultureString
        {
            get {
                StringBuilder sb = new StringBuilder(LanguageCultureName);
                if (LanguageSubcultureName != null && LanguageSubcultureName.Length == 2) {
                    sb.Append("-");
                    sb.Append(LanguageSubcultureName);
                }
                return sb.ToString();
            }
        }

        // Array of translator names
        private string[] translators = new string[0];

        public string[] Translators
        {
            get { return translators; }
            set { translators = value; }
        }

        // Version number
        private int version = 1;

        public int Version
        {
            get { return version; }
            set { version = value; }
        }

        // Date of translation
        private DateTime dateOfTranslation;

        public DateTime DateOfTranslation
        {
            get { return dateOfTranslation; }
            set { dateOfTranslation = value; }
        }

        // Name of the correctponding program
        private string program;

        [TypeConverter(typeof(CalviRaEditor.ProgramSelectionConverter))]
        public string Program
        {
            get { return program; }
            set { program = value; }
        }

        // Highest program version of the program it supports
        private string translatedForProgramVersion;

        public string TranslatedForProgramVersion
        {
            get { return translatedForProgramVersion; }
            set { translatedForProgramVersion = value; }
        }

        // Translation Entries
        private Dictionary<string, string> entries = new Dictionary<string, string>();

        /// <summary>
        /// The setter replaces the dictionary outright; GetAllEntries returns this same instance,
        /// so callers work on the live entries.
        /// </summary>
        [Browsable(false)]
        public Dictionary<string,string> Entries
        {
            get { return entries; }
            set { entries = value; }
        }

        // Backup if entry not found
        private LanguageInfo backupLanguage = null;

        /// <summary>
        /// Lookups fall through to this instance when a key is absent or maps to an empty string;
        /// it can have its own backup, forming a chain.
        /// </summary>
        [Browsable(false)]
        public LanguageInfo BackupLanguage
        {
            get { return backupLanguage; }
            set { backupLanguage = value; }
        }

        private string fileName;

        [Browsable(false)]
        public string FileName {
            get { return fileName; }
            set { fileName = value; }   
        }

        private string filePath;

        [Browsable(false)]
        public string FilePath {
            get { return filePath; }
            set { filePath = value; }
        }

        // Constructor
        public LanguageInfo(LanguageInfo backupLang)
        {
            backupLanguage = backupLang;

            // Set initial date of translation
            dateOfTranslation = DateTime.Now;
        }

        public LanguageInfo()
        {
            backupLanguage = null;

            // Set initial date of translation
            dateOfTranslation = DateTime.Now;
        }

        /// <summary>
        /// Splits the name on '[' and then the part after it on '-' and ']': "English [en-US]"
        /// yields culture "en" and subculture "US", while "German [de]" yields "de" with an empty
        /// subculture, because the trailing ']' leaves an empty second piece.
        /// </summary>
        public void FillCultureByName()
        {
            // Reset first, so a null name or one shorter than four characters leaves culture ""
            // and subculture null.
            languageCultureName = "";
            languageSubcultureName = null;
            if (languageName != null && languageName.Length >= 4) {
                string[] fq = languageName.Split(new char[] { '[' });
                fq = fq[1].Split(new char[] { '-', ']' });
                if (fq.Length > 0) languageCultureName = fq[0];
                if (fq.Length > 1) languageSubcultureName = fq[1];
            }
        }

        /// <summary>
        /// Starts a new translation carrying over the program, the supported program version and a
        /// fresh copy of every entry; name, translators, version number and backup stay at their
        /// defaults.
        /// </summary>
        public LanguageInfo CopyEntriesToNewInstance()
        {
            LanguageInfo li = new LanguageInfo();
            li.dateOfTranslation = System.DateTime.Now;
            li.program = program;
            li.translatedForProgramVersion = TranslatedForProgramVersion;
            li.entries = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kvp in entries)
            {
                li.entries.Add(kvp.Key, kvp.Value);
            }
            return li;
        }

        /// <summary>
        /// Same as CopyEntriesToNewInstance but every value is blank, giving a template with all
        /// keys and no texts.
        /// </summary>
        public LanguageInfo CopyKeysToNewInstance()
        {
            LanguageInfo li = new LanguageInfo();
            li.dateOfTranslation = System.DateTime.Now;
            li.program = program;
            li.translatedForProgramVersion = TranslatedForProgramVersion;
            li.entries = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kvp in entries)
            {
                li.entries.Add(kvp.Key, "");
            }
            return li;
        }

        // Get Entries
        public string GetEntryWithParameter(string id, string[] parameters)
        {
            string result = null;

            if(entries.ContainsKey(id))
                result = entries[id];

            // An absent key and one mapped to "" are treated alike and fall back to the backup
            // chain; with no backup the method ends with "" either way.
            if (result == null || result.Length == 0)
            {
                if (backupLanguage != null)
                    result = backupLanguage.GetEntryWithParameter(id, parameters);

                if (result == null)
                {
                    return "";
                }
            }

            // Placeholders are 1-based, so "Saved %1 of %2" with {"3","5"} gives "Saved 3 of 5".
            // The highest number goes first, so "%10" is replaced before "%1".
            if (parameters != null)
            {
                for (int i = parameters.Length - 1; i >= 0; i--)
                {
                    result = result.Replace("%" + (i + 1), parameters[i]);
                }
            }

            return result;
        }

        public string GetEntryWithListParameter(string id, List<string> parameters)
        {
            // A null list goes to GetEntry(id), which comes back here with an empty list, so the
            // calls do not loop.
            if (parameters != null) return GetEntryWithParameter(id, parameters.ToArray());
            return GetEntry(id);
        }

        public string GetEntry(string id, string parameter)
        {
            List<string> list = new List<string>();
            // A null parameter yields an empty list, so placeholders such as %1 stay in the text
            // unchanged.
            if (parameter != null) list.Add(parameter);
            return GetEntryWithListParameter(id, list);
        }

        public string GetEntry(string id)
        {
            return GetEntry(id, null);
        }

        /// <summary>
        /// Returns the live dictionary, not a copy; changes made by the caller affect later
        /// lookups.
        /// </summary>
        public Dictionary<string, string> GetAllEntries()
        {
            return entries;
        }

        /// <summary>
        /// Writes only the entries as &lt;data&gt;&lt;count&gt;n&lt;/count&gt; followed by n
        /// &lt;element key=... value=.../&gt; items; name, program and other metadata are not
        /// written here.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // Start <data>
            writer.WriteStartElement("data");

            // <count>
            writer.WriteStartElement("count");
            writer.WriteString(entries.Count.ToString());
            writer.WriteEndElement();

            // <element>
            foreach (string key in entries.Keys)
            {
                writer.WriteStartElement("element");
                writer.WriteAttributeString("key", key);
                writer.WriteAttributeString("value", entries[key]);
                writer.WriteEndElement();
            }

            // End </data>
            writer.WriteEndElement();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Expects the layout written by WriteXml inside one outer wrapper element, which is
        /// consumed before &lt;data&gt; and closed after it.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // read forst element (empty)
            reader.ReadStartElement();

            // read <data>
            reader.ReadStartElement("data");
            
            // read <count>
            reader.ReadStartElement("count");
            // The count drives the loop, so it must equal the number of <element> items that
            // follow; int.Parse throws on a non-numeric count.
            int count = int.Parse(reader.ReadString());
            reader.ReadEndElement();

            // read <element> in parts
            try
            {
                // Entries are added to the existing dictionary without clearing it, so a key that
                // repeats, in the file or already present, makes Add throw ArgumentException,
                // which is not caught here.
                for (int i = 0; i < count; i++)
                {
                    // Move reader
                    reader.MoveToContent();

                    // Read element
                    entries.Add(reader.GetAttribute("key"), reader.GetAttribute("value"));
                    // The attributes are read first, then ReadStartElement moves past the empty
                    // element to the next one.
                    reader.ReadStartElement("element");
                }
            }catch(ArgumentNullException)
            {
                // A missing key attribute makes GetAttribute return null and Add throw
                // ArgumentNullException, which ends the loop early and is only logged in debug
                // builds.
                Debug.WriteLine("Excepton:");
            }

            // read </data>
            reader.ReadEndElement();

            // read last empty element
            reader.ReadEndElement();
        }
        
        public override string ToString()
        {
            return LanguageName;
        }
    }
}
