using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CCFinder.Controls
{
    /// <summary>
    /// Shows one form at a time. A new form slides in from the right, or from the left when moving
    /// back.
    /// </summary>
    public class FormSwitcher : ContentControl
    {
        public enum MoveingTypes
        {
            Forward,
            Back
        }

        public FormSwitcher()
        {
            ClipToBounds = true;
        }

        public void ShowForm(UserControl form)
        {
            ShowForm(form, MoveingTypes.Forward);
        }

        public void ShowForm(UserControl form, MoveingTypes type)
        {
            if (form == null)
            {
                return;
            }
            var slide = new TranslateTransform();
            form.RenderTransform = slide;
            Content = form;
            double from = type == MoveingTypes.Back ? -ActualWidth : ActualWidth;
            slide.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(from, 0, TimeSpan.FromMilliseconds(300)));
        }
    }
}
