using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace PicSearch
{
    /// <summary>
    /// Sets a picture, from the web or from a file, as the Windows desktop wallpaper.
    /// </summary>
    public static class Wallpaper
    {
        private const int SPI_SETDESKWALLPAPER = 20;
        private const int SPIF_UPDATEINIFILE = 0x01;
        private const int SPIF_SENDWININICHANGE = 0x02;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);

        public enum Style
        {
            Stretched
        }

        public static void Set(Uri uri, Style style)
        {
            // Windows takes the wallpaper from a file, so the picture is first saved as a bitmap.
            var tempPath = Path.Combine(Path.GetTempPath(), "wallpaper.bmp");
            using (var s = new WebClient().OpenRead(uri))
            using (var img = Image.FromStream(s))
            {
                img.Save(tempPath, ImageFormat.Bmp);
            }

            using (var key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true))
            {
                if (style == Style.Stretched)
                {
                    key.SetValue("WallpaperStyle", "2");
                    key.SetValue("TileWallpaper", "0");
                }
            }

            SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, tempPath, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
        }
    }
}
