/*
 * Shows a purchase prompt window whose yes and no options take their text from the current
 * language. Clicking yes opens the buy link through a helper and closes the window, and clicking
 * no just closes it. When the static language check reports German, the picture is swapped for a
 * portrait image loaded from the application's resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

namespace CCFinder
{    
    public partial class BuyFormViewer
    {        
        public BuyFormViewer()
        {
            InitializeComponent();
            m_yes.Title = App.CurrentLanguage.Buy_YesTitle;
            m_yes.Info = App.CurrentLanguage.Buy_YesText;
            // Only the no option gets a title; its info text is left as it is.
            m_no.Title = App.CurrentLanguage.Buy_NoTitle;

            // Gives the header control a reference to this window.
            m_header.MainWindow = this;
        
            if (CCFinder.Language.IsGermanStatic())
            {
                System.Windows.Media.Imaging.BitmapImage logo = new System.Windows.Media.Imaging.BitmapImage();
                // In WPF a BitmapImage's UriSource must be set between BeginInit and EndInit, and
                // the image is loaded at EndInit.
                logo.BeginInit();
                logo.UriSource = new Uri("pack://application:,,,/CCFinder;component/Images/portrait_v2.png");
                logo.EndInit();
                imagePicture.Source = logo;
            }        
        }

        private void m_yes_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            GuiUtils.Helper.CreateProcess(C.S.BuyLink_de);
            Close();
        }

        private void m_no_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
