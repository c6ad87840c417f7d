using System.Windows;
using AbSettingsKeeper;
using CalviRa;

namespace CCFinder
{
    /// <summary>
    /// The program's start: settings, then language, then the main window.
    /// </summary>
    public partial class App : Application
    {
        public static Language CurrentLanguage
        {
            get { return Language.Instance; }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            C.Sk = new SettingsKeeper(C.S.AppName);
            LanguageManager.InitializeLanguageManager(C.Sk);
            new MainWindow().Show();
        }
    }
}
