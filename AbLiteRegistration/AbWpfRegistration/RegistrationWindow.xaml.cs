using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using AbLiteRegistration;
using CalviRa;

namespace AbWpfRegistration
{
    public partial class RegistrationWindow : Window
    {
        private readonly LiteRegistrationManager manager;
        private readonly LanguageInfo language;

        /// <summary>
        /// All texts come from the language's AbCore.AbLiteRegistrationGUI entries.
        /// </summary>
        public RegistrationWindow(LiteRegistrationManager manager, LanguageInfo language)
        {
            // InitializeComponent must run first, because the named controls are null until it has
            // loaded the markup.
            InitializeComponent();
            this.manager = manager;
            this.language = language;
            Title = GetText("Title");
            m_text.Text = GetText("Text");
            m_emailLabel.Text = GetText("Email");
            m_firstNameLabel.Text = GetText("FirstName");
            m_lastNameLabel.Text = GetText("LastName");
            m_request.Content = GetText("RequestActivationEmail");
            m_keyLabel.Text = GetText("Key");
            m_register.Content = GetText("Register");
            m_manual.Text = GetText("ManualRegistration");
            m_close.Content = GetText("Close");
        }

        private string GetText(string key)
        {
            // Every key gets this prefix. For example, "Close" reads the entry
            // "AbCore.AbLiteRegistrationGUI.Close".
            return language.GetEntry("AbCore.AbLiteRegistrationGUI." + key);
        }

        private void m_email_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This is recomputed on every keystroke, so the hint always matches the text as typed.
            m_emailFeedback.Text = manager.EmailInfoFeedback(m_email.Text);
        }

        private void m_request_Click(object sender, RoutedEventArgs e)
        {
            // The form's fields are taken as typed, and abid is carried over from the stored user
            // info.
            var user = new AbUserInfo { email = m_email.Text, firstName = m_firstName.Text, lastName = m_lastName.Text, abid = manager.UserInfo.abid };
            var answer = manager.RequestRegistrationEmailWithActivationLink(user);
            // The typed details become the manager's user info for every answer except an invalid
            // address, including NoInternetConnection.
            if (answer != RegistrationCodeQualifier.InvalidEmailAdress)
                manager.UserInfo = user;
            // Invalid, AlreadyRegistered and NoInternetConnection have entries of their own name.
            if (answer == RegistrationCodeQualifier.Valid)
                m_requestAnswer.Text = GetText("ActivationEmailSent");
            else if (answer == RegistrationCodeQualifier.InvalidEmailAdress)
                m_requestAnswer.Text = manager.EmailInfoFeedback(m_email.Text);
            else
                m_requestAnswer.Text = GetText(answer.ToString());
        }

        private void m_register_Click(object sender, RoutedEventArgs e)
        {
            if (manager.Register(m_key.Text))
            {
                // This is set only when Register accepts the key, and before the window closes. A
                // refused key keeps the window open with a message.
                AbWpfRegistration.NewlyRegistered = true;
                Close();
            }
            else
                m_registerAnswer.Text = GetText("RegistrationFailed");
        }

        private void m_manual_Click(object sender, RoutedEventArgs e)
        {
            // The URL comes from the manager's ManualURL entry with the app name, culture and
            // affiliate filled in.
            Process.Start(manager.GetRegistrationURL());
        }

        private void m_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
