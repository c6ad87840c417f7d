using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace CCFinder
{
    /// <summary>
    /// A screen, in device pixels.
    /// </summary>
    public class ScreenHelper
    {
        private readonly Screen screen;

        private ScreenHelper(Screen screen)
        {
            this.screen = screen;
        }

        public static ScreenHelper Primary
        {
            get { return new ScreenHelper(Screen.PrimaryScreen); }
        }

        /// <summary>
        /// The screen that holds the largest part of the window.
        /// </summary>
        public static ScreenHelper GetScreenFrom(Window window)
        {
            return new ScreenHelper(Screen.FromHandle(new WindowInteropHelper(window).Handle));
        }

        public Rectangle DeviceBounds
        {
            get { return screen.Bounds; }
        }

        public Rectangle WorkingArea
        {
            get { return screen.WorkingArea; }
        }

        public bool IsPrimary
        {
            get { return screen.Primary; }
        }
    }
}
