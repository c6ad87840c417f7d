using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace AbSettingsKeeper
{
    /// <summary>
    /// The settings of one program, saved to a file in the user's local application data at every
    /// change and read back by the next SettingsKeeper for the same program.
    /// </summary>
    public class SettingsKeeper
    {
        /// <summary>
        /// Ids have the form "group\nkey". Every read and write, including Save, locks this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<string, string> entries = new Dictionary<string, string>();
        private readonly string fileName;

        public SettingsKeeper(string appName)
        {
            AppName = appName;
            // The path is LocalApplicationData\<appName>\settings.xml, so two keepers with the
            // same appName share one file.
            fileName = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName), "settings.xml");
            if (File.Exists(fileName))
            {
                // A file that is not well-formed XML makes the constructor throw.
                foreach (XElement e in XDocument.Load(fileName).Root.Elements("entry"))
                {
                    // A missing group attribute reads as the null group. When ids repeat in the
                    // file, the last one wins.
                    entries[Id((string)e.Attribute("key"), (string)e.Attribute("group"))] = (string)e.Attribute("value");
                }
            }
        }

        public string AppName { get; private set; }

        public SettingEntry GetEntry(string key)
        {
            return GetEntry(key, null);
        }

        public SettingEntry GetEntry(string key, string group)
        {
            lock (entries)
            {
                string value;
                if (!entries.TryGetValue(Id(key, group), out value))
                    return null;
                return new SettingEntry { Value = value };
            }
        }

        public int GetValue(string key, int defaultValue)
        {
            int value;
            SettingEntry entry = GetEntry(key);
            // A missing entry or a value that does not parse gives defaultValue.
            return entry != null && int.TryParse(entry.Value, out value) ? value : defaultValue;
        }

        public bool GetValue(string key, bool defaultValue)
        {
            bool value;
            SettingEntry entry = GetEntry(key);
            // bool.ToString writes "True"/"False", which bool.TryParse reads back without regard
            // to case.
            return entry != null && bool.TryParse(entry.Value, out value) ? value : defaultValue;
        }

        public void SetEntry(string key, string value)
        {
            SetEntry(key, null, value);
        }

        public void SetEntry(string key, int value)
        {
            SetEntry(key, null, value.ToString());
        }

        public void SetEntry(string key, bool value)
        {
            SetEntry(key, null, value.ToString());
        }

        public void SetEntry(string key, string group, string value)
        {
            lock (entries)
            {
                entries[Id(key, group)] = value;
                // The whole file is rewritten on every change, under the lock, so saves from two
                // threads cannot interleave.
                Save();
            }
        }

        /// <summary>
        /// Removes the key from every group.
        /// </summary>
        public void RemoveEntry(string key)
        {
            lock (entries)
            {
                // The ids are copied with ToList because the dictionary cannot change while it is
                // being enumerated. The file is saved even when nothing matched.
                foreach (string id in entries.Keys.Where(id => id.EndsWith("\n" + key)).ToList())
                {
                    entries.Remove(id);
                }
                Save();
            }
        }

        private static string Id(string key, string group)
        {
            // Null and "" give the same group, for example "\nwidth". Group "ui" with key "width"
            // gives "ui\nwidth". A group must not contain '\n', because Save splits at the first
            // one.
            return (group ?? "") + "\n" + key;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            new XDocument(new XElement("settings", entries.Select(kvp => new XElement("entry",
                new XAttribute("group", kvp.Key.Substring(0, kvp.Key.IndexOf('\n'))),
                new XAttribute("key", kvp.Key.Substring(kvp.Key.IndexOf('\n') + 1)),
                new XAttribute("value", kvp.Value ?? ""))))).Save(fileName);
        }
    }
}
