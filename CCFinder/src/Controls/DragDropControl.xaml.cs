/*
 * Hosts the control shown in the main popup while a file is dragged out. It also provides the
 * shared threshold test that decides when a mouse move should start a drag.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace CCFinder.Controls
{
    /// <summary>
    /// Interaction logic for DragDropControl.xaml
    /// </summary>
    public partial class DragDropControl : UserControl
    {
        public DragDropControl()
        {
            InitializeComponent();
        }

        public static bool ShouldBeDragged(Point startPointDrag, MouseEventArgs mouseMoveEventArgs)
        {
            // don't drag if not yet set
            if (startPointDrag.X == 0 && startPointDrag.Y == 0)
            {
                return false;
            }

            // Both points are taken relative to null (the window root), so callers must capture
            // the start point the same way, as PictureDetail does with e.GetPosition(null).
            Point mousePos = mouseMoveEventArgs.GetPosition(null);
            Vector diff = startPointDrag - mousePos;

            // Example: a start of (100,100) and a move to (103,110) gives diff (-3,-10), so a drag
            // starts only if the left button is held and the vertical minimum is below 10.
            return mouseMoveEventArgs.LeftButton == MouseButtonState.Pressed &&
                                 (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                                 Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance);
        }
    }
}
