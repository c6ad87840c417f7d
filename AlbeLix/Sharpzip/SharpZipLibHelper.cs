using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace AlbeLix.Sharpzip
{
    public static class SharpZipLibHelper
    {
        public static void WriteTextToZipFile(string text, string entryName, string password, string zipPath)
        {
            // GetDirectoryName is empty for a bare file name, and CreateDirectory throws on an
            // empty path, so that case is skipped.
            string dir = Path.GetDirectoryName(zipPath);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            // File.Create overwrites any existing archive, so the zip always holds only this one
            // entry.
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(zipPath)))
            {
                // The password has to be set before PutNextEntry, which reads it when creating the
                // entry.
                zip.Password = password;
                byte[] data = Encoding.UTF8.GetBytes(text);
                // Size is the UTF-8 byte count, not text.Length: "é" is one char but two bytes.
                zip.PutNextEntry(new ZipEntry(entryName) { Size = data.Length });
                zip.Write(data, 0, data.Length);
                zip.CloseEntry();
            }
        }

        /// <summary>
        /// Null where the file or the entry is not there.
        /// </summary>
        public static string GetZippedTextFileAsString(string entryName, string password, string zipPath)
        {
            if (!File.Exists(zipPath))
                return null;
            using (ZipFile zip = new ZipFile(zipPath))
            {
                // A wrong password fails when the entry is read; it does not give null.
                zip.Password = password;
                ZipEntry entry = zip.GetEntry(entryName);
                if (entry == null)
                    return null;
                using (StreamReader reader = new StreamReader(zip.GetInputStream(entry), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
