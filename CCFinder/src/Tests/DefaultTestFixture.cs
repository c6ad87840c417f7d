/*
 * Provides an NUnit fixture on an application-initialization base test. It checks that settings
 * are loaded, that the build directory holds the right files, that language files can be written,
 * and that version data in PAD files and the update XML is consistent. The PAD and update checks
 * do not assert on their own. They add entries to a shared static dictionary, and the fixture
 * teardown reports them once every test has run. Before any test, setup downloads one web page and
 * logs its length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using AlbeLix.Tests;
using AbSettings;
using CalviRa;
using AlbeLix.Internet;
using AlbeLix.Push;
using System.IO;

namespace CCFinder.Tests
{
    [TestFixture]
    public class DefaultTestFixture : AbAppInitializationBaseTest
    {
        [TestFixtureSetUp]
        public void TestFixureSetup()
        {
            // Runs once per fixture before the tests and logs how many characters came back.
            String html = AlbeLix.Internet.InternetTools.DownloadURL("http://www.flickr.com");
            G.log("Initialized, length of http://www.flickr.com = " + html.Length + " characters.");
        }

        [Test]
        public void AppInitializedTest()
        {
            Assert.NotNull(C.Language);
            Assert.True("CCFinder" == C.S.AppName, "Settings don't seem to be initialized!");
        }

        [Test]
        public void SettingsCompleteTest()
        {
            Assert.IsNotEmpty(C.S.AppName, "AppName should not be empty");
            Assert.IsNotEmpty(C.S.AppVersion, "AppVersion should not be empty");
            Assert.True(!String.IsNullOrEmpty(C.Affiliate), "Affiliate should not be empty");
        }

        [Test]
        public void FilesThereTest()
        {
            // Lists only top-level files, and the comparison below uses their bare file names.
            String[] files = System.IO.Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory);
            List<String> fns = files.Select(file => new FileInfo(file)).Select(fi => fi.Name).ToList();

            // Files that must not be shipped next to the executable.
            List<String> nicht_noetig = new List<string>() { "README.txt", "AbFontInstaller.exe", "AbFontInstaller.manifest", "AbUpdateBugReporter.dll" };
            // Files that must all be present in the output directory.
            List<String> noetig = new List<string>() { "CalviRaEditor.exe", "AbBugReporter.dll", "AlbeLix.dll", "CalviRa.dll",
                "AbLiteRegistration.dll", "AbSettingsKeeper.dll", "AbUpdater.dll", "AbWpfRegistration.dll", "GuiUtils.dll", "log4net.dll", "ICSharpCode.SharpZipLib.dll",
                "MouseKeyboardActivityMonitor.dll", "FlickrNet.dll", "itextsharp.dll",
                "CCFinder.exe"};

            foreach (String fn in noetig)
            {
                // The first missing name throws, which fails the test, so later names are not
                // checked in that run.
                if (!fns.Contains(fn))
                {
                    G.log("File {0} missing in Application Directory!!!", fn);
                    throw new Exception("File " + fn + " is missing in the applications directory!");
                }
            }
            foreach (String fn in nicht_noetig)
            {
                // Likewise, the first forbidden file found ends the test.
                if (fns.Contains(fn))
                {
                    G.log("File {0} should not be in Application Directory!!!", fn);
                    throw new Exception("File " + fn + " should not be in the applications directory!");
                }
            }               
        }

        [Test]
        public void GenerateLanguageFiles()
        {
            bool problem = true;

            try
            {
                Language l = new Language();
                l.WriteLanguageFiles();
                problem = false;
            }
            catch(Exception)
            {
                throw;
            }
            Assert.False(problem);
        }

        /// <summary>
        /// These initializers run when NUnit constructs the fixture, which is before
        /// TestFixtureSetUp, so they capture values as they stand at that moment.
        /// </summary>
        private String appName = C.S.AppName;
        private String version = C.S.AppVersion;
        private String year = C.S.Year;
        private CalviRa.CalviRa calvira = C.AbFlextTrans;
        private float versionFloat = C.VersionFloat;

        /// <summary>
        /// This dictionary is static and never cleared here, so entries from both version tests
        /// build up until teardown reports them.
        /// </summary>
        public static Dictionary<string, String> Problems = new Dictionary<string, string>();

        [Test]
        public void PadFileVersionTest()
        {
            // Passed by ref so the helper can add its findings to the shared dictionary.
            UnitTestHelper.CheckValidityOfPadFiles(ref Problems, version, year, appName, calvira);
            // assertion is done in tear down
        }

        [Test]
        public void UpdateXmlVersionTest()
        {            
            // The update info address is built from the app name, and any problems go into the
            // same dictionary.
            UnitTestHelperBase.ReportUpdateXmlProblems(ref Problems, versionFloat, "http://updates.example/updatedata/v2/" + appName + "/UpdateInfo.xml");
        }

        [TestFixtureTearDown]
        public void TearDown()
        {
            // Runs once after all tests in the fixture and reports everything collected in
            // Problems, along with the version and year.
            UnitTestHelperBase.ReportPadProblems(version, year, Problems);
        }


        
    }
}
