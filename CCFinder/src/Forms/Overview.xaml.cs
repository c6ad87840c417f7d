using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CCFinder.Controls;

namespace CCFinder.Forms
{
    /// <summary>
    /// The search screen: the search box and its options above the found pictures.
    /// </summary>
    public partial class Overview : UserControl
    {
        /// <summary>
        /// Width and height of one picture's cell; the arrow keys move by the cells of a row.
        /// </summary>
        public const double TileSize = 130;

        FormSwitcher m_formSwitcher;
        private readonly OverviewModel m_model = new OverviewModel();

        /// <summary>
        /// The mode list is filled before DataContext is set, so the Mode binding finds its item.
        /// </summary>
        public Overview(FormSwitcher formSwitcher)
        {
            m_formSwitcher = formSwitcher;
            InitializeComponent();
            m_modeComboBox.ItemsSource = Enum.GetValues(typeof(SearchPictureModes));
            DataContext = m_model;
            m_model.ScrollViewShouldChangeVerticalOffsetTo += m_model_ScrollViewShouldChangeVerticalOffsetTo;
            m_model.SearchWasReset += m_model_FocusTextBox;
            m_model.FocusTextBox += m_model_FocusTextBox;
            C.Instance.KeyPressed += Instance_KeyPressed;
        }

        private int ItemsPerRow
        {
            get { return Math.Max(1, (int)(m_scrollViewer.ViewportWidth / TileSize)); }
        }

        private void m_model_FocusTextBox(object sender, EventArgs e)
        {
            m_searchTextBox.Clear();
            m_searchTextBox.Focus();
        }

        private void m_searchButton_Click(object sender, RoutedEventArgs e)
        {
            StartSearch();
        }

        /// <summary>
        /// SearchTriggered empties the box through SearchWasReset, so the text is passed on and put
        /// back.
        /// </summary>
        private void StartSearch()
        {
            string text = m_searchTextBox.Text;
            m_model.SearchTriggered(text);
            m_searchTextBox.Text = text;
        }

        /// <summary>
        /// Scrolls only as far as needed to show the row of the given position.
        /// </summary>
        private void m_model_ScrollViewShouldChangeVerticalOffsetTo(object sender, PositionEvent e)
        {
            double top = (e.Position / ItemsPerRow) * TileSize;
            if (top < m_scrollViewer.VerticalOffset)
            {
                m_scrollViewer.ScrollToVerticalOffset(top);
            }
            else if (top + TileSize > m_scrollViewer.VerticalOffset + m_scrollViewer.ViewportHeight)
            {
                m_scrollViewer.ScrollToVerticalOffset(top + TileSize - m_scrollViewer.ViewportHeight);
            }
        }

        private void m_scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalChange > 0 && m_scrollViewer.VerticalOffset >= m_scrollViewer.ScrollableHeight)
            {
                m_model.ShowMoreTriggered();
            }
        }

        /// <summary>
        /// Takes the focus from the search box, so the arrow keys reach the pictures.
        /// </summary>
        private void Picture_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var image = (ImageModel)((FrameworkElement)sender).DataContext;
            Focus();
            if (e.ClickCount == 2)
            {
                ShowDetail(image);
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                m_model.SelectRangeWhenClickedOn(image);
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                m_model.SelectByClick(image);
            }
            else
            {
                m_model.ToggleSelectionByClick(image);
            }
            e.Handled = true;
        }

        /// <summary>
        /// PictureDetail's close shows the saved overview again.
        /// </summary>
        private void ShowDetail(ImageModel image)
        {
            C.SavedOverviewControl = this;
            m_formSwitcher.ShowForm(new PictureDetail(m_formSwitcher, image));
        }

        /// <summary>
        /// Keys reach every screen; the overview ignores them while a picture detail is shown.
        /// </summary>
        private void Instance_KeyPressed(object sender, KeyEventArgs e)
        {
            if (C.SavedOverviewControl != null)
            {
                return;
            }
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            switch (e.Key)
            {
                case Key.Enter:
                    if (!m_searchTextBox.IsKeyboardFocused)
                    {
                        if (m_model.SelectedImages.Count > 0)
                        {
                            ShowDetail(m_model.SelectedImages[0]);
                        }
                    }
                    else if (m_model.IsSearchButtonEnabled)
                    {
                        StartSearch();
                    }
                    break;
                case Key.Left:
                    if (shift) m_model.ChangeSelectedRangeLeft();
                    else m_model.SelectShiftHorizonallyByOne(false);
                    break;
                case Key.Right:
                    if (shift) m_model.ChangeSelectedRangeRight();
                    else m_model.SelectShiftHorizonallyByOne(true);
                    break;
                case Key.Up:
                    if (shift) m_model.ChangeSelectedRangeUp(ItemsPerRow);
                    else m_model.SelectShiftVerticallyByOne(false, ItemsPerRow);
                    break;
                case Key.Down:
                    if (shift) m_model.ChangeSelectedRangeDown(ItemsPerRow);
                    else m_model.SelectShiftVerticallyByOne(true, ItemsPerRow);
                    break;
                case Key.Home:
                    if (ctrl) m_model.SelectToTop();
                    else m_model.SelectToLeftBorder(ItemsPerRow);
                    break;
                case Key.End:
                    if (ctrl) m_model.SelectToEnd();
                    else m_model.SelectToRightBorder(ItemsPerRow);
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }
    }
}
