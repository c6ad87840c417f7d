using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CalviRa;

namespace AbGui.NotifyIcon
{
    /// <summary>
    /// Says that the registration succeeded, in the current language when there is one.
    /// </summary>
    public class RegistrationSuccessfulPopup : UserControl
    {
        public RegistrationSuccessfulPopup()
        {
            // The English text is used when there is no LanguageManager, and it is also the
            // default GetTranslation returns when the entry is missing or empty.
            const string text = "The registration was successful. Thank you!";
            Content = new Border
            {
                Background = Brushes.White,
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(15),
                Child = new TextBlock
                {
                    FontSize = 14,
                    Text = LanguageManager.Instance != null ? LanguageManager.Instance.GetTranslation("AbCore.AbLiteRegistrationGUI.RegistrationSuccessful", text) : text
                }
            };
        }
    }
}
