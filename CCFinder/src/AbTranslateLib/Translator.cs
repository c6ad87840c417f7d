using System;
using System.Collections.Generic;
using System.IO;

namespace AbTranslateLib
{
    /// <summary>
    /// Translates German words into English with the word list de-en.txt beside the program,
    /// one German word per line: "beispiel=example,sample".
    /// </summary>
    public class Translator
    {
        private readonly Dictionary<string, List<string>> _deEn =
            new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public Translator()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "de-en.txt");
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split('=');
                if (parts.Length == 2)
                {
                    _deEn[parts[0].Trim()] = new List<string>(Array.ConvertAll(parts[1].Split(','), s => s.Trim()));
                }
            }
        }

        /// <summary>
        /// The English words for a German word; empty when the word is not in the list.
        /// </summary>
        public List<string> TranslateDe2En(string word)
        {
            List<string> words;
            return _deEn.TryGetValue(word.Trim(), out words) ? new List<string>(words) : new List<string>();
        }
    }
}
