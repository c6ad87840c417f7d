using System;

using System.Runtime.InteropServices;
using System.Xml;
using System.IO;
using AlbeLix.Sharpzip;

using AlbeLix.Internet;

namespace AbLiteRegistration
{
    public class UserInfoHelper
    {
        /// <summary>
        /// Environment.GetEnvironmentVariable returns null when LocalAppData is unset, which leaves
        /// just "\Obrotia\.data", rooted at the current drive.
        /// </summary>
        public static string DefaultPath = Environment.GetEnvironmentVariable("LocalAppData") + @"\Obrotia\.data";
        
        /// <summary>
        /// Fields already set in ui win, except email, which is replaced from the file when it is
        /// empty, invalid or spam. Exceptions are only written to the console, and ui is always
        /// returned.
        /// </summary>
        public static AbUserInfo SetAndReturnUserInfoFromObrotiaFolderFile(AbUserInfo ui = null)
        {
            if (ui == null)
                ui = new AbUserInfo();

            try
            {

                string userdata = null;
                // On first run the file is created with a fresh abid. userdata stays null, so the
                // merge below is skipped.
                if (!File.Exists(DefaultPath))
                {
                    ui.abid = Guid.NewGuid().ToString();
                    WriteToUserDataFile(ui, DefaultPath);
                }
                else
                {
                    userdata = SharpZipLibHelper.GetZippedTextFileAsString("ui.xml", "userdata_entries", DefaultPath);
                }
                
                if (!String.IsNullOrEmpty(userdata))
                {
                    XmlDocument doclastdate = new XmlDocument();
                    doclastdate.LoadXml(userdata);

                    XmlNodeList list = doclastdate.GetElementsByTagName("em");
                    // Only a tag that occurs exactly once is used. A missing or repeated tag
                    // leaves the field unchanged.
                    if (list.Count == 1)
                    {
                        XmlNode node = list[0];
                        if (node != null)
                        {
                            if (String.IsNullOrEmpty(ui.email) || !InternetTools.IsEmailValidRegex(ui.email) || InternetTools.IsEmailSpam(ui.email))
                                ui.email = node.InnerText;
                        }
                    }

                    list = doclastdate.GetElementsByTagName("fn");
                    if (list.Count == 1)
                    {
                        XmlNode node = list[0];
                        if (node != null)
                        {
                            if (String.IsNullOrEmpty(ui.firstName))
                                ui.firstName = node.InnerText;
                        }
                    }

                    list = doclastdate.GetElementsByTagName("ln");
                    if (list.Count == 1)
                    {
                        XmlNode node = list[0];
                        if (node != null)
                        {
                            if (String.IsNullOrEmpty(ui.lastName))
                                ui.lastName = node.InnerText;
                        }
                    }

                    list = doclastdate.GetElementsByTagName("abid");
                    if (list.Count == 1)
                    {
                        XmlNode node = list[0];
                        if (node != null)
                        {
                            if (String.IsNullOrEmpty(ui.abid))
                                ui.abid = node.InnerText;

                            // Guarantees an abid even when the file holds an empty one.
                            if (String.IsNullOrEmpty(ui.abid))
                                ui.abid = Guid.NewGuid().ToString();
                        }
                    }

                    // The file is rewritten after every successful read, even when nothing
                    // changed.
                    WriteToUserDataFile(ui, DefaultPath);
                }
            }
            catch (Exception ex)
            {
                // we have to catch erverything because you can't run an UnitTestCase on 
                // this cause ICSharpCode.SharpZipLib.dll to be signed is required...
                Console.WriteLine(ex.Message + " : " + ex.StackTrace);
            }

            return ui;
        }
        

        /// <summary>
        /// File.Delete does not throw for a missing file, so this returns true in that case and
        /// false only when deletion fails.
        /// </summary>
        public static bool DeleteUserDataFile(string path = null)
        {
            if (String.IsNullOrEmpty(path))
                path = DefaultPath;

            try{

                File.Delete(path);
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mutates ui: null names and email become empty strings, and a null abid gets a new GUID.
        /// An empty abid is kept.
        /// </summary>
        public static void WriteToUserDataFile(AbUserInfo ui, string path = null)
        {
            if (ui.abid == null)
                ui.abid = Guid.NewGuid().ToString();

            if (ui.email == null)
                ui.email = string.Empty;

            if (ui.firstName == null)
                ui.firstName = string.Empty;

            if (ui.lastName == null)
                ui.lastName = string.Empty;

            // Values are escaped so <, & and quotes keep the XML well-formed. InnerText unescapes
            // them on reading.
            string userdata = String.Format(@"<root><ui><em>{0}</em><fn>{1}</fn><ln>{2}</ln><abid>{3}</abid></ui></root>",
                System.Security.SecurityElement.Escape(ui.email),
                System.Security.SecurityElement.Escape(ui.firstName),
                System.Security.SecurityElement.Escape(ui.lastName),
                System.Security.SecurityElement.Escape(ui.abid));

            if (path == null)
                path = DefaultPath;

            // The entry name and second argument must match those used for reading in
            // SetAndReturnUserInfoFromObrotiaFolderFile, or the data cannot be read back.
            SharpZipLibHelper.WriteTextToZipFile(userdata, "ui.xml", "userdata_entries", path);
        }


    }
}
