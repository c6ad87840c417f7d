using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CCFinder
{
    /// <summary>
    /// The title bar of a ShadowedWindow: its title, minimize, close, and drag to move.
    /// </summary>
    public partial class CustomWindowStyle : UserControl
    {
        private Window m_mainWindow;

        public CustomWindowStyle()
        {
            InitializeComponent();
        }

        public Window MainWindow
        {
            get { return m_mainWindow; }
            set
            {
                m_mainWindow = value;
                m_title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = value });
            }
        }

        private void DockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_mainWindow.DragMove();
        }

        private void m_minimize_Click(object sender, RoutedEventArgs e)
        {
            m_mainWindow.WindowState = WindowState.Minimized;
        }

        private void m_close_Click(object sender, RoutedEventArgs e)
        {
            m_mainWindow.Close();
        }
    }
}
