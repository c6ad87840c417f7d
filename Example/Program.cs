using System;
using AbSettingsKeeper;
using AbLiteRegistration;

namespace Example
{
    /// <summary>
    /// Example email firstName lastName key: the lite registration of the app "Example", with the
    /// language CalviRa loads from the .lang files in the program's lang folder.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("Usage: Example email firstName lastName key");
                return;
            }

            SettingsKeeper sk = new SettingsKeeper("Example");
            LiteRegistrationManager manager = new LiteRegistrationManager(new CalviRa.CalviRa().CurrentLanguageInfo, sk, "Example");
            AbUserInfo ui = new AbUserInfo { email = args[0], firstName = args[1], lastName = args[2] };

            Console.WriteLine("EmailInfoFeedback: " + manager.EmailInfoFeedback(ui.email));
            Console.WriteLine("IsRegistered: " + manager.IsRegistered());
            Console.WriteLine("Register: " + manager.Register(args[3]));
            Console.WriteLine("GetRegistrationURL: " + manager.GetRegistrationURL());
            UserInfoHelper.WriteToUserDataFile(ui);
            Console.WriteLine("RequestRegistrationEmailWithActivationLink: " + manager.RequestRegistrationEmailWithActivationLink(ui));
            AbUserInfo saved = UserInfoHelper.SetAndReturnUserInfoFromObrotiaFolderFile();
            Console.WriteLine("User record in " + UserInfoHelper.DefaultPath + ": " + saved.email + ", " + saved.firstName + " " + saved.lastName + ", " + saved.abid);
        }
    }
}
