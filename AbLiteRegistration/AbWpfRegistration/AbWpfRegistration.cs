using System;
using System.Threading;
using System.Windows;
using AbGui.Controls.NotifyIcon;
using AbLiteRegistration;
using AbSettingsKeeper;
using CalviRa;

namespace AbWpfRegistration
{
    /// <summary>
    /// Shows the registration window when the program is not registered.
    /// </summary>
    public static class AbWpfRegistration
    {
        public static event EventHandler RegistrationScreenClosed;

        /// <summary>
        /// True once a key was registered in the registration window.
        /// </summary>
        public static bool NewlyRegistered { get; set; }

        /// <summary>
        /// The registration check runs on the thread pool, since it may ask the server. The window
        /// is then shown modally through the UI dispatcher; closing it unregistered ends the program
        /// when killAppIfNotRegistered is set.
        /// </summary>
        public static void ShowRegistrationDialogIfNecessaryAndKillAppIfNotRegisteredAsynch(LanguageInfo language, SettingsKeeper sk, string affiliate, string appName, bool killAppIfNotRegistered, bool alsoCheckNewsletter, string email, bool alsoCheckActivationClick, Window owner)
        {
            var manager = new LiteRegistrationManager(language, sk, affiliate, appName);
            var dispatcher = Application.Current.Dispatcher;
            ThreadPool.QueueUserWorkItem(state =>
            {
                if (manager.IsRegistered(alsoCheckNewsletter, email, alsoCheckActivationClick))
                {
                    dispatcher.BeginInvoke((Action)InvokeRegistrationScreenClosed);
                    return;
                }
                dispatcher.BeginInvoke((Action)(() =>
                {
                    NotificationScheduler.Instance.PauseNotifications = true;
                    var window = new RegistrationWindow(manager, language);
                    if (owner != null)
                        window.Owner = owner;
                    window.Closed += (sender, e) =>
                    {
                        InvokeRegistrationScreenClosed();
                        if (!NewlyRegistered && killAppIfNotRegistered)
                            Application.Current.Shutdown();
                    };
                    window.ShowDialog();
                }));
            });
        }

        private static void InvokeRegistrationScreenClosed()
        {
            EventHandler handler = RegistrationScreenClosed;
            if (handler != null) handler(null, EventArgs.Empty);
        }
    }
}
