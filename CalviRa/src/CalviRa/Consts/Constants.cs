/*
 * Holds the two settings key strings under which the chosen culture and subculture are stored.
 */
namespace CalviRa.Consts
{
    class Constants
    {
        public const string SETTINGS_CALVIRA_CULTUREKEY = "tortetro.calvira.culture";
        public const string SETTINGS_CALVIRA_SUBCULTUREKEY = "tortetro.calvira.subculture";
    }
}
