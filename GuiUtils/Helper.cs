using System.Diagnostics;

namespace GuiUtils
{
    public static class Helper
    {
        /// <summary>
        /// Opens the address (a web page or a file) with the program the system assigns to it.
        /// </summary>
        public static void CreateProcess(string address)
        {
            Process.Start(address);
        }
    }
}
