/*
 * Shows one ImageModel full-size, with buttons and keys for closing, stepping to the neighbouring
 * image, downloading, setting wallpaper, filtering, exporting a PDF and dragging the file out. The
 * model arrives through the constructor as the DataContext, and the Model property caches it on
 * first read. Each instance subscribes to C.Instance.KeyPressed and must unsubscribe through
 * LeaveView before it is replaced, or replaced views would keep reacting to keys. Navigation
 * builds a fresh PictureDetail for the neighbouring model and hands it to the form switcher, while
 * closing returns to C.SavedOverviewControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using AbSettingsKeeper;

namespace CCFinder.Controls
{
    /// <summary>
    /// Interaction logic for PictureDetail.xaml
    /// </summary>
    public partial class PictureDetail : UserControl
    {
        FormSwitcher m_formSwitcher;
        /// <summary>
        /// Every instance shares this as the lock in SwitchControlsVisibility, so the check-and-set
        /// of the controls' visibility runs for one caller at a time.
        /// </summary>
        public static object staticObj = new object();
        private Forms.OverviewModel _overviewModel = null;

	        public Forms.OverviewModel OverviewModel
	        {
		        get { return _overviewModel; }
		        set { _overviewModel = value; }
	        }   

        /// <summary>
        /// Marks the model as popped up before binding it, then subscribes to key presses;
        /// ClosePopup undoes both.
        /// </summary>
        public PictureDetail(FormSwitcher formSwitcher,ImageModel mymodel) 
        {
            m_formSwitcher = formSwitcher;

            mymodel.IsPoppedUp = true;
            this.DataContext = mymodel;
            InitializeComponent();
            C.Instance.KeyPressed += Instance_KeyPressed;
        }

        /// <summary>
        /// Leaves DataContext unset and subscribes to no keys, so Model returns null until a
        /// DataContext is assigned.
        /// </summary>
        public PictureDetail()
        {
            InitializeComponent();
        }

        private ImageModel _model;
        private ImageModel Model
        {
            get
            {
                // The cast runs only until a non-null model is cached, so later DataContext
                // changes are not seen. A DataContext that is not an ImageModel throws here.
                if (_model == null)
                {
                    _model = (ImageModel)this.DataContext;
                }
                return _model;
            }
        }

        private void ClosePopupButton_Click(object sender, RoutedEventArgs e)
        {
            ClosePopup();
        }

        private void ClosePopup()
        {
            // Keys are unsubscribed first so no further press reaches this view. The saved
            // overview is then shown with the Back movement, and the saved reference is cleared
            // afterwards.
            LeaveView();
            Model.IsPoppedUp = false;

            MainWindow.Handle.FormStwitcher.ShowForm(
                 C.SavedOverviewControl, FormSwitcher.MoveingTypes.Back);
                
            C.SavedOverviewControl = null;

        }

        private void Instance_KeyPressed(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Right, Left and Down reuse the button handlers with null arguments, which those
            // handlers never read; Escape and Up both close, and W acts only while Control is
            // held.
            switch (e.Key)
            {
                case Key.Escape:
                    ClosePopup();
                    break;
                case Key.Up:
                    ClosePopup();
                    break;
                case Key.Right:
                    NextImageButton_Click(null, null);
                    break;
                case Key.Left:
                    PreviousImageButton_Click(null, null);
                    break;
                case Key.Down:
                    DownloadButton_Click(null, null);
                    break;
                case Key.W:
                    if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                    {
                        WallpaperButton_Click(null, null);
                    }

                    break;

            }
        }

        private void LeaveView()
        {
            C.Instance.KeyPressed -= Instance_KeyPressed;
        }
        private void WallpaperButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Model.SetWP();
        }

        private void buttonFilterUnavilableClick(object sender, RoutedEventArgs e)
        {
            var view = new BuyFormViewer();
            view.m_infoText.Text = C.L.SorryFilterOnlyInFull;
            view.ShowDialog();
        }

        private void PreviousImageButton_Click(object sender, RoutedEventArgs e)
        {
            // Checking IsEnabled makes the arrow key obey the same limit as the button. This view
            // unsubscribes before the new view, built for Model.PreviousImage, subscribes in its
            // constructor; the Next handler does the same but uses the default movement.
            if (bPreviousImageButton.IsEnabled)
            {
                LeaveView();
                var m = Model.PreviousImage;
                var v =new  PictureDetail(MainWindow.Handle.FormStwitcher,m);
                MainWindow.Handle.FormStwitcher.ShowForm(v, FormSwitcher.MoveingTypes.Back);

            }
        }

        private void NextImageButton_Click(object sender, RoutedEventArgs e)
        {
            if (bNextImageButton.IsEnabled)
            {
                LeaveView();
                var m = Model.NextImage;
                var v = new PictureDetail(MainWindow.Handle.FormStwitcher,m);
                MainWindow.Handle.FormStwitcher.ShowForm(v);
            }
        }

        private bool IsImageLoaded()
        {
            // The checks run in order, so Model is cast only once DataContext is known to be an
            // ImageModel.
            return (this.DataContext != null
                 && this.DataContext is ImageModel
                 && Model.BigImage != null);
        }

        private void SwitchControlsVisibility(Visibility v)
        {
            // This runs on every mouse move. Comparing against bWallpaperButton's current state,
            // taken as the state of the whole group, lets repeated calls with the same value skip
            // all assignments. Any exception is caught and passed to G.log, so it does not reach
            // the mouse handlers.
            try
            {
                ImageModel model = (ImageModel)this.DataContext;

                lock (staticObj)
                {
                    if (bWallpaperButton.Visibility != v)
                    {
                        bWallpaperButton.Visibility = v;
                        bPreviousImageButton.Visibility = v;
                        bNextImageButton.Visibility = v;
                        bClosePopupButton.Visibility = v;
                        bDownloadButton.Visibility = v;
                        bWebsite.Visibility = v;
                        labelRights.Visibility = v;
                        line.Visibility = v;
                        buttonFilter0.Visibility = v;
                        buttonFilter1.Visibility = v;
                        buttonFilter2.Visibility = v;
                        // The folder button follows the others only when the image is saved to a
                        // file; otherwise it keeps its previous visibility.
                        if (model.IsDownloadedToFile)
                        {
                            bFolderButton.Visibility = v;
                        }
                        button1.Visibility = v;
                        bPDF.Visibility = v;
                        Model.SymbolVisibility = (v == Visibility.Visible);
                        
                    }
                }
            }
            catch (Exception ex)
            {
                G.log("Exception while Switching Controls Visibility " + ex.Message + ex.StackTrace);
            }
        }

       

        /// <summary>
        /// Window-relative point of the last left press; it stays (0,0) until the first press,
        /// which ShouldBeDragged treats as no drag.
        /// </summary>
        private Point startPointDrag;
        private void imageControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPointDrag = e.GetPosition(null);
        }
        private void imageControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (DragDropControl.ShouldBeDragged(startPointDrag, e))
            {
                // Only a completely downloaded image can be dragged. The popup control shares this
                // DataContext, Download(false) runs before LocalPath is read, and that path is
                // offered as a single-entry FileDrop for a copy.
                if (Model.IsCompletelyDownloaded)
                {
                    DragDropControl dragDropControl = new DragDropControl();
                    dragDropControl.DataContext = this.DataContext;

                    MainWindow.Handle.MainPopup.Child = dragDropControl;

                    Model.Download(false);
                    string[] fileList = new List<string> { Model.LocalPath }.ToArray<string>();
                    string dataFormat = DataFormats.FileDrop;

                    DataObject dataObject = new DataObject(dataFormat, fileList);
                    DragDrop.DoDragDrop(imageControl, dataObject, DragDropEffects.Copy);
                    
                }
                else
                {
                    G.log("Dragging failed because it wasn't there yet");
                }
            }
        }

        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            Model.Download();
           
        }


        /// <summary>
        /// Leaving hides the controls, and any move over the control shows them again; repeated
        /// moves cost little because SwitchControlsVisibility skips unchanged states.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            SwitchControlsVisibility(Visibility.Hidden);
        }
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            SwitchControlsVisibility(Visibility.Visible);
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The progress ring is only made visible here, and only while the big image is still
            // downloading.
            if (IsImageLoaded())
            {
                if (Model.BigImage.IsDownloading)
                {
                    circularProgressBarScroller.Visibility = System.Windows.Visibility.Visible;
                }
            }

            // TriggerLoadInfos runs on a thread-pool thread, so the UI thread is not blocked while
            // it works.
            ThreadPool.QueueUserWorkItem((param) =>
            {
                Model.TriggerLoadInfos();
            });
        }

        private void stackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var model = Model;
            // Opens an InfoView that shows the link and only the licence symbols whose model flag
            // equals true, with the key, search and few-results parts collapsed.
            var infoview = new InfoView(model);
            infoview.html_link.Visibility = Visibility.Visible;
            infoview.keyinfo.Visibility = Visibility.Collapsed;
            infoview.searchinfo.Visibility = Visibility.Collapsed;
            infoview.keyinfodetail.Visibility = Visibility.Collapsed;

            infoview.cc.Visibility = (model.IsCcVisible == true) ? Visibility.Visible : Visibility.Collapsed;
            infoview.cc_0.Visibility = (model.IsZeroVisible == true) ? Visibility.Visible : Visibility.Collapsed;
            infoview.cc_by.Visibility = (model.IsByVisible == true) ? Visibility.Visible : Visibility.Collapsed;
            infoview.cc_nc.Visibility = (model.IsNcVisible == true) ? Visibility.Visible : Visibility.Collapsed;
            infoview.cc_nd.Visibility = (model.IsNdVisible == true) ? Visibility.Visible : Visibility.Collapsed;
            infoview.cc_pd.Visibility = (model.IsPdVisible == true) ? Visibility.Visible : Visibility.Collapsed;
            infoview.cc_sa.Visibility = (model.IsSaVisible == true) ? Visibility.Visible : Visibility.Collapsed;
            infoview.fewResults.Visibility = Visibility.Collapsed;


            infoview.Show();
        }

        private void bWebsite_Click(object sender, RoutedEventArgs e)
        {
            Uri webUri;
            // Only absolute http or https addresses reach Process.Start; anything else, including
            // a null or relative WebUrl, goes to G.log instead.
            if (Uri.TryCreate(Model.Photo.WebUrl, UriKind.Absolute, out webUri)
                && (webUri.Scheme == Uri.UriSchemeHttp || webUri.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(webUri.AbsoluteUri);
            }
            else
            {
                G.log("Website link not opened, unsupported address");
            }
        }

        private void buttonFilter0_Click(object sender, RoutedEventArgs e)
        {
            var imageModel = (ImageModel)this.DataContext;
            // Weights for red, green and blue; they sum to 1.0 (0.2125 + 0.7154 + 0.0721), so
            // brightness keeps its range.
            var filter = new AForge.Imaging.Filters.Grayscale(0.2125, 0.7154, 0.0721);
            imageModel.Filter = filter;
        }

        private void buttonFilter1_Click(object sender, RoutedEventArgs e)
        {
            var filter = new AForge.Imaging.Filters.ContrastCorrection();
            ImageModel imageModel = (ImageModel)this.DataContext;
            imageModel.Filter = filter;
        }

        private void buttonFilter2_Click(object sender, RoutedEventArgs e)
        {
            var imageModel = (ImageModel)this.DataContext;
            var filter = new AForge.Imaging.Filters.Sepia();
            imageModel.Filter = filter;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Clears BigImage as well as the filter, so IsImageLoaded reports false until the
            // model sets BigImage again.
            var imageModel = (ImageModel)this.DataContext;
            imageModel.Filter = null;
            imageModel.BigImage = null;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ImageFolderIcon_MouseDown(object sender, RoutedEventArgs e)
        {
            ImageModel model = (ImageModel)this.DataContext;
            // A file on disk opens Explorer with that file selected, with the path quoted so
            // spaces survive; otherwise the folder that LocalPath would be in is opened.
            if (model.IsDownloadedToFile)
            {
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + model.LocalPath + "\"");
            }
            else
            {
                System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(model.LocalPath));
            }
            // Marking the event handled stops it from reaching parent elements.
            e.Handled = true;

        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        private void PDF_click(object sender, RoutedEventArgs e)
        {
            ItextBuilder.SavePDF(this.Model);
            
        }

        private void buttonPDFUnavilableClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // ShowDialog keeps this modal notice open until the user closes it, with
            // C.L.SorryPDFOnlyInFull as its text.
            var view = new BuyFormViewer();
            view.m_infoText.Text = C.L.SorryPDFOnlyInFull;
            view.ShowDialog();
        }
    }
}
