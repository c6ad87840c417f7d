using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using NUnit.Framework;
using AlbeLix.Internet;
using AlbeLix.Sharpzip;

namespace AlbeLix.Tests
{
    [TestFixture]
    class InternetToolsTests
    {
        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Test]
        public void DownloadURLReadsThePageOrGivesNull()
        {
            int port = FreePort();
            string url = "http://127.0.0.1:" + port + "/";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                Task serve = Task.Run(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("isvalid äöü");
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                });
                Assert.AreEqual("isvalid äöü", InternetTools.DownloadURL(url + "checkreg.php?cm=a@b.de"));
                serve.Wait(5000);
            }
            Assert.IsNull(InternetTools.DownloadURL(url));
        }

        [TestCase("jane.doe@example.org", true, true, false)]
        [TestCase("jane.doe@example", false, false, false)]
        [TestCase("jane doe@example.org", false, false, false)]
        [TestCase("someone@mailinator.com", true, false, true)]
        [TestCase(null, false, false, false)]
        public void EmailChecks(string email, bool validForm, bool valid, bool spam)
        {
            Assert.AreEqual(validForm, email.IsEmailValidRegex());
            Assert.AreEqual(valid, InternetTools.IsEmailValid(email));
            Assert.AreEqual(spam, email.IsEmailSpam());
        }

        [Test]
        public void ZippedTextIsReadBackWithItsPassword()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string zip = Path.Combine(dir, "sub", ".data");
            try
            {
                SharpZipLibHelper.WriteTextToZipFile("<root>ü</root>", "ui.xml", "userdata_entries", zip);
                Assert.AreEqual("<root>ü</root>", SharpZipLibHelper.GetZippedTextFileAsString("ui.xml", "userdata_entries", zip));
                Assert.IsNull(SharpZipLibHelper.GetZippedTextFileAsString("other.xml", "userdata_entries", zip));
                Assert.IsNull(SharpZipLibHelper.GetZippedTextFileAsString("ui.xml", "userdata_entries", Path.Combine(dir, "missing")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
