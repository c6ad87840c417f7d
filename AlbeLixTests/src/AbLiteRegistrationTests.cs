using System;
using System.IO;
using NUnit.Framework;
using AbSettingsKeeper;
using CalviRa;
using AbLiteRegistration;

namespace AlbeLix.Tests
{
    /// <summary>
    /// Each test uses a fresh temporary user data path and its own settings folder, and both are
    /// removed afterwards.
    /// </summary>
    [TestFixture]
    class AbLiteRegistrationTests
    {
        const string AppName = "AbLiteRegistrationTests";
        string tempDir;
        string oldDefaultPath;
        LanguageInfo language;

        [SetUp]
        public void SetUp()
        {
            tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            oldDefaultPath = UserInfoHelper.DefaultPath;
            // The data path is redirected so the real user data file is never read or written by
            // these tests.
            UserInfoHelper.DefaultPath = Path.Combine(tempDir, ".data");
            // ManualURL's %1, %2 and %3 are filled with the app name, the culture and the
            // affiliate.
            language = new LanguageInfo
            {
                LanguageCultureName = "en",
                Entries =
                {
                    ["AbCore.AbNewsletterAbo.EmptyEmail"] = "empty",
                    ["AbCore.AbNewsletterAbo.InvalidEmail"] = "invalid",
                    ["AbCore.AbNewsletterAbo.SpamEmail"] = "spam",
                    ["AbCore.AbNewsletterAbo.ShouldntStartWithWww"] = "www",
                    ["AbCore.AbLiteRegistrationGUI.ManualURL"] = "http://localhost/register?a=%1&l=%2&af=%3",
                }
            };
        }

        [TearDown]
        public void TearDown()
        {
            UserInfoHelper.DefaultPath = oldDefaultPath;
            if (Directory.Exists(tempDir))
                Directory.Delete(tempDir, true);
            // SettingsKeeper saves under LocalApplicationData\AppName. Deleting it makes
            // IsRegistered start false in the next test.
            string settingsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName);
            if (Directory.Exists(settingsDir))
                Directory.Delete(settingsDir, true);
        }

        LiteRegistrationManager NewManager()
        {
            // Each call builds a new SettingsKeeper that reads the file back, so a new manager
            // sees what an earlier one saved.
            return new LiteRegistrationManager(language, new SettingsKeeper(AppName), "affiliate");
        }

        [Test]
        public void ConstructorsRefuseMissingArguments()
        {
            SettingsKeeper sk = new SettingsKeeper(AppName);
            Assert.Throws<ApplicationException>(() => new LiteRegistrationManager(null, sk, "affiliate"));
            // An empty LanguageInfo is refused like null, and so are an empty affiliate and an
            // empty fifth argument.
            Assert.Throws<ApplicationException>(() => new LiteRegistrationManager(new LanguageInfo(), sk, "affiliate"));
            Assert.Throws<ApplicationException>(() => new LiteRegistrationManager(language, null, "affiliate"));
            Assert.Throws<ApplicationException>(() => new LiteRegistrationManager(language, sk, ""));
            Assert.Throws<ApplicationException>(() => new LiteRegistrationManager(language, sk, "affiliate", ""));
        }

        [Test]
        public void IsRegisteredIsKeptInTheSettings()
        {
            LiteRegistrationManager manager = NewManager();
            Assert.That(manager.IsRegistered(), Is.False);
            manager.DoRegisterInSettingsKeeper();
            // A fresh manager has to see the flag, which shows it went through the settings file.
            Assert.That(NewManager().IsRegistered(), Is.True);
            manager.DoUnRegisterInSettingsKeeper();
            Assert.That(NewManager().IsRegistered(), Is.False);
        }

        [TestCase("", "empty", "empty")]
        [TestCase("jane.example.org", "invalid", "invalid")]
        [TestCase("jane@mailinator.com", "spam", "spam")]
        [TestCase("www.jane@example.org", "", "www")]
        public void EmailFeedback(string email, string invalidFeedback, string infoFeedback)
        {
            LiteRegistrationManager manager = NewManager();
            Assert.That(manager.EmailInvalidFeedback(email), Is.EqualTo(invalidFeedback));
            Assert.That(manager.EmailInfoFeedback(email), Is.EqualTo(infoFeedback));
        }

        [TestCase("WRONG-KEY")]
        [TestCase("")]
        public void RegisterRefusesKey(string key)
        {
            LiteRegistrationManager manager = NewManager();
            // An empty key is refused the same way as a wrong one, and neither leaves the manager
            // registered.
            Assert.That(manager.Register(key), Is.False);
            Assert.That(manager.IsRegistered(), Is.False);
        }

        [Test]
        public void GetRegistrationURLFillsAppLanguageAndAffiliate()
        {
            // %1 becomes the app name, %2 becomes "en" and %3 becomes "affiliate".
            Assert.That(NewManager().GetRegistrationURL(), Is.EqualTo("http://localhost/register?a=" + AppName + "&l=en&af=affiliate"));
        }

        /// <summary>
        /// An invalid address is answered InvalidEmailAdress even where the service cannot be
        /// reached.
        /// </summary>
        [TestCase("jane.example.org", RegistrationCodeQualifier.InvalidEmailAdress)]
        [TestCase("jane@example.org", RegistrationCodeQualifier.NoInternetConnection)] // the registration service can't be reached here
        public void RequestRegistrationEmailWithActivationLink(string email, RegistrationCodeQualifier expected)
        {
            AbUserInfo ui = new AbUserInfo { email = email, firstName = "Jane", lastName = "Doe", abid = "abid" };
            Assert.That(NewManager().RequestRegistrationEmailWithActivationLink(ui), Is.EqualTo(expected));
        }

        [TestCase("Doe")]
        [TestCase("Doe & <Sons>")]
        public void UserInfoHelperReadsBackWhatItWrote(string lastName)
        {
            UserInfoHelper.WriteToUserDataFile(new AbUserInfo { email = "jane@example.org", firstName = "Jane", lastName = lastName, abid = "abid" });
            AbUserInfo ui = UserInfoHelper.SetAndReturnUserInfoFromObrotiaFolderFile(new AbUserInfo());
            Assert.That(new[] { ui.email, ui.firstName, ui.lastName, ui.abid }, Is.EqualTo(new[] { "jane@example.org", "Jane", lastName, "abid" }));
        }
    }
}
