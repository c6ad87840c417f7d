/*
 * Gathers the key strings for language information entries as constants, all sharing the
 * CalviRa.SpecialInfo prefix, so each entry is named by a constant instead of literal text.
 */
using System;
using AbSettingsKeeper;

namespace CalviRa
{
    class LanguageInfoKeyConstants
    {
        /// <summary>
        /// Translator keys differ only in their final digit, giving five fixed slots numbered 1 to
        /// 5.
        /// </summary>
        public const string KEY_TRANSLATOR1 = "CalviRa.SpecialInfo.Translator1";
        public const string KEY_TRANSLATOR2 = "CalviRa.SpecialInfo.Translator2";
        public const string KEY_TRANSLATOR3 = "CalviRa.SpecialInfo.Translator3";
        public const string KEY_TRANSLATOR4 = "CalviRa.SpecialInfo.Translator4";
        public const string KEY_TRANSLATOR5 = "CalviRa.SpecialInfo.Translator5";
        /// <summary>
        /// Language keys nest one level deeper under Language, and KEY_LANGUAGE_PROGRAM is a text
        /// prefix of KEY_LANGUAGE_PROGRAM_VERSION.
        /// </summary>
        public const string KEY_LANGUAGE_ID = "CalviRa.SpecialInfo.Language.ID";
        public const string KEY_LANGUAGE_NAME = "CalviRa.SpecialInfo.Language.Name";
        public const string KEY_LANGUAGE_CULTURE_NAME = "CalviRa.SpecialInfo.Language.Culture.Name";
        public const string KEY_LANGUAGE_SUBCULTURE_NAME = "CalviRa.SpecialInfo.Language.Subculture.Name";
        public const string KEY_LANGUAGE_VERSION = "CalviRa.SpecialInfo.Language.Version";
        public const string KEY_LANGUAGE_DATE = "CalviRa.SpecialInfo.Language.Date";
        public const string KEY_LANGUAGE_PROGRAM = "CalviRa.SpecialInfo.Language.Program";
        public const string KEY_LANGUAGE_PROGRAM_VERSION = "CalviRa.SpecialInfo.Language.Program.Version";
    }
}
