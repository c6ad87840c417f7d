namespace AbLiteRegistration
{
    /// <summary>
    /// Plain field holder. WriteToUserDataFile replaces null fields before saving and gives a null
    /// abid a new GUID.
    /// </summary>
    public class AbUserInfo
    {
        public string email;
        public string firstName;
        public string lastName;
        public string abid;
    }
}
