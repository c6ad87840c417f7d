using System.ComponentModel;

namespace CalviRaEditor
{
    /// <summary>
    /// Offers the fixed list of language names for the LanguageName property in the editor. Each
    /// entry is "Display name [tag]", and FillCultureByName reads the culture from the text between
    /// the brackets.
    /// </summary>
    class LanguageSelectionConverter : StringConverter
    {
        // Sets the value of StandardValuesSupported to true to 
        // indicate that there is a list of standard values.
        public override bool GetStandardValuesSupported(
           ITypeDescriptorContext context)
        {
            return true;
        }

        // Uses the GetStandardValues method to supply values 
        // to a drop-down list.
        public override TypeConverter.StandardValuesCollection
           GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(AlbeLix.Language.LanguageSelection.possibleLanguages);
        }

        // Sets the value of GetStandardValuesExclusive to true to
        // to indicate that the list of standard values is exclusive
        // and no other values are valid.
        public override bool GetStandardValuesExclusive(
           ITypeDescriptorContext context)
        {
            // With an exclusive list, the property grid shows a drop-down without free text, so
            // LanguageName can only be set to one of LanguageSelection.possibleLanguages through the editor.
            return true;
        }
    }
}
