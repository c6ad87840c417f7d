using System.Windows;
using System.Windows.Shell;

namespace CCFinder
{
    /// <summary>
    /// A window without the system frame, keeping the system's shadow and resize border. Its
    /// CustomWindowStyle is the title bar.
    /// </summary>
    public class ShadowedWindow : Window
    {
        public ShadowedWindow()
        {
            WindowStyle = WindowStyle.None;
            WindowChrome.SetWindowChrome(this, new WindowChrome
            {
                CaptionHeight = 0,
                GlassFrameThickness = new Thickness(1),
                ResizeBorderThickness = new Thickness(4)
            });
        }
    }
}
