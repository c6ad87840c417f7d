using System;
using System.IO;
using NUnit.Framework;
using AbSettingsKeeper;

namespace AlbeLix.Tests
{
    [TestFixture]
    class SettingsKeeperTests
    {
        private string appName;

        [SetUp]
        public void SetUp()
        {
            appName = "SettingsKeeperTest" + Guid.NewGuid().ToString("N");
        }

        [TearDown]
        public void TearDown()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        [Test]
        public void EntriesAreReadByANewKeeperForTheSameProgram()
        {
            SettingsKeeper sk = new SettingsKeeper(appName);
            sk.SetEntry("abcore.calvira.culture", "de");
            sk.SetEntry("abcore.literegistration.performed", "abcore", "performed");
            sk.SetEntry("MainWindowWidth", 1000);
            sk.SetEntry("FirstTimeDownload", false);

            SettingsKeeper again = new SettingsKeeper(appName);
            Assert.AreEqual(appName, again.AppName);
            Assert.AreEqual("de", again.GetEntry("abcore.calvira.culture").Value);
            Assert.AreEqual("performed", again.GetEntry("abcore.literegistration.performed", "abcore").Value);
            Assert.IsNull(again.GetEntry("abcore.literegistration.performed"));
            Assert.AreEqual(1000, again.GetValue("MainWindowWidth", -1));
            Assert.IsFalse(again.GetValue("FirstTimeDownload", true));
        }

        [Test]
        public void RemovedAndMissingEntries()
        {
            SettingsKeeper sk = new SettingsKeeper(appName);
            sk.SetEntry("abcore.literegistration.performed", "abcore", "performed");
            sk.SetEntry("Mode", "not a number");
            sk.RemoveEntry("abcore.literegistration.performed");

            SettingsKeeper again = new SettingsKeeper(appName);
            Assert.IsNull(again.GetEntry("abcore.literegistration.performed", "abcore"));
            Assert.IsNull(again.GetEntry("never.set"));
            Assert.AreEqual(1, again.GetValue("Mode", 1));
            Assert.AreEqual(-1, again.GetValue("MainWindowWidth", -1));
            Assert.IsTrue(again.GetValue("NonCommercial", true));
        }
    }
}
