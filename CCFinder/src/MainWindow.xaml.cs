/*
 * Hosts the application's main shell. The constructor publishes the instance through the static
 * Handle and restores a saved width. The Loaded handler starts the registration check, shows the
 * Overview form in m_formSwitcher and installs a global mouse hook. That hook drives MainPopup, so
 * content placed in its Child follows the cursor and is dropped on mouse release. AnimateNewSearch
 * and AnimateBig shrink and grow the window height with storyboards cached in Resources, both
 * queued on the UI dispatcher, and CalculateHeight supplies the grow target. Closing writes the
 * width back into C.Sk for the next start.
 */
using System;
using CCFinder.Forms;
using CCFinder.Controls;
using CCFinder.Utils;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using AbGui.Controls.NotifyIcon;
using AbSettingsKeeper;
using AbWpfRegistration;
using CCFinder.Properties;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using MouseKeyboardActivityMonitor;
using MouseKeyboardActivityMonitor.WinApi;

namespace CCFinder
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml - The Main Window of the application
    /// </summary>
    public partial class MainWindow : ShadowedWindow
    {
        /// <summary>
        /// Pixel gap used for the window's initial Left and Top and subtracted from the available
        /// height in CalculateHeight.
        /// </summary>
        const int distanceBottom = 10;
        /// <summary>
        /// Smallest height: AnimateNewSearch animates to it and sets it as MinHeight, and
        /// AnimateBig never targets less than it.
        /// </summary>
        private int winSize = 300;
        public MouseHookListener m_mouseListener;
        public MouseHookListener m_mouseLeftButtonUpListener;
        private bool closedBecauseDoesntWantToRegister;
        /// <summary>
        /// A new one-shot timer is created by each AnimateNewSearch call; holding it in a field
        /// keeps it reachable until its single callback fires.
        /// </summary>
        private Timer _resizeTimer;

        /// <summary>
        /// Assigned in the constructor before InitializeComponent, so the animation methods and
        /// other code can reach the live window statically.
        /// </summary>
        public static MainWindow Handle { get; set; }
        private Point _startPoint = new Point();


        public FormSwitcher FormStwitcher
        {
            get
            {
                return this.m_formSwitcher;
            }
        }

        /// <summary>
        /// Standard constructor, called when the Main Window is loaded
        /// </summary>
        public MainWindow()
        {
            Handle = this;
            InitializeComponent();
            Left = distanceBottom;
            Top = distanceBottom;

            // -1 means no width was stored. A stored width of 870 or less becomes 870, so 600
            // turns into 870 while 1000 is kept as is.
            int width = C.Sk.GetValue("MainWindowWidth", -1);
            if (width != -1)
            {
                if (width <= 870)
                {
                    width = 870;
                }
                Width = width;
            }
            customWindowStyle1.MainWindow = this;
        }

        private void m_window_Loaded(object sender, RoutedEventArgs e)
        {
            AppReady();
            // The icon is loaded from the pack resource on every Windows version except XP, where
            // this step is skipped.
            if (Utils.WindowsVersionInfo.Version != Utils.WindowsVersion.WinXP)
            {
                //set icon
                Uri iconUri = new Uri("pack://application:,,,/creative_commons.ico", UriKind.RelativeOrAbsolute);
                IconBitmapDecoder ibd = new IconBitmapDecoder(iconUri, BitmapCreateOptions.None, BitmapCacheOption.Default);
                Icon = ibd.Frames[0];
            }
        }

        private void AppReady()
        {
            // The handler is attached before the asynchronous registration check starts. It shows
            // a success balloon only after a fresh registration and unpauses notifications in
            // every case.
            AbWpfRegistration.AbWpfRegistration.RegistrationScreenClosed += (sender, e) =>
                                                                            {
                                                                                if (AbWpfRegistration.AbWpfRegistration.NewlyRegistered)
                                                                                {
                                                                                    var popup = new AbGui.NotifyIcon.RegistrationSuccessfulPopup();
                                                                                    NotificationScheduler.Instance.Balloon(popup, 60000, PopupAnimation.Slide, true);
                                                                                }
                                                                                NotificationScheduler.Instance.PauseNotifications = false;
                                                                            };
            AbWpfRegistration.AbWpfRegistration.ShowRegistrationDialogIfNecessaryAndKillAppIfNotRegisteredAsynch(C.Language, C.Sk, C.Affiliate, C.S.AppName, true, true, null, true, null);

            // The Overview form is shown first, then the global mouse hook is installed.
            m_formSwitcher.ShowForm(new CCFinder.Forms.Overview(m_formSwitcher));

            initializeDragDropPopup();
        }

        private void initializeDragDropPopup()
        {
            // The null check means repeated calls install only one global hook and one set of
            // handlers.
            if (m_mouseListener == null)
            {
                m_mouseListener = new MouseHookListener(new GlobalHooker());

                m_mouseListener.MouseMove += m_mouseListener_MouseMove;
                m_mouseListener.MouseUp += m_mouseListener_MouseUp;
                m_mouseListener.Enabled = true;
            }
        }

        void m_mouseListener_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Releasing any mouse button clears the popup content and closes it.
            MainPopup.Child = null;
            MainPopup.IsOpen = false;
        }

        void m_mouseListener_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // While content is set, each mouse move keeps the popup open and places a 1x1
            // rectangle at the hook's X and Y, so the popup tracks the pointer.
            if (MainPopup.Child != null)
            {
                MainPopup.IsOpen = true;
                MainPopup.PlacementRectangle = new Rect(e.X, e.Y, 1, 1);
                MainPopup.Placement = PlacementMode.AbsolutePoint;
            }
            else
                MainPopup.IsOpen = false;

        }
        private void m_settingsLink_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var settingsView = new SettingsView();
            settingsView.Show();
        }
        //Starts the User Manual
        private void m_manual_Click(object sender, EventArgs e)
        {
            G.log("Manual not implemented!!!!");
        }

        private void m_newSearchButton_Click(object sender, EventArgs e)
        {
            // A saved overview is restored with the Back transition and then cleared so it is not
            // restored twice. The model is reset whether or not one was saved.
            if (C.SavedOverviewControl != null)
            {
                MainWindow.Handle.m_formSwitcher.ShowForm(C.SavedOverviewControl, FormSwitcher.MoveingTypes.Back);
                C.SavedOverviewControl = null;
            }
            var model = OverviewModel.Instance;
            model.SearchReset();
        }

        public void AnimateNewSearch()
        {
            // The work is queued on the UI dispatcher, so callers on any thread can trigger it.
            Application.Current.Dispatcher.BeginInvoke((ThreadStart)(() =>
            {

                Storyboard b = null;
                // Resizing stays off during the shrink. The timer fires once after 1000 ms,
                // because its period is Timeout.Infinite, and BecomeResizeable turns resizing back
                // on.
                MinHeight = winSize;
                ResizeMode = ResizeMode.NoResize;
                _resizeTimer = new Timer(BecomeResizeable, null, 1000, Timeout.Infinite);
                // When the key is not yet in Resources, the lookup yields null and Begin throws.
                // The catch then builds a one-second Height animation to winSize, stores it under
                // that key and starts it, so later calls reuse the stored storyboard.
                try
                {
                    b = (Storyboard)Handle.Resources["BecomeSmallStoryBoard"];

                    b.Begin(this);
                }
                catch (Exception)
                {
                    Duration duration = new Duration(TimeSpan.FromSeconds(1));

                    DoubleAnimation doubleAnimation = new DoubleAnimation();
                    doubleAnimation.Duration = duration;

                    Storyboard sb = new Storyboard();
                    sb.Duration = duration;
                    sb.Children.Add(doubleAnimation);

                    Storyboard.SetTarget(doubleAnimation, Handle);
                    Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Height)"));
                    doubleAnimation.To = winSize;

                    Handle.Resources.Add("BecomeSmallStoryBoard", sb);

                    sb.Begin();
                }
            }), null);

        }

        private void BecomeResizeable(object state)
        {
            // The timer callback runs on a thread-pool thread, so the ResizeMode change is queued
            // back onto the dispatcher.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart)(() =>
            {
                ResizeMode = ResizeMode.CanResize;
            }), null);
        }

        public void AnimateBig()
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart)(() =>
            {
                Storyboard b = null;
                // This uses the same caching scheme as AnimateNewSearch, but only
                // NullReferenceException is caught: with no stored storyboard, b is null and
                // reading Children throws. The target height is recomputed on every call and
                // raised to winSize if lower.
                try
                {
                    b = (Storyboard)Handle.Resources["BecomeBigStoryBoard"];

                    DoubleAnimation doubleAnimation = (DoubleAnimation)b.Children[0];

                    doubleAnimation.To = CalculateHeight();

                    if (doubleAnimation.To < winSize)
                    {
                        doubleAnimation.To = winSize;
                    }

                    b.Begin(this);
                }
                catch (NullReferenceException)
                {
                    // The first grow uses a two-second Height animation, which is stored for
                    // reuse.
                    Duration duration = new Duration(TimeSpan.FromSeconds(2));

                    DoubleAnimation doubleAnimation = new DoubleAnimation();
                    doubleAnimation.Duration = duration;

                    Storyboard sb = new Storyboard();
                    sb.Duration = duration;
                    sb.Children.Add(doubleAnimation);

                    Storyboard.SetTarget(doubleAnimation, Handle);
                    Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Height)"));
                    doubleAnimation.To = CalculateHeight();


                    if (doubleAnimation.To < winSize)
                    {
                        doubleAnimation.To = winSize;
                    }

                    Handle.Resources.Add("BecomeBigStoryBoard", sb);
                    sb.Begin();
                }
            }), null);
        }

        public double CalculateHeight()
        {
            var primaryScreen = ScreenHelper.GetScreenFrom(this);

            double height;

            var r = primaryScreen.DeviceBounds;
            // The height runs from the window's Top to the screen bottom minus distanceBottom. For
            // a 1080-pixel screen at Top 0 and a window at Top 10, this gives 1080 - 10 + (0 - 10)
            // = 1060, and on the primary screen 39 more is removed, giving 1021.
            height = r.Height - distanceBottom + (primaryScreen.DeviceBounds.Top - this.Top);

            if (primaryScreen.IsPrimary)
                height = height - 39;

            return height;
        }



        private void m_window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Every key press in the window is forwarded to C.Instance rather than handled here.
            C.Instance.InvokeKeyPressed(e);
        }


        private void m_window_Closing(object sender, CancelEventArgs e)
        {
            // The width is saved only when it is narrower than the primary working area, so a
            // window as wide as that area does not overwrite the stored width.
            if ((int)Width < ScreenHelper.Primary.WorkingArea.Width)
            {
                C.Sk.SetEntry("MainWindowWidth", (int)Width);
            }

        }

        private void m_info_Click(object sender, EventArgs e)
        {
            var infoView = new InfoView();
            infoView.Show();
        }
    }
}
