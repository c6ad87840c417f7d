using System.ComponentModel;

namespace CalviRaEditor
{
    /// <summary>
    /// Supplies the program names that can be picked for LanguageInfo.Program in the editor.
    /// </summary>
    class ProgramSelectionConverter : StringConverter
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
            // At present this is the only program that can be picked.
            string[] arr = new string[] {
                "WinOpta"
            };
            return new StandardValuesCollection(arr);
        }

        // Sets the value of GetStandardValuesExclusive to true to
        // to indicate that the list of standard values is exclusive
        // and no other values are valid.
        public override bool GetStandardValuesExclusive(
           ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
