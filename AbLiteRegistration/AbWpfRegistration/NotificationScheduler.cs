using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace AbGui.Controls.NotifyIcon
{
    /// <summary>
    /// Shows notifications at the lower right of the working area.
    /// </summary>
    public class NotificationScheduler
    {
        private static readonly NotificationScheduler instance = new NotificationScheduler();

        public static NotificationScheduler Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// While true, Balloon shows only content passed with showEvenIfPaused.
        /// </summary>
        public bool PauseNotifications { get; set; }

        /// <summary>
        /// Shows the content in a popup for the given milliseconds, then closes it.
        /// </summary>
        public void Balloon(UIElement content, int milliseconds, PopupAnimation animation, bool showEvenIfPaused)
        {
            if (PauseNotifications && !showEvenIfPaused)
                return;
            content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Rect area = SystemParameters.WorkArea;
            var popup = new Popup
            {
                Child = content,
                AllowsTransparency = true,
                PopupAnimation = animation,
                Placement = PlacementMode.AbsolutePoint,
                HorizontalOffset = area.Right - content.DesiredSize.Width,
                VerticalOffset = area.Bottom - content.DesiredSize.Height,
                IsOpen = true
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                popup.IsOpen = false;
            };
            timer.Start();
        }
    }
}
