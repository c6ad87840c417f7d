/*
 * Holds the state behind a photo search overview: the search text, the found photos, the images
 * currently shown and the selection, and raises property-change notifications and events for a
 * view to follow. SearchTriggered clears old state, runs a Search on a thread-pool thread and
 * raises PhotosFound; its handler stores the photos and sets the feedback label. CurrentImages
 * then builds linked ImageModel entries up to MaximumImages, which ShowMoreTriggered raises in
 * steps. Selection goes through PositionAnchoning, which keeps an anchor index and an outward
 * index into the shown list and selects every image between them. The most recently constructed
 * model is published through the static Instance property.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using AbSettingsKeeper;
using AbTranslateLib;
using System.Windows.Media.Imaging;
using FlickrNet;
using CCFinder.Utils;






// ReSharper disable once CheckNamespace

namespace CCFinder.Forms {
  public class OverviewModel : ViewModelBase {

    #region Events
    public event EventHandler<PositionEvent> ScrollViewShouldChangeVerticalOffsetTo;
    /// <summary>
    /// The handler is copied to a local before the null check, so a subscriber leaving between the
    /// check and the call cannot cause a null invocation.
    /// </summary>
    public void InvokeScrollViewShouldChangeVerticalOffsetTo(PositionEvent e) {
      EventHandler<PositionEvent> handler = ScrollViewShouldChangeVerticalOffsetTo;
      if (handler != null) handler(this, e);
    }

    public event EventHandler SearchWasReset;
    public void InvokeSearchWasReset(System.EventArgs e) {
      EventHandler handler = SearchWasReset;
      if (handler != null) handler(this, e);
    }

    public event EventHandler FocusTextBox;

    public void InvokeFocusTextBox(System.EventArgs e) {
      EventHandler handler = FocusTextBox;
      if (handler != null) handler(this, e);
    }

    public event EventHandler<NewPictureEventArgs> InvokeNewPicture;

    public void InvokeInvokeNewPicture(NewPictureEventArgs e) {
      EventHandler<NewPictureEventArgs> handler = InvokeNewPicture;
      if (handler != null) handler(this, e);
    }

    public event EventHandler<PhotosFoundEventArgs> PhotosFound;

    
    /// <summary>
    /// The constructor subscribes to this event, and SearchTriggered raises it from its worker
    /// thread, so handlers run on that thread and not on the thread that started the search.
    /// </summary>
    public void InvokePhotosFound(PhotosFoundEventArgs e) {
      EventHandler<PhotosFoundEventArgs> handler = PhotosFound;
      if (handler != null) handler(this, e);
    }

    public event EventHandler CloseWindow;
    public void InvokeCloseWindow(System.EventArgs e) {
      EventHandler handler = CloseWindow;
      if (handler != null) handler(this, e);
    }

    public event EventHandler ShowWindow;
    public void InvokeShowWindow(System.EventArgs e) {
      EventHandler handler = ShowWindow;
      if (handler != null) handler(this, e);
    }

    public class NewPictureEventArgs : System.EventArgs {
      public BitmapImage image;

      public NewPictureEventArgs(BitmapImage i) {
        image = i;
      }
    }
    #endregion

    /// <summary>
    /// Guards the constructor's check and assignment of _instance.
    /// </summary>
    public static object lockobject = new object();
    private static OverviewModel _instance = null;
    /// <summary>
    /// Starts when the type is first used: first tick after 1 s, then every 6 s. The 1 s delay
    /// ensures _startTimer is assigned before timerTick can dispose it.
    /// </summary>
    private static Timer _startTimer = new Timer(timerTick, null, 1000, 6000);
    /// <summary>
    /// Counted by timerTick, which disposes _startTimer on the third tick.
    /// </summary>
    private static int _startTimerTicks = 0;
    private Timer _updateCheckTimer;

    private int _maximumImages;
    /// <summary>
    /// MaximumImages as it stood at the last rebuild of _currentImages; CurrentImages only extends
    /// the list when MaximumImages has grown past it.
    /// </summary>
    private int _lastTimeMaximumImages;
    private ObservableList<ImageModel> _currentImages;
    private ObservableList<ImageModel> _selectedImages;
    private bool _progressBarExtendingListVisible;
    /// <summary>
    /// Static, so one flag serves every instance; timerTick writes the field directly, so no
    /// IsAfterFirstSecond notification is raised then.
    /// </summary>
    private static bool _isAfterFirstSecond;
    private PhotoCollection _photos;
    private string _feedbackLabel;
    private bool _progressBarVisible;
    private string _searchText;
    private bool _showMoreTriggeredActive;
    private PositionAnchoning _anchor;
    private static Translator _translatorDeEn;

    /// <summary>
    /// Raising CurrentImages makes bound views read the getter again, which is what extends the
    /// shown list.
    /// </summary>
    public int MaximumImages {
      get { return _maximumImages; }
      set {
        _maximumImages = value;
        InvokePropertyChanged("ProgressBarExtendingListVisible");
        InvokePropertyChanged("MaximumImages");
        InvokePropertyChanged("CurrentImages");
      }
    }

    /// <summary>
    /// Builds or extends a chain of ImageModels whose PreviousImage and NextImage link neighbours.
    /// With 300 photos and MaximumImages 61, the first read loops counter 0 to 61 and breaks at 62,
    /// so 62 images are added. After MaximumImages becomes 251, the next read starts from counter
    /// 61, takes _currentImages[61] as previous and continues up to index 251.
    /// </summary>
    public ObservableList<ImageModel> CurrentImages {
      get {
        if (_currentImages == null || _currentImages.Count == 0 || _lastTimeMaximumImages < MaximumImages) {
          ImageModel previous = null;
          ImageModel next = null;
          ImageModel current = null;
          int counter = 0;
          if (_currentImages == null || _currentImages.Count == 0) { // Wenn das erste Mal aufgerufen wird, müssen keine vorhanden Images raussortiert werden!
            _currentImages = new ObservableList<ImageModel>();
          } else { // Wenn bereits Bilder vorhanden sind, können diese übersprungen werden!
            counter = _lastTimeMaximumImages;
            previous = _currentImages[counter]; // letztes von vorher
            current = new ImageModel(Photos[counter + 1], counter + 1, this);
            counter++;
          }
          if (Photos != null && Photos.Count != 0) {
            for (; counter < Photos.Count; counter++) {
              if (counter > MaximumImages) {
                break;
              }
              if (counter != Photos.Count - 1) {
                next = new ImageModel(Photos[counter + 1], counter + 1, this);
              }
              if (current == null) {
                current = new ImageModel(Photos[counter], counter, this);
              }
              current.PreviousImage = previous;
              current.NextImage = next;
              _currentImages.Add(current);
              previous = current;
              current = next;
            }
          }
          _lastTimeMaximumImages = MaximumImages;
        }
        // Every read wraps the stored list in a new ObservableList and keeps that copy, so each
        // read returns a different list instance.
        _currentImages = new ObservableList<ImageModel>(_currentImages);
        
        return _currentImages;
      }
      // Assigning null or an empty list makes the next read rebuild from index 0.
      set {
        _currentImages = value;
        InvokePropertyChanged("CurrentImages");
      }
    }

    /// <summary>
    /// Created on first read; the ListChangedEvent hook raises SelectedImages and IsOneItemSelected
    /// notifications on every change.
    /// </summary>
    public ObservableList<ImageModel> SelectedImages {
      get {
        if (_selectedImages == null) {
          _selectedImages = new ObservableList<ImageModel>();
          _selectedImages.ListChangedEvent += _selectedImages_ListChangedEvent;
        }
        return _selectedImages;
      }
    }

    void _selectedImages_ListChangedEvent(object sender, EventArgs e) {
      InvokePropertyChanged("SelectedImages");
      InvokePropertyChanged("IsOneItemSelected");
    }

    public bool ProgressBarExtendingListVisible {
      get { return _progressBarExtendingListVisible; }
      set {
        _progressBarExtendingListVisible = value;
        InvokePropertyChanged("ProgressBarExtendingListVisible");
      }
    }

    public bool IsAfterFirstSecond {
      get { return _isAfterFirstSecond; }
      set {
        _isAfterFirstSecond = value;
        InvokePropertyChanged("IsAfterFirstSecond");
        InvokePropertyChanged("IsItemsSelected");
      }
    }


    /// <summary>
    /// Stays false until the static timer's first tick has set _isAfterFirstSecond.
    /// </summary>
    public bool IsItemsSelected {
      get { return SelectedImages.Count > 0 && IsAfterFirstSecond; }
    }

    public bool IsOneItemSelected {
      get { return SelectedImages.Count == 1; }
    }

    public bool IsItemsFound {
      get { return CurrentImages.Count > 0; }
    }

    /// <summary>
    /// Raises every property that depends on the photos; NewSearchVisible is raised through
    /// C.Instance, not through this model.
    /// </summary>
    public PhotoCollection Photos {
      get { return _photos; }
      set {
        _photos = value;
        InvokePropertyChanged("Photos");
        InvokePropertyChanged("CurrentImages");
        C.Instance.InvokePropertyChanged("NewSearchVisible");
        InvokePropertyChanged("SelectedImages");
        InvokePropertyChanged("IsItemsFound");
        InvokePropertyChanged("IsOneItemSelected");
        InvokePropertyChanged("IsItemsSelected");
        InvokePropertyChanged("IsFewResults");
      }
    }

    /// <summary>
    /// False when Photos is null; true for 0 to 7 photos.
    /// </summary>
    public bool IsFewResults {
      get {
        return Photos != null && Photos.Count < 8;
      }
    }
    
    /// <summary>
    /// Not held in a field: read and written through C.Sk under the key NonCommercial, with true
    /// passed to the read.
    /// </summary>
    public bool CheckBoxNonCommercialChecked {
      get {
        return C.Sk.GetValue("NonCommercial", true);
      }
      set {
        C.Sk.SetEntry("NonCommercial", value);
        InvokePropertyChanged("CheckBoxNonCommercialChecked");
      }
    }

    public bool CheckBoxUnchangedChecked {
      get {
        return C.Sk.GetValue("Unchanged", true);
      }
      set {
        C.Sk.SetEntry("Unchanged", value);
        InvokePropertyChanged("CheckBoxUnchangedChecked");
      }
    }

    /// <summary>
    /// Kept in C.Sk as an int under Mode and cast back to SearchPictureModes on read.
    /// </summary>
    public SearchPictureModes Mode {
      get {
        return (SearchPictureModes)C.Sk.GetValue("Mode", 1);
      }
      set {
        C.Sk.SetEntry("Mode", (int)value);
        InvokePropertyChanged("Mode");
      }
    }

    /// <summary>
    /// A null, empty or whitespace value falls back to C.L.MitKommasTrennen, so assigning an empty
    /// string restores that text.
    /// </summary>
    public string FeedbackLabel {
      get {
        if (string.IsNullOrWhiteSpace(_feedbackLabel)) {
          return C.L.MitKommasTrennen;
        }
        return _feedbackLabel;
      }
      set {
        _feedbackLabel = value;
        InvokePropertyChanged("FeedbackLabel");
      }
    }

    /// <summary>
    /// The SearchText setter does not raise this; SearchTriggered and the Photos setter raise it.
    /// </summary>
    public bool NewSearchVisible {
      get {
        return SearchText.Length != 0; 
      }
    }

    public bool ProgressBarVisible {
      get { return _progressBarVisible; }
      set {
        _progressBarVisible = value;
        InvokePropertyChanged("ProgressBarVisible");
      }
    }

    public string SearchText {
      get { return _searchText; }
      set {
        _searchText = value;
        InvokePropertyChanged("SearchText");
      }
    }

    public bool ShowMoreTriggeredActive {
      get { return _showMoreTriggeredActive; }
      set {
        _showMoreTriggeredActive = value;
        InvokePropertyChanged("ShowMoreTriggeredActive");
      }
    }

    /// <summary>
    /// Set false by SearchTriggered and true again by the PhotosFound handler.
    /// </summary>
    public bool IsSearchButtonEnabled {
      get { return _isSearchButtonEnabled; }
      set {
        _isSearchButtonEnabled = value;
        InvokePropertyChanged("IsSearchButtonEnabled");
      }
    }

    private Search activeSearch = null;
    private bool _isSearchButtonEnabled = true;

    /// <summary>
    /// A second construction only logs a warning and replaces _instance. Setting MaximumImages to
    /// 61 here gives the first view its initial window.
    /// </summary>
    public OverviewModel() {
        lock (lockobject) {
          if (_instance != null) {
            G.log("[WARN] Creating second instance of OverviewModel");
          }
          this.PhotosFound += OverviewModel_PhotosFound;
          _instance = this;
          
          this.MaximumImages = 61;
          // One-shot: the vendor call runs once, 1 s after the model is built.
          _updateCheckTimer = new Timer(updateCheckTimerTick, null, 1000, Timeout.Infinite);
        }
      }

    public static OverviewModel Instance {
      get { return _instance; }
    }

    /// <summary>
    /// Hides the progress bar and re-enables the search button even when no collection came back;
    /// only a non-null collection updates the label and Photos, and the main window animates only
    /// when at least one photo was found.
    /// </summary>
    private void OverviewModel_PhotosFound(object sender, PhotosFoundEventArgs e) {
      
      
      
        
      
      ProgressBarVisible = false;
      IsSearchButtonEnabled = true;
      if (e.photos != null) {

        




        FeedbackLabel = String.Format(C.Language.GetEntry("FoundXPictures"), e.photos.Count);
        Photos = e.photos;
        if (Photos.Count > 0 && MainWindow.Handle != null) {
          MainWindow.Handle.AnimateBig();  
        }
      }
    }

    /// <summary>
    /// SearchReset runs first so old photos and selection are gone before the busy state is shown.
    /// An empty or whitespace search keeps the Search object's own searchString.
    /// </summary>
    public void SearchTriggered(string search = "") {
      SearchReset();
      FeedbackLabel = C.Language.GetEntry("SearchingFor");
      IsSearchButtonEnabled = false;
      ProgressBarVisible = true;
      if(Photos != null) {
        Photos.Clear();
      }

      MaximumImages = 61;
      
      InvokePropertyChanged("NewSearchVisible");
      // perform blocks only this worker; its result reaches the model through PhotosFound.
      ThreadPool.QueueUserWorkItem(_ => {
        activeSearch = new Search(this);
        if (!String.IsNullOrWhiteSpace(search)) {
          activeSearch.searchString = search;
        }
        activeSearch.perform();
        InvokePhotosFound(new PhotosFoundEventArgs(activeSearch.photos));
      });
    }

    /// <summary>
    /// Each accepted call raises MaximumImages one step. With 300 photos: 61 &lt; 299 gives 251,
    /// then 251 &lt; 299 gives 500, then 500 &lt; 299 stops further calls.
    /// </summary>
    public void ShowMoreTriggered() {

      // ShowMoreTriggeredActive blocks re-entry for about 2.5 s. Nothing happens once no photo
      // lies beyond index MaximumImages.
      if (Photos != null && !ShowMoreTriggeredActive && MaximumImages < Photos.Count - 1) {
        ShowMoreTriggeredActive = true;
        ThreadPool.QueueUserWorkItem(_ => {
          Thread.Sleep(1000);
          C.DoEvents();
          // Anything below 251 jumps to 251, and anything from 251 up becomes 500, so at most
          // indices 0 to 500 are ever shown.
          MaximumImages = MaximumImages < 251 ? 251 : 500;
          Thread.Sleep(1500);
          C.DoEvents();
          ShowMoreTriggeredActive = false;
        });
      }
    }

    /// <summary>
    /// Selection is cleared before CurrentImages is set to null, so the next CurrentImages read
    /// rebuilds from index 0.
    /// </summary>
    public void SearchReset() {
      Photos = null;
      FeedbackLabel = Language.Instance.MitKommasTrennen;
      SelectedImages.Clear();
      CurrentImages = null;
      Photos = null;
      InvokeSearchWasReset(EventArgs.Empty);
      C.Speichertrick();
      if (MainWindow.Handle != null) {
        MainWindow.Handle.AnimateNewSearch();  
      }
    }

    /// <summary>
    /// Iterates a copy, so the loop stays valid if clearing IsSelected changes SelectedImages.
    /// </summary>
    public void DeselectCursors() {
      // kopie liste
      List<ImageModel> kopie = new List<ImageModel>();
      kopie.AddRange(SelectedImages);
      foreach (ImageModel i in kopie) {
        i.IsSelected = false;
      }
    }

    public PositionAnchoning Anchor {
      get {
        return _anchor;
      }
      set {
        _anchor = value;
        InvokePropertyChanged("Anchor");
      }
    }
    /// <summary>
    /// SingleShifting true moves the anchor along with the outward end, so exactly one image ends
    /// up selected.
    /// </summary>
    public void SelectShiftHorizonallyByOne(bool right) {
      if (Anchor != null) {
        Anchor.Shift(1, right, true);
      }
    }
    public void SelectShiftVerticallyByOne(bool down, int numberOfItemsPerRow) {
      if (Anchor != null) {
        Anchor.Shift(numberOfItemsPerRow, down, true);
      }
    }
    public void SelectRangeWhenClickedOn(ImageModel image) {
      if (Anchor != null) {
        Anchor.SelectOuterRanges(image.Position);
      }
    }
    /// <summary>
    /// SingleShifting false leaves the anchor in place, so the selected range grows or shrinks by a
    /// row.
    /// </summary>
    public void ChangeSelectedRangeUp(int breite) {
      if (Anchor != null) {
        Anchor.Shift(breite, false, false);
      }
    }
    public void ChangeSelectedRangeDown(int breite) {
      if (Anchor != null) {
        Anchor.Shift(breite, true, false);
      }
    }
    public void ChangeSelectedRangeRight() {
      if (Anchor != null) {
        Anchor.Shift(1, true, false);
      }
    }
    public void ChangeSelectedRangeLeft() {
      if (Anchor != null) {
        Anchor.Shift(1, false, false);
      }
    }
    /// <summary>
    /// The anchor's constructor already raised its scroll event before this model subscribed, so
    /// the scroll request is raised here explicitly. IsSelected is toggled, so clicking a selected
    /// image deselects it.
    /// </summary>
    public void SelectByClick(ImageModel image) {

      Anchor = new PositionAnchoning(image.Position, CurrentImages);
      Anchor.ScrollViewShouldChangeVerticalOffsetTo += Anchor_ScrollViewShouldChangeVerticalOffsetTo;
      
      
      image.IsSelected = !image.IsSelected;
      InvokeScrollViewShouldChangeVerticalOffsetTo(new PositionEvent(Anchor.MiddleAnchor));

    }

    void Anchor_ScrollViewShouldChangeVerticalOffsetTo(object sender, PositionEvent e) {
      InvokeScrollViewShouldChangeVerticalOffsetTo(e);
    }


    /// <summary>
    /// With one image selected, clicking it again toggles it off, and clicking another deselects
    /// the old one first. Before the first timer tick IsItemsSelected is false, so several selected
    /// images are not cleared.
    /// </summary>
    public void ToggleSelectionByClick(ImageModel image) {
      if (IsOneItemSelected) {
        if (SelectedImages[0] == image) {
          SelectByClick(image);
        } else {
          SelectedImages[0].IsSelected = !SelectedImages[0].IsSelected;
          SelectByClick(image);
        }
      } else if (IsItemsSelected) {
        DeselectCursors();
        SelectByClick(image);
      } else
        SelectByClick(image);
    }

    /// <summary>
    /// Passes Count, one past the last index; SelectOuterRanges does not clamp it.
    /// </summary>
    public void SelectToEnd() {
      if (Anchor != null) {
        Anchor.SelectOuterRanges(CurrentImages.Count);
      }
    }
    /// <summary>
    /// Integer division rounds the outward index down to its row start: breite 5 and OutwardPoint
    /// 13 give 13/5*5 = 10.
    /// </summary>
    public void SelectToLeftBorder(int breite) {
      if (Anchor != null) {
        int pos = Anchor.OutwardPoint/breite*breite;
        if (pos < 0) {
          pos = 0;
        }
        Anchor.SelectOuterRanges(pos);
      }
    }

    public void SelectToTop() {
      if (Anchor != null) {
        Anchor.SelectOuterRanges(0);
      }



    }
    /// <summary>
    /// Goes to the row's last index: breite 5 and OutwardPoint 13 give 10 + 5 - 1 = 14, limited to
    /// CurrentImages.Count.
    /// </summary>
    public void SelectToRightBorder(int breite) {
      if (Anchor != null) {
        int pos = Anchor.OutwardPoint/breite*breite + breite - 1;
        if (pos > CurrentImages.Count) {
          pos = CurrentImages.Count;
        }
        Anchor.SelectOuterRanges(pos);
      }
    }
    public void SelectFirstImage() {
      if (CurrentImages != null && CurrentImages.Count > 0) {
        SelectByClick(CurrentImages[0]);
        InvokePropertyChanged("IsItemsSelected");
      }
    }

    #region Translator
    /// <summary>
    /// Created on first access; timerTick's first tick makes that access.
    /// </summary>
    public static Translator TranslatorDeEn {
      get {
        return _translatorDeEn ?? (_translatorDeEn = new Translator());
      }
    }

    /// <summary>
    /// Runs on timer threads. Every tick sets _isAfterFirstSecond, but only tick 1 does work: it
    /// translates a fixed word and logs the results joined by ", ". Exceptions are caught and
    /// logged, so none escape the callback.
    /// </summary>
    private static void timerTick(Object state) {
      
      _startTimerTicks++;
      _isAfterFirstSecond = true;
      if (_startTimerTicks == 3) {
        _startTimer.Dispose();
      }
      switch (_startTimerTicks) {
        case 1:

          // Tick 1: Translation
          try {
            

            List<string> translation = TranslatorDeEn.TranslateDe2En("beispiel");
            var builder = new System.Text.StringBuilder();
            if (translation != null) {
              foreach (string s in translation) {
                builder.AppendFormat("{0}, ", s);
              }
            }
            string formatted = builder.ToString();
            if (!String.IsNullOrWhiteSpace(formatted)) {
              // A non-blank result always ends with ", ", so Remove strips that last separator:
              // "a, b, " becomes "a, b".
              G.log("Translation Initialized, translating beispiel to " + formatted.Remove(formatted.Length - 2));
            }
          } catch (Exception e) {
            G.log("Exception while initializing translation");
            G.log(e);
          }
          break;
      }
    }

    /// <summary>
    /// Queues the check so the timer callback returns at once.
    /// </summary>
    private void updateCheckTimerTick(Object state) {
      ThreadPool.QueueUserWorkItem(_ => {
        C.CheckForUpdatesStatic(false, false);
      });
    }
    #endregion
  }

  public class PhotosFoundEventArgs : System.EventArgs {
    public PhotoCollection photos;
    public PhotosFoundEventArgs(PhotoCollection p) {
      photos = p;
    }
  }

  /// <summary>
  /// MiddleAnchor is the fixed end of a selection and OutwardPoint the moving end, and either may
  /// be the larger. Left and Right give the smaller and larger, and every OutwardPoint assignment
  /// raises the scroll event.
  /// </summary>
  public class PositionAnchoning {

    public int MiddleAnchor;
    private int _outwardPoint;
    private ObservableList<ImageModel> list;

    public event EventHandler<PositionEvent> ScrollViewShouldChangeVerticalOffsetTo;
    public void InvokeScrollViewShouldChangeVerticalOffsetTo(PositionEvent e) {
      EventHandler<PositionEvent> handler = ScrollViewShouldChangeVerticalOffsetTo;
      if (handler != null) handler(this, e);
    }

    /// <summary>
    /// OutwardPoint is set through its property, so its event fires before any subscriber can
    /// attach.
    /// </summary>
    public PositionAnchoning(int middle, ObservableList<ImageModel> currentImages) {
      list = currentImages;
      MiddleAnchor = middle;
      OutwardPoint = middle;
    }

    /// <summary>
    /// The setter moves whichever end is currently the left one: with MiddleAnchor 5 and
    /// OutwardPoint 9, setting Left to 2 moves MiddleAnchor. When both are equal, OutwardPoint
    /// moves.
    /// </summary>
    public int Left {
      get {
        if (MiddleAnchor < OutwardPoint) {
          return MiddleAnchor;
        } else {
          return OutwardPoint;
        }
      }
      set {
        if (MiddleAnchor < OutwardPoint) {
          MiddleAnchor = value;
        } else {
          OutwardPoint = value;
        }
      }
    }
    /// <summary>
    /// Mirrors Left: moves the larger end, or OutwardPoint when both are equal.
    /// </summary>
    public int Right {
      get {
        if (MiddleAnchor > OutwardPoint) {
          return MiddleAnchor;
        } else {
          return OutwardPoint;
        }
      }
      set {
        if (MiddleAnchor > OutwardPoint) {
          MiddleAnchor = value;
        } else {
          OutwardPoint = value;
        }
      }
    }

    public int OutwardPoint {
      get { return _outwardPoint; }
      set {
        _outwardPoint = value;

        InvokeScrollViewShouldChangeVerticalOffsetTo(new PositionEvent(_outwardPoint));
      }
    }

    /// <summary>
    /// Inclusive at both ends, whichever end is larger.
    /// </summary>
    private bool IsPositionBetweenMiddleAndOutwardPoint(int position) {
      if (MiddleAnchor > OutwardPoint)
        return position >= OutwardPoint && position <= MiddleAnchor;
      else
        return position >= MiddleAnchor && position <= OutwardPoint;
    }
    /// <summary>
    /// Moves the outward end by one item, or by a row when by is the row width. Clamping to 0 or
    /// the last index skips both the anchor update and the reselection.
    /// </summary>
    public void Shift(int by, bool directionDown, bool SingleShifting) {

      // Every assignment raises the scroll event, so a clamped move raises it twice: with 10
      // items, OutwardPoint 8 and by 5, it goes to 13 and then to 9.
      if (directionDown) {
        OutwardPoint += by;
      } else {
        OutwardPoint -= by;
      }
      if (OutwardPoint < 0) {
        OutwardPoint = 0;
      } else if (OutwardPoint >= list.Count) {
        OutwardPoint = list.Count - 1;
      } else {
        if (SingleShifting) {
          MiddleAnchor = OutwardPoint;
        }

        SelectAllBetweenMiddleAndOutwardPoints();
      }


    }

    /// <summary>
    /// A position at or before Left moves the left end, one at or after Right moves the right end,
    /// and one inside moves OutwardPoint. With MiddleAnchor 4 and OutwardPoint 7, position 2 gives
    /// range 2 to 7 and position 5 gives 4 to 5. The position is not clamped.
    /// </summary>
    public void SelectOuterRanges(int position) {

      if (position <= Left) {
        Left = position;
      } else if (position >= Right) {
        Right = position;
      } else {
        OutwardPoint = position;
      }
      SelectAllBetweenMiddleAndOutwardPoints();
    }

    /// <summary>
    /// Visits every image, so anything outside the range is deselected as well.
    /// </summary>
    private void SelectAllBetweenMiddleAndOutwardPoints() {
      foreach (ImageModel bild in list) {
        bild.IsSelected = IsPositionBetweenMiddleAndOutwardPoint(bild.Position);
      }
    }
  }
}
