/*
 * Holds the state of one search-result photo for WPF binding: preview bitmaps, a large image
 * loaded on demand, license details fetched in the background, and the text and symbol flags
 * derived from them. Download marks a save as pending and starts whatever is still missing.
 * TryStartDownloadIfNeeded runs again when the details arrive and when the large image finishes,
 * and writes the JPEG once both are ready. Details are fetched on a pool thread with a two-second
 * retry, and their arrival is reported on the UI thread through InfosDownloaded. Selection is
 * shared with the parent OverviewModel through its SelectedImages list.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using AbGui;
using AbSettingsKeeper;
using CCFinder.Forms;
using FlickrNet;
using Application = System.Windows.Application;

namespace CCFinder
{
    /// <summary>
    /// Getter-only properties such as IsCompletelyDownloaded and IsDownloadedToFile are computed on
    /// each read and have no setter to notify for them. The setters of the values they depend on
    /// therefore raise their change events as well, and any new derived property needs the same.
    /// </summary>
    public class ImageModel:ViewModelBase
    {
        #region Fields
        private string _localPath;
        private int _downloadProgress;
        private bool _downloadVisibility;
        private string _descriptionText;
        private ImageModel _previousImage;
        private ImageModel _nextImage;
        private string _pictureInfoText;
        private bool _isInfosLoading;
        private bool _downloadPending;
        private bool _isCcVisible;
        private bool _isByVisible;
        private bool _isNdVisible;
        private bool _symbolVisibility;
        private bool _isNcVisible;
        private bool _isSaVisible;
        private bool _isPdVisible;
        private bool _isFolderIconVisible;
        private bool _isZeroVisible;
        private bool _stackpanelVisible;
        private OverviewModel _overviewModel;
        private int _position;
        private bool _isSelected;
        private bool _isPoppedUp;
        #endregion
        #region Properties
        private PhotoInfo _infos; // contains more details than the Search call

        //We have multiple dynamically loaded Images
        private BitmapImage _image;      // Preview Image
        private BitmapImage _image2;      // Preview Image
        private BitmapImage _image3;      // Preview Image
        private BitmapImage _image4;      // Preview Image
        private BitmapImage _cachedImage; // Cached copy of the big image
        private BitmapImage _bigImage;    // Final Image

        public string LocalPath
        {
            get { return _localPath; }

            set
            {
                _localPath = value;
                InvokePropertyChanged("LocalPath");
                InvokePropertyChanged("IsDownloadedToFile");
                InvokePropertyChanged("IsCompletelyDownloaded");
            }
        }

        public bool IsNotNull{
            get { return true;}
        }

        public bool IsCompletelyDownloaded
        {
            // This needs the details loaded and the large image fully downloaded. It does not look
            // at the disk, unlike IsDownloadedToFile.
            get { return Infos!=null && BigImage!=null && (!BigImage.IsDownloading);}
        }
                     
        public int DownloadProgress
        {
            get { return _downloadProgress; }

            set
            {
                _downloadProgress = value;
                InvokePropertyChanged("DownloadProgress");
                InvokePropertyChanged("DownloadVisibility");
            }
        }

        public bool DownloadVisibility
        {
            get
            {
                // Both 0 and 100 hide the bar, so it shows only while a download is partway. For
                // example, 42 gives true and 100 gives false. The field is only a scratch copy
                // that is rewritten on every read.
                if (DownloadProgress == 0 || DownloadProgress==100)
                {
                    _downloadVisibility = false;
                }
                else
                {
                    _downloadVisibility = true;
                }
                return _downloadVisibility;
            }
        }

        public String DescriptionText
        {
            get { return _descriptionText; }

            set
            {
                _descriptionText = value;
                InvokePropertyChanged("DescriptionText");
            }
        }
        
        public ImageModel PreviousImage
        {
            get { return _previousImage; }

            set
            {
                _previousImage = value;
                InvokePropertyChanged("PreviousImage");
                InvokePropertyChanged("IsPreviousImageAvailable");
            }
        }

        public bool IsPreviousImageAvailable
        {
            get { return !(PreviousImage == null); }
        }

        public bool IsNextImageAvailable
        {
            get { return !(NextImage == null); }
        }

        public ImageModel NextImage
        {
            get { return _nextImage; }

            set
            {
                _nextImage = value;
                InvokePropertyChanged("NextImage");
                InvokePropertyChanged("IsNextImageAvailable");
            }
        }
        

        public string PictureInfoText
        {
            get
            {
                // The text is built on the first read that finds it blank once Infos exists, and
                // then kept in the field. Its four parts are joined with no separator. It is
                // rebuilt only if the setter first makes it blank again, so a later Infos value is
                // not picked up.
                if (String.IsNullOrWhiteSpace(_pictureInfoText) && Infos!=null)
                {
                    _pictureInfoText = Infos.Description 
                        + Infos.ViewCount
                        + Infos.WebUrl
                        + Infos.License;
                }
                return _pictureInfoText; 
            }
            set
            {
                _pictureInfoText = value;
                InvokePropertyChanged("PictureInfoText");
            }
        }

        public Photo Photo { get; set; }

        /// <summary>
        /// whether its currently contacting the flickr api to request the Infos for this Picture
        /// </summary>
        public bool IsInfosLoading
        {
            get { return _isInfosLoading; }

            set
            {
                _isInfosLoading = value;
                InvokePropertyChanged("IsInfosLoading");
                InvokePropertyChanged("IsDownloadedToFile");
                InvokePropertyChanged("IsCompletelyDownloaded");
            }
        }

        public bool DownloadPending
        {
            get { return _downloadPending; }
            set
            {
                _downloadPending = value;
                InvokePropertyChanged("DownloadPending");
            }
        }

        public bool IsDownloadedToFile
        {
            // The file system is checked on every read. Before CalculateDownloadFileName has set
            // LocalPath, the path is null and File.Exists returns false.
            get { return File.Exists(LocalPath); }
        }

        public bool IsCcVisible
        {
            // Each symbol getter ANDs its stored flag with SymbolVisibility. TriggerLoadInfos can
            // therefore set the flag from the license while the bound value stays false until
            // SymbolVisibility is turned on.
            get { return _isCcVisible && SymbolVisibility; }

            set
            {
                _isCcVisible = value;
                InvokePropertyChanged("IsCcVisible");
            }
        }

        public bool IsByVisible
        {
            get { return _isByVisible && SymbolVisibility; }

            set
            {
                _isByVisible = value;
                InvokePropertyChanged("IsByVisible");
            }
        }

        public bool IsNdVisible
        {
            get { return _isNdVisible && SymbolVisibility; }

            set
            {
                _isNdVisible = value;
                InvokePropertyChanged("IsNdVisible");
            }
        }

        public bool SymbolVisibility
        {
            get { return _symbolVisibility; }

            // The symbol getters depend on this value, so changing it raises change events for all
            // seven of them.
            set
            {
                _symbolVisibility = value;
                InvokePropertyChanged("SymbolVisibility");
                InvokePropertyChanged("IsNcVisible");
                InvokePropertyChanged("IsNdVisible");
                InvokePropertyChanged("IsCcVisible");
                InvokePropertyChanged("IsByVisible");
                InvokePropertyChanged("IsSaVisible");
                InvokePropertyChanged("IsPdVisible");
                InvokePropertyChanged("IsZeroVisible");
            }
        }

        public bool IsNcVisible
        {
            get { return _isNcVisible && SymbolVisibility; }

            set
            {
                _isNcVisible = value;
                InvokePropertyChanged("IsNcVisible");
            }
        }

        public bool IsSaVisible
        {
            get { return _isSaVisible && SymbolVisibility; }
            set
            {
                _isSaVisible = value;
                InvokePropertyChanged("IsSaVisible");
            }
        }
                              
        public bool IsPdVisible
        {
            get { return _isPdVisible && SymbolVisibility; }

            set
            {
                _isPdVisible = value;
                InvokePropertyChanged("IsPdVisible");
            }
        }

        public bool IsFolderIconVisible
        {
            // The stored flag alone is not enough: the icon also needs the file to exist at
            // LocalPath.
            get { return _isFolderIconVisible && IsDownloadedToFile; }

            set
            {
                _isFolderIconVisible = value;
                InvokePropertyChanged("IsFolderIconVisible");
            }
        }

        public bool IsZeroVisible
        {
            get { return _isZeroVisible && SymbolVisibility; }

            set
            {
                _isZeroVisible = value;
                InvokePropertyChanged("IsZeroVisible");
            }
        }

        public bool StackpanelVisible
        {
            get { return _stackpanelVisible; }

            set
            {
                _stackpanelVisible = value;
                InvokePropertyChanged("StackpanelVisible");
            }
        }

        public OverviewModel OverviewModel
        {
            get { return _overviewModel;}
            set
            {
                _overviewModel = value;
                InvokePropertyChanged("OverviewModel");
            }
        }

        public int Position
        {
            get { return _position; }

            set
            {
                _position = value;
                InvokePropertyChanged("Position");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                _isSelected = value;
                // OverviewModel has to be set before this is toggled; setting true twice keeps one
                // entry in SelectedImages.
                if (_isSelected)
                {
                    if (!OverviewModel.SelectedImages.Contains(this))
                        OverviewModel.SelectedImages.Add(this);

                } else
                {
                    OverviewModel.SelectedImages.Remove(this);
                }
                InvokePropertyChanged("IsSelected");
            }
        }

        public bool IsPoppedUp
        {
            get { return _isPoppedUp; }

            set
            {
                _isPoppedUp = value;
                InvokePropertyChanged("IsPoppedUp");
                // The BigImage getter loads lazily only while popped up, so this notification
                // makes a binding read it again and start the load.
                InvokePropertyChanged("BigImage");
            }
        }

        public string AttributionText
        {
            get
            {
                // The text starts with the attribution notice, and the owner name and id are
                // appended once details exist. For example, a name of n and an id of u give
                // notice, Username: n, UserID: u.
                var s = C.L.AttributionNeeded;
                if (Infos != null) s += ", " + "Username: " + Infos.OwnerUserName + ", UserID: " + Infos.OwnerUserId;
                return s;
            }
        }

        public string CCText
        {
            get
            {
                // The text is built from the raw license flags, not the SymbolVisibility-gated
                // properties, and its parts are joined with " - ". For
                // AttributionNoncommercialShareAlikeCC it gives NonCommercial - Derivative -
                // ShareAlike - AttributionNeeded. For AllRightsReserved, with the zero flag set,
                // it gives NoRights,Commercial - Derivative - Share - AttributionNeeded, because
                // the comma is followed directly by the next part. Without Infos the result is
                // empty.
                var s = String.Empty;
                if (Infos != null)
                {                  
                    if (_isZeroVisible)
                    {
                        s += Language.Instance.NoRights;
                        s += ",";
                    }
                    else if (_isPdVisible)
                    {
                        s += Language.Instance.AllRights;
                        s += ",";
                    }
                    var l = Infos.License;

                    s += l == LicenseType.AttributionNoncommercialCC 
                        || l == LicenseType.AttributionNoncommercialShareAlikeCC
                        || l == LicenseType.AttributionNoncommercialNoDerivativesCC ? C.L.NonCommercial : C.L.Commercial;
                    if (!String.IsNullOrWhiteSpace(s))
                        s += " - ";
                    s += l == LicenseType.AttributionNoDerivativesCC
                        || l == LicenseType.AttributionNoncommercialNoDerivativesCC ? C.L.NonDerivative : C.L.Derivative;
                    if (!String.IsNullOrWhiteSpace(s))
                        s += " - ";
                    s += l == LicenseType.AttributionShareAlikeCC
                        || l == LicenseType.AttributionNoncommercialShareAlikeCC ? C.L.ShareAlike : C.L.Share;
                    if (!String.IsNullOrWhiteSpace(s))
                        s += " - ";
                    s += l == LicenseType.NoKnownCopyrightRestrictions 
                        || l == LicenseType.UnitedStatesGovernmentWork ? C.L.NoAttributionNeeded : C.L.AttributionNeeded;
                }
                
                return s;
            }
        }

        public PhotoInfo Infos
        {
            get { return _infos; }

            set
            {
                // TriggerLoadInfos assigns this from a pool thread, so these change events are
                // raised on that thread.
                _infos = value;
                InvokePropertyChanged("Infos");
                InvokePropertyChanged("PictureInfoText");
                InvokePropertyChanged("CCImages");
                InvokePropertyChanged("AttributionText");
                InvokePropertyChanged("CCText");
            }
        }

        public BitmapImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
                InvokePropertyChanged("Image");
            }
        }

        public BitmapImage Image2
        {
            get { return _image2; }
            set
            {
                _image2 = value;
                InvokePropertyChanged("Image2");
            }
        }

        public BitmapImage Image3
        {
            get { return _image3; }
            set
            {
                _image3 = value;
                InvokePropertyChanged("Image3");
            }
        }

        public BitmapImage Image4
        {
            get { return _image4; }
            set
            {
                _image4 = value;
                InvokePropertyChanged("Image4");
            }
        }

        #endregion

        public override bool Equals(object obj)
        {
            // Two models are equal when their photo ids match, whatever their other state. Both
            // models need a Photo, which the parent-only constructor leaves unset.
            var other = obj as ImageModel;
            if (other != null)
                return Photo.PhotoId == other.Photo.PhotoId;
            return base.Equals(obj);
        }

        public BitmapImage CachedImage
        {
            get { return _cachedImage; }

            set
            {
                _cachedImage = value;
                InvokePropertyChanged("CachedImage");
            }
        }

        private AForge.Imaging.Filters.IFilter _filter;
        public AForge.Imaging.Filters.IFilter Filter
        {
            get { return _filter;}
            set
            {
                _filter = value;
                // The filter runs in the background on whatever _bigImage currently holds. After
                // an earlier filter, that is the earlier filter's output. This notification fires
                // before the new result exists, and the result raises its own notification when it
                // is assigned.
                ApplyFilterToBigImage();
                InvokePropertyChanged("BigImage");
            }
        }

        public BitmapImage BigImage
        {
            get
            {
                //load if not loaded yet
                if (IsPoppedUp && _bigImage == null)
                {
                    // The first load uses the largest available URL and is also kept in
                    // _cachedImage. If _bigImage is later cleared, it comes back from the cache
                    // without another download.
                    if (_cachedImage == null)
                    {
                        // The getter writes the field directly and skips the setter. That is why
                        // InitializeBigImageFromBiggestUri attaches the download handlers itself.
                        _bigImage = InitializeBigImageFromBiggestUri();
                        _cachedImage = _bigImage;
                    }
                    else
                    {
                        _bigImage = _cachedImage;
                    }
                }

                return _bigImage;
            }
            set
            {
                // The first assignment attaches the handlers with no null check, so it must not be
                // null. A replacement detaches them from the old image, so only the current image
                // updates progress and the description.
                if (_bigImage == null)
                {
                    _bigImage = value;
                    _bigImage.DownloadCompleted += BigImage_DownloadCompleted;
                    _bigImage.DownloadProgress += _bigImage_DownloadProgress;
                }
                else
                {
                    _bigImage.DownloadCompleted -= BigImage_DownloadCompleted;
                    _bigImage.DownloadProgress -= _bigImage_DownloadProgress;
                   _bigImage = value;                
                    if (_bigImage != null)
                    {
                        _bigImage.DownloadCompleted += BigImage_DownloadCompleted;
                        _bigImage.DownloadProgress += _bigImage_DownloadProgress;
                    }
                }
                InvokePropertyChanged("BigImage");
            }
        }

        private void ApplyFilterToBigImage()
        {
            if (Filter != null && _bigImage != null)
            {
                // The pool thread converts the image, applies the filter and encodes the result as
                // JPEG into a memory stream. It disposes both GDI bitmaps but leaves the stream
                // open, because the stream becomes the new image's StreamSource.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    //bind to the result
                    var source = C.BitmapImage2Bitmap(_bigImage);
                    var b = Filter.Apply(source);
                    
                    var ms = new MemoryStream();
                    b.Save(ms,System.Drawing.Imaging.ImageFormat.Jpeg);
                    ms.Position = 0;
                    b.Dispose();
                    source.Dispose();
                    // The new image is built on the UI thread and assigned through the setter, so
                    // the handlers move to it and bindings are notified. _cachedImage keeps the
                    // unfiltered image.
                    Application.Current.Dispatcher.BeginInvoke((ThreadStart) delegate
                    {
                        var ti = new BitmapImage();
                        ti.BeginInit();
                        ti.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                        ti.StreamSource = ms;
                        ti.EndInit();
                        BigImage = ti;
                    });
                });
                
            }
        }

        private BitmapImage InitializeBigImageFromBiggestUri()
        {
            var ti = new BitmapImage();
            ti.BeginInit();
            ti.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            // If Photo has none of the three URLs, BiggestVersionUrl returns empty text, which the
            // Uri constructor rejects.
            ti.UriSource = new Uri(BiggestVersionUrl());
            ti.EndInit();
            ti.DownloadCompleted += BigImage_DownloadCompleted;
            ti.DownloadProgress += _bigImage_DownloadProgress;
            return ti;
        }

        /// <summary>
        /// This leaves Photo null. Equals, BiggestVersionUrl and TriggerLoadInfos all read Photo,
        /// so it must be set before they are used.
        /// </summary>
        public ImageModel(OverviewModel parent)
        {
            _overviewModel = parent; //Backreference
            InfosDownloaded += ImageModel_InfosDownloaded;
        }

        public ImageModel(Photo photo, int i, OverviewModel parent)
        {
            _overviewModel = parent;

            Photo = photo;
            Position = i;

            InfosDownloaded += ImageModel_InfosDownloaded;

            //Setup Image view
            try
            {
                // If the small URL is bad, the error is logged and the model is still created with
                // Image left null.
                var uriSmallUrl = new Uri(photo.SmallUrl);
                Image = new BitmapImage(uriSmallUrl);
                Image.DownloadProgress += Image_DownloadProgress;
            }
            catch (Exception ex)
            {
                ex.Data.Add("Problematic URL",photo.SmallUrl);
                G.log("Problematic URL is "+photo.SmallUrl);
            }
        }

        void _bigImage_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            // The preview and the large image both write this one value, so the bar shows
            // whichever of them reported last.
            DownloadProgress = e.Progress;
        }

        void Image_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            DownloadProgress = e.Progress;
        }

        public event EventHandler InfosDownloaded;

        public void InvokeInfosDownloaded(EventArgs e)
        {
            if (InfosDownloaded != null)
                InfosDownloaded(this, e);
        }

        /// <summary>
        /// This signature matches TimerCallback, so the retry timer can call it. The state argument
        /// is ignored.
        /// </summary>
        public void TriggerLoadInfos(Object o)
        {
            TriggerLoadInfos();
        }

        public void TriggerLoadInfos()
        {
            if (IsInfosLoading)
                return;

            // The flag is set before the work is queued, so a second call made before the work
            // item runs returns at once instead of starting another request.
            IsInfosLoading = true;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                if (Infos != null)
                {
                    return;//already set
                }
                try
                {
                    if (Photo.PhotoId == null)
                    {
                        // A missing id is thrown as a WebException so that it takes the same
                        // log-and-retry path as a network error.
                        throw new WebException("No Photo yet, retrying in 2 seconds");
                    }
                    Infos = Search.DetailsAbout(Photo.PhotoId);
                }
                catch (WebException e)
                {
                    G.log(e);
                    IsInfosLoading = false;
                    // One-shot timer: it fires once after 2000 ms and the infinite period disables
                    // repeating, so a network error or missing PhotoId retries every 2 seconds
                    // with no limit.
                    _infosRetryTimer = new Timer(TriggerLoadInfos, null, 2000, Timeout.Infinite);
                    return;
                }
                G.log("Loading Infos about PhotoID" + Photo.PhotoId + "and URL " + Photo.WebUrl);
                StackpanelVisible = true;
                InvokePropertyChanged("SymbolVisibility");
                var l = Infos.License;
                // All rights reserved shows only the zero symbol.
                if (l == LicenseType.AllRightsReserved)
                {
                    IsZeroVisible = true;
                    IsInfosLoading = false;
                    Application.Current.Dispatcher.BeginInvoke((ThreadStart) delegate
                    {
                        InvokeInfosDownloaded(EventArgs.Empty);
                    });
                    return;
                }
                
                // The flags follow the license. For example, AttributionNoncommercialShareAlikeCC
                // sets CC, BY, NC and SA and leaves PD and ND false. NoKnownCopyrightRestrictions
                // sets CC and PD and leaves BY false.
                IsCcVisible = true;
                IsByVisible = l != LicenseType.NoKnownCopyrightRestrictions
                    && l != LicenseType.UnitedStatesGovernmentWork;
                IsPdVisible = l == LicenseType.NoKnownCopyrightRestrictions
                    || l == LicenseType.UnitedStatesGovernmentWork;
                IsNdVisible = l == LicenseType.AttributionNoDerivativesCC || l == LicenseType.AttributionNoncommercialNoDerivativesCC;
                IsNcVisible = l == LicenseType.AttributionNoncommercialCC
                    || l == LicenseType.AttributionNoncommercialShareAlikeCC
                    || l == LicenseType.AttributionNoncommercialNoDerivativesCC;
                IsSaVisible = l == LicenseType.AttributionShareAlikeCC
                    || l == LicenseType.AttributionNoncommercialShareAlikeCC;
                IsInfosLoading = false;
                Application.Current.Dispatcher.BeginInvoke((ThreadStart) delegate
                {
                    // Symbols are switched on only when the pointer is over some element of the
                    // app at that moment. The AllRightsReserved branch above never sets
                    // SymbolVisibility, so its zero symbol stays hidden until something else turns
                    // symbols on.
                    if (Mouse.DirectlyOver != null)
                    {
                        SymbolVisibility = true;
                    }
                    InvokeInfosDownloaded(EventArgs.Empty);
                });
 
            });
        }

        // Held here so that a pending one-shot retry is not collected before it fires.
        private Timer _infosRetryTimer;
        /// <summary>
        /// This timer is held for the same reason as the one above, and each new retry replaces the
        /// reference to the previous one.
        /// </summary>
        private Timer _descriptionRetryTimer;

        private string BiggestVersionDescription()
        {
            var desc = String.Empty;
            var p = Photo;
            if (!string.IsNullOrEmpty(p.LargeUrl) && BigImage != null)
            {
                // A size such as 1024 by 768 gives the text 1024 x 768 pixel. A height of exactly
                // 1 gives the loading text instead. Reading BigImage here can start the lazy load
                // if the model is popped up.
                if (BigImage.PixelHeight != 1)
                {
                    desc = BigImage.PixelWidth + " x " + BigImage.PixelHeight + " pixel";
                }
                else
                {
                    desc = C.L.LoadingPicture;
                }
            }
            if (String.IsNullOrWhiteSpace(desc))
            {
                // A blank result schedules another try after two seconds. When LargeUrl is empty
                // the result is always blank, so the retries go on every two seconds for as long
                // as DescriptionText stays blank.
                _descriptionRetryTimer = new Timer(reloadBiggestVersionDescription, null, 2000, Timeout.Infinite);
            }
            return desc;
        }

        private void reloadBiggestVersionDescription(object state)
        {
            // The timer fires on a pool thread, and BigImage belongs to the UI thread.
            Application.Current.Dispatcher.BeginInvoke((ThreadStart) delegate
            {
                // Once any description text is set, this check ends the chain of retries.
                if (String.IsNullOrWhiteSpace(DescriptionText))
                {
                    DescriptionText = BiggestVersionDescription();
                }
            });
        }

        public string BiggestVersionUrl()
        {
            var uri = String.Empty;
            var p = Photo;
            // The largest size present wins, in the order Large, Medium, Small. With none of them
            // the result is empty text.
            if (!string.IsNullOrEmpty(p.LargeUrl))
            {
                uri = p.LargeUrl;
            }
            else if (!string.IsNullOrEmpty(p.MediumUrl))
            {
                uri = p.MediumUrl;
            }
            else if (!string.IsNullOrEmpty(p.SmallUrl))
            {
                uri = p.SmallUrl;
            }
            return uri;
        }

        public void SetWP()
        {
            try
            {
                // The wallpaper is first set straight from the image URL.
                PicSearch.Wallpaper.Set(new Uri(BiggestVersionUrl()), PicSearch.Wallpaper.Style.Stretched);
            }
            catch (Exception e)
            {
                G.log(e);
                // When setting the wallpaper from the URL fails, a saved image is set from its
                // file; otherwise it is saved first and SaveImageToDisk sets it from the file.
                if (IsDownloadedToFile)
                {
                    PicSearch.Wallpaper.Set(new Uri(LocalPath), PicSearch.Wallpaper.Style.Stretched);
                    return;
                }
                // SaveImageToDisk reads this flag after writing the file. Passing false skips the
                // first-time notice. If a save is already pending, Download returns early and the
                // flag waits for that save.
                SetWallpaperFlag = true;
                Download(false);
            }
        }

        public void Download()
        {
            Download(true);
        }

        public void Download(bool firstTimeQuestionIfNecessary)
        {
            if (firstTimeQuestionIfNecessary)
            {
                // The notice shows the download folder only once, because the stored entry is set
                // to false right after it is first shown.
                if (C.Sk.GetValue("FirstTimeDownload", true))
                {
                    MsgBox.Show(C.L.FirstTimeDownloadFile, C.S.AppName, C.DownloadPathStatic + " (" + C.L.Change + ")", MsgBox.Buttons.Ok);
                    C.Sk.SetEntry("FirstTimeDownload", false);
                }
            }
            // A second call while a save is waiting, or after the file exists, does nothing.
            if (IsDownloadedToFile || DownloadPending)
                return;

            DownloadPending = true;

            //Check Precondition -> BigImage and Infos must be loaded
            if (BigImage == null)
            {
                // The image is assigned through the setter so the completion handler is attached.
                // This path does not fill _cachedImage.
                BigImage = new BitmapImage(new Uri(BiggestVersionUrl()));
            }

            if (Infos == null && !IsInfosLoading)
                TriggerLoadInfos();

            // This call covers the case where everything is already loaded. Otherwise the
            // InfosDownloaded and DownloadCompleted handlers call it again later.
            TryStartDownloadIfNeeded();
        }

        void ImageModel_InfosDownloaded(object sender, EventArgs e)
        {
            // Both constructors subscribe this handler. It runs on the UI thread, because
            // TriggerLoadInfos raises the event through the dispatcher.
            IsInfosLoading = false;
            InvokePropertyChanged("IsDownloadedToFile");
            InvokePropertyChanged("IsCompletelyDownloaded");   
            DescriptionText = BiggestVersionDescription();
            TryStartDownloadIfNeeded();
        }


        void BigImage_DownloadCompleted(object sender, EventArgs e)
        {
            DescriptionText = BiggestVersionDescription();
            TryStartDownloadIfNeeded();
        }


        private void TryStartDownloadIfNeeded()
        {
            // This is called from Download and from both completion handlers, so whichever of the
            // details and the large image arrives last triggers the save. Infos is needed because
            // the file name is built from it.
            if (DownloadPending && Infos != null && BigImage != null && !BigImage.IsDownloading)
            {
                SaveImageToDisk();
            }
        }

        private bool SetWallpaperFlag = false;

        private void SaveImageToDisk()
        {
            if (DownloadPending)
                DownloadPending = false;

            // The lock makes saves of the same model run one at a time, and the check inside it
            // stops a second save from writing the file again.
            lock (this)
            {
                if (IsDownloadedToFile)
                    return;
                CalculateDownloadFileName();

                if (BigImage != null)
                {
                    // Copy high res img to download dir
                    var f = new FileStream(LocalPath, FileMode.Create);
                    var je = new JpegBitmapEncoder();
                    je.Frames.Add(BitmapFrame.Create(BigImage));
                    je.Save(f);
                    f.Close();
                }
                if (SetWallpaperFlag)
                {
                    G.log("Trying to SetWallpaper after Exception");
                    PicSearch.Wallpaper.Set(new Uri(LocalPath), PicSearch.Wallpaper.Style.Stretched);
                    SetWallpaperFlag = false;
                }

                DownloadPending = false;
                C.IncrementDownloadCounter();               
                InvokePropertyChanged("IsDownloadedToFile");
                InvokePropertyChanged("IsCompletelyDownloaded");
            }
        }

        public void CalculateDownloadFileName()
        {   
            var desiredFileName = String.Empty;

            // When Photo has no title, this reads Infos, so Infos must be loaded first.
            desiredFileName = !string.IsNullOrWhiteSpace(Photo.Title)
                     ? Photo.Title
                     : Infos.Title; //if title empty use info title ;)

            

            desiredFileName += "_id_";
            if (!String.IsNullOrWhiteSpace(Photo.PhotoId))
            {
                desiredFileName += Photo.PhotoId;
            }
            else
            {
                desiredFileName += Infos.PhotoId;
            }

            // The name is title, _id_, the photo id and then license suffixes in a fixed order.
            // For example, title Lake, id 5 and CC BY-NC-SA with owner n and id u give
            // Lake_id_5_CC_SA_NC_BY_n_u. Zero and public-domain names get only _0 or _PD.
            if (_isZeroVisible){
                desiredFileName += "_0";
            }
            else if (_isPdVisible)
            {
                desiredFileName += "_PD";
            }
            else
            {
                if (_isCcVisible)
                {
                    desiredFileName += "_CC";
                }
                if (_isSaVisible)
                {
                    desiredFileName += "_SA";
                }
                if (_isNdVisible)
                {
                    desiredFileName += "_ND";
                }
                if (_isNcVisible)
                {
                    desiredFileName += "_NC";
                }
                if (_isByVisible)
                {
                    desiredFileName += "_BY_" + Infos.OwnerUserName + "_" + Infos.OwnerUserId;
                }
            }

            // The name is cut so that the folder plus the name stays under 250 characters, leaving
            // room for a separator and .jpg. For example, a 40-character folder cuts a
            // 230-character name to 210. A folder of more than 250 characters makes the Substring
            // length negative, and Substring throws.
            if (C.DownloadPathStatic.Length + desiredFileName.Length >= 250) // MAX_PATH is 260 characters
            {
                desiredFileName = desiredFileName.Substring(0, 250 - C.DownloadPathStatic.Length);
            }

            // Remove weird chars from String:
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                // Invalid characters become spaces, and the next step removes every space, so both
                // vanish. For example, My Photo: 1 becomes MyPhoto1. This happens after the length
                // cut, so the final name can be shorter.
                desiredFileName = desiredFileName.Replace(c, ' ');
            }

            desiredFileName = desiredFileName.Replace(" ", "");

            var newfile = Path.Combine(C.DownloadPathStatic, desiredFileName + ".jpg");
            LocalPath = newfile;

            //if download dir is not available create it
            if (!Directory.Exists(C.DownloadPathStatic))
            {
                // The folder is created here so that it exists before SaveImageToDisk opens the
                // file.
                Directory.CreateDirectory(C.DownloadPathStatic);
            }
        }

        public event EventHandler DownloadComplete;

        public void InvokeDownloadComplete(EventArgs e)
        {
            if (DownloadComplete != null)
                DownloadComplete(this, e);
        }

        public override string ToString()
        {
            // This throws when BigImage is null. While the model is popped up, reading BigImage
            // can start loading the large image.
            return BigImage.UriSource.ToString();
        }
    }
}
