using System.IO;
using System.Windows;

namespace CCFinder
{
    /// <summary>
    /// The download folder and the automatic updates.
    /// </summary>
    public partial class SettingsView : Window
    {
        public SettingsView()
        {
            InitializeComponent();
            m_downloadPath.Text = C.DownloadPathStatic;
            m_automaticUpdates.IsChecked = C.AutomaticUpdatesEnabledStatic;
        }

        private void m_change_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog
                             {
                                 ShowNewFolderButton = true,
                                 SelectedPath = C.DownloadPathStatic
                             };
            // Like MsgBox: only an existing folder that was not cancelled is stored.
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.Cancel
                && Directory.Exists(dialog.SelectedPath))
            {
                C.DownloadPathStatic = dialog.SelectedPath;
                m_downloadPath.Text = dialog.SelectedPath;
            }
        }

        private void m_automaticUpdates_Click(object sender, RoutedEventArgs e)
        {
            C.AutomaticUpdatesEnabledStatic = m_automaticUpdates.IsChecked == true;
        }
    }
}
