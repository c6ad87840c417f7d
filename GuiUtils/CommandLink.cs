using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GuiUtils
{
    /// <summary>
    /// A clickable link: a bold title over a smaller info text.
    /// </summary>
    public class CommandLink : UserControl
    {
        private readonly TextBlock m_title = new TextBlock { FontWeight = FontWeights.Bold, FontSize = 14 };
        private readonly TextBlock m_info = new TextBlock { FontSize = 11, TextWrapping = TextWrapping.Wrap };

        public CommandLink()
        {
            Cursor = Cursors.Hand;
            // A transparent background makes the whole area receive the mouse, not only the text.
            Background = Brushes.Transparent;
            var panel = new StackPanel { Margin = new Thickness(5) };
            panel.Children.Add(m_title);
            panel.Children.Add(m_info);
            Content = panel;
        }

        public string Title
        {
            get { return m_title.Text; }
            set { m_title.Text = value; }
        }

        public string Info
        {
            get { return m_info.Text; }
            set { m_info.Text = value; }
        }
    }
}
