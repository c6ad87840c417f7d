/*
 * Builds and shows modal message windows. Every Show overload creates a MsgBox through a chain of
 * CreateMessageBox overloads and returns the result of ShowDialog. The base overload sets text and
 * caption and hides the link. The other overloads add a visible link, reveal a preset button set
 * via MakeButtonsVisibleInMessageBox, or append caller-defined buttons to m_stackPanel. OK, Yes
 * and custom buttons set DialogResult to true and No and Cancel set it to false, while the link
 * lets the user pick a download folder before the window closes.
 */
using System;
#region

using System.Windows;
using System.Windows.Controls;

#endregion

namespace CCFinder
{
    /// <summary>
    ///     Interaction logic for MsgBox.xaml
    /// </summary>
    public partial class MsgBox : ShadowedWindow
    {
        public MsgBox(string title)
        {
            InitializeComponent();
            Title = title;
            customWindowStyle1.MainWindow = this;
        }

        // Display a Message Box
        private static MsgBox CreateMessageBox(string text, string caption)
        {
            // The object initializer sets the text and hides the link, which the link overloads
            // make visible again.
            var msg = new MsgBox(caption) {m_text = {Text = text}, m_link = {Visibility = Visibility.Hidden}};
            return msg;
        }

        private static MsgBox CreateMessageBox(string text, string caption, MsgBox.Buttons buttons)
        {
            MsgBox msg = CreateMessageBox(text, caption);
            msg.m_link.Visibility = Visibility.Hidden;
            MakeButtonsVisibleInMessageBox(msg, buttons);
            return msg;
        }

        private static MsgBox CreateMessageBox(string text, string caption, string linkText)
        {
            MsgBox msg = CreateMessageBox(text, caption);
            msg.m_link.Text = linkText;
            msg.m_link.Visibility = Visibility.Visible;
            return msg;
        }

        private static MsgBox CreateMessageBox(string text, string caption, string linkText, MsgBox.Buttons buttons)
        {
            // The link is shown first, then the requested preset buttons are revealed.
            MsgBox msg = CreateMessageBox(text, caption, linkText);
            MakeButtonsVisibleInMessageBox(msg, buttons);
            return msg;
        }

        /// <summary>
        ///     Creates a MessageBox with Custom Buttons
        /// </summary>
        private static MsgBox CreateMessageBox(string text, string caption, CustomButton[] buttons)
        {
            MsgBox msg = CreateMessageBox(text, caption);

            // Buttons are appended in array order, and an empty array adds none. Each click first
            // runs the handler that sets DialogResult to true, which closes the dialog, and then
            // the caller's Click handler if one was given, since handlers run in the order they
            // were added.
            foreach (CustomButton b in buttons)
            {
                var uiButton = new Button
                                   {
                                       Height = 33,
                                       MinWidth = 75,
                                       Content = b.Text,
                                       Margin = new Thickness(3, 3, 3, 3)
                                   };
                uiButton.Click += (sender, e) => { msg.DialogResult = true; };

                if (b.Click != null) uiButton.Click += b.Click;

                msg.m_stackPanel.Children.Add(uiButton);
            }

            return msg;
        }

        /// <summary>
        ///     Shows a Message Box
        /// </summary>
        public static bool? Show(string text, string caption, Buttons buttons)
        {
            return CreateMessageBox(text, caption, buttons).ShowDialog();
        }

        public static bool? Show(string text)
        {
            // Defaults to the caption "Information" with an OK button.
            return CreateMessageBox(text, "Information", Buttons.Ok).ShowDialog();
        }

        public static bool? Show(string text, string caption)
        {
            return CreateMessageBox(text, caption, Buttons.Ok).ShowDialog();
        }

        public static bool? Show(string text, string caption, string linkText, Buttons buttons)
        {
            return CreateMessageBox(text, caption, linkText, buttons).ShowDialog();
        }

        /// <summary>
        /// Shows the link but makes no preset button visible here.
        /// </summary>
        public static bool? Show(string text, string caption, string linkText)
        {
            return CreateMessageBox(text, caption, linkText).ShowDialog();
        }

        /// <summary>
        ///     Shows a MessageBox with Custom Buttons passed as an array
        /// </summary>
        /// <param name="buttons">An array of CustomButton objects</param>
        public static bool? Show(string text, string caption, params CustomButton[] buttons)
        {
            return CreateMessageBox(text, caption, buttons).ShowDialog();
        }

        #region Nested type: Buttons

        public enum Buttons
        {
            Ok,
            OkCancel,
            YesNo
        }

        #endregion

        #region Nested type: CustomButton

        /// <summary>
        ///     Used for displaying a message with custom buttons
        /// </summary>
        public class CustomButton
        {
            /// <summary>
            /// Optional; when null, the button only closes the dialog with true.
            /// </summary>
            public RoutedEventHandler Click;

            public string Text { get; set; }
        }

        #endregion

        #region Events

        private void m_ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void m_yes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void m_no_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void m_cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Link_Click(object sender, EventArgs e)
        {
            // The folder browser starts at the current download path. The new path is stored only
            // when the dialog was not cancelled and the folder exists, and the message box closes
            // in every case.
            var dialog = new System.Windows.Forms.FolderBrowserDialog
                             {
                                 ShowNewFolderButton = true,
                                 SelectedPath = C.DownloadPathStatic
                             };
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();

            if (result != System.Windows.Forms.DialogResult.Cancel)
            {
                if (System.IO.Directory.Exists(dialog.SelectedPath))
                {
                    C.DownloadPathStatic = dialog.SelectedPath;
                }
            }
            this.Close();
        }

        private void ShadowedWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
        }

        #endregion

        private static void MakeButtonsVisibleInMessageBox(MsgBox msg, Buttons buttons)
        {
            // Ok shows one button and OkCancel shows two. YesNo, and any other value, fall to the
            // else branch and show Yes and No.
            if (buttons == Buttons.Ok)
            {
                msg.m_ok.Visibility = Visibility.Visible;
            }
            else if (buttons == Buttons.OkCancel)
            {
                msg.m_ok.Visibility = Visibility.Visible;
                msg.m_cancel.Visibility = Visibility.Visible;
            }
            else
            {
                msg.m_yes.Visibility = Visibility.Visible;
                msg.m_no.Visibility = Visibility.Visible;
            }
        }
    }
}
