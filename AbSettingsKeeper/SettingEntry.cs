namespace AbSettingsKeeper
{
    /// <summary>
    /// This is a copy of one stored value. Changing Value does not change the store; only SetEntry
    /// does.
    /// </summary>
    public class SettingEntry
    {
        public string Value { get; set; }
    }
}
