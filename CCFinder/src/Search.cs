/*
 * Builds a Flickr photo search from the model's search text and licence choices, runs it, and
 * reports progress through the model's FeedbackLabel. The constructor copies the text and
 * subscribes a handler that pushes statusString to the model whenever StatusChanges fires. perform
 * fills the licence list and hands the options to search, which cleans the tags, rejects short
 * input, sets the status and stores the results in photos. DetailsAbout uses the shared static
 * client on its own to fetch one photo's info. Both Flickr paths retry once after some failures
 * and otherwise ask the user whether to report a bug.
 */
using System;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml;
using CCFinder.Forms;

namespace CCFinder {
    using FlickrNet;

    internal class Search {
        /// <summary>
        /// One client, built from C.Flickr_key, is shared by every instance and by the static
        /// DetailsAbout.
        /// </summary>
        public static Flickr flickr = new Flickr(C.Flickr_key);

        private readonly OverviewModel model;
        public string searchString;
        /// <summary>
        /// Left unchanged when the input is rejected or the Flickr calls fail, so it can be null or
        /// hold an earlier result.
        /// </summary>
        public PhotoCollection photos;

        /// <summary>
        ///     searches the model's SearchText and shows the status as its FeedbackLabel
        /// </summary>
        public Search(OverviewModel model) {
            this.model = model;
            // A null text becomes empty so search can split it; empty input then ends as too
            // short.
            searchString = model.SearchText ?? String.Empty;
            // The handler reads statusString when the event fires, so search sets the status
            // before invoking it.
            StatusChanges += (sender, e) => model.FeedbackLabel = statusString;
        }

        /// <summary>
        ///     searches searchString under the licences that the model's mode and check boxes allow
        /// </summary>
        public void perform() {
            var options = new PhotoSearchOptions();
            // 500, the most Flickr sends at once, is where ShowMoreTriggered stops.
            options.PerPage = 500;
            options.Extras = PhotoSearchExtras.SmallUrl | PhotoSearchExtras.MediumUrl | PhotoSearchExtras.LargeUrl;
            // These two licences are always included, so FreePictures mode searches only them.
            options.Licenses.Add(LicenseType.NoKnownCopyrightRestrictions);
            options.Licenses.Add(LicenseType.UnitedStatesGovernmentWork);
            if (model.Mode != SearchPictureModes.FreePictures) {
                // NoUse turns both flags on whatever the check boxes say, adding every CC licence
                // plus AllRightsReserved. With only the non-commercial box checked, the list is
                // the two base licences, Attribution, ShareAlike and both non-commercial ones.
                bool every = model.Mode == SearchPictureModes.NoUse;
                bool nonCommercial = every || model.CheckBoxNonCommercialChecked;
                bool unchanged = every || model.CheckBoxUnchangedChecked;
                options.Licenses.Add(LicenseType.AttributionCC);
                options.Licenses.Add(LicenseType.AttributionShareAlikeCC);
                if (nonCommercial) {
                    options.Licenses.Add(LicenseType.AttributionNoncommercialCC);
                    options.Licenses.Add(LicenseType.AttributionNoncommercialShareAlikeCC);
                }
                if (unchanged) {
                    options.Licenses.Add(LicenseType.AttributionNoDerivativesCC);
                }
                // The non-commercial no-derivatives licence needs both permissions.
                if (nonCommercial && unchanged) {
                    options.Licenses.Add(LicenseType.AttributionNoncommercialNoDerivativesCC);
                }
                if (every) {
                    options.Licenses.Add(LicenseType.AllRightsReserved);
                }
            }
            search(searchString, options);
        }

        public event EventHandler StatusChanges;

        public void InvokeStatusChanges(EventArgs e) {
            // Copying to a local keeps the null check valid if a handler unsubscribes before the
            // call.
            var handler = StatusChanges;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        ///     fetches the details about a photo, such as its author
        /// </summary>
        public static PhotoInfo DetailsAbout(string photoId) {
            try {
                return flickr.PhotosGetInfo(photoId);
            } catch (Exception) {
                // Any exception gets one retry; if that fails too, the method falls through and
                // returns null, so callers must handle null.
                try {
                    return flickr.PhotosGetInfo(photoId);
                } catch (Exception ex) {
                    MessageBoxResult result =
                        MessageBox.Show(C.L.ErrorWithFlickrApiTryedAgainDidntWorkSendBugQuestion,
                                        C.S.AppName,
                                        MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes) {
                        C.ReportBug(ex);
                    }
                }
            }
            return null;
        }


        //searches only if the cleaned tags are at least 3 characters long
        public void search(string commaSeperatedTags, PhotoSearchOptions options) {
            // Flickr gets the raw text; the cleaned version is used only for the length check and
            // the status.
            options.Tags = commaSeperatedTags;
            var sb = new StringBuilder();
            var separateTags = commaSeperatedTags.Split(',');
            foreach (string s in separateTags) {
                // Characters are trimmed only from each piece's ends, so " #cat! " becomes "cat"
                // but inner symbols stay.
                string stripped = s.Trim(" .,;.!§$%&/()=#'+*<>|".ToCharArray());
                if (!string.IsNullOrEmpty(stripped)) {
                    sb.Append(stripped);
                    sb.Append(',');
                }
            }
            // The count includes the trailing comma, so "ab" becomes "ab," (3) and is rejected,
            // while "abc" becomes "abc," (4) and is searched.
            if (sb.Length < 4) {
                statusString = C.Language.GetEntry("TooShortOrInvalidText") + "," + commaSeperatedTags;
                if (commaSeperatedTags.Length == 0) {
                    statusString += "(" + C.Language.GetEntry("empty") + ")";
                }
                InvokeStatusChanges(EventArgs.Empty);
                return;
            }
            // Drops the trailing comma before showing the tags.
            sb.Remove(sb.Length - 1, 1);
            statusString = C.Language.GetEntry("SearchingFor") + " " + "\"" + sb + "\"";
            InvokeStatusChanges(EventArgs.Empty);
            try {
                photos = flickr.PhotosSearch(options);
            } catch (WebException webException) {
                MessageBox.Show(C.Language.GetEntry("noInternetConnectionFound") + "," + webException.Message);
            } catch (XmlException) {
                try {
                    photos = flickr.PhotosSearch(options);
                } catch (Exception ex) {
                    MessageBoxResult result =
                        MessageBox.Show(C.L.ErrorWithFlickrApiTryedAgainDidntWorkSendBugQuestion,
                                        C.S.AppName,
                                        MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes) {
                        C.ReportBug(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Read by the handler added in the constructor.
        /// </summary>
        protected string statusString { get; set; }
    }
}
