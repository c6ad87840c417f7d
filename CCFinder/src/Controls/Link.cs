using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CCFinder.Controls
{
    /// <summary>
    /// A text link.
    /// </summary>
    public class Link : TextBlock
    {
        public event EventHandler Click;

        public Link()
        {
            Foreground = Brushes.Blue;
            TextDecorations = System.Windows.TextDecorations.Underline;
            Cursor = Cursors.Hand;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            EventHandler handler = Click;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
