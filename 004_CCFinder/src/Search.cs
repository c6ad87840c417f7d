using System;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml;

namespace CCFinder {
    using FlickrNet;

    internal class FlickrSearch {
        public static Flickr flickr = new Flickr(C.S.fli_key);

        public event EventHandler StatusChanges;

        public void InvokeStatusChanges(EventArgs e) {
            // Copying the handler keeps a listener that unsubscribes after the null check from
            // causing a null call.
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
                // Retry once; a second failure asks the user whether to report it.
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
            // Reached only when both attempts failed, so callers must handle null.
            return null;
        }


        //searches only if the cleaned tags are at least 3 characters long
        public void search(string commaSeperatedTags, PhotoSearchOptions options) {
            options.Tags = commaSeperatedTags;
            var sb = new StringBuilder();
            var separateTags = commaSeperatedTags.Split(',');
            foreach (string s in separateTags) {
                // Only leading and trailing punctuation is stripped; inner characters such as in
                // "a.b" stay.
                string stripped = s.Trim(" .,;.!§$%&/()=#'+*<>|".ToCharArray());
                if (!string.IsNullOrEmpty(stripped)) {
                    sb.Append(stripped);
                    sb.Append(',');
                }
            }
            // The count includes the trailing comma, so "a" becomes "a," (2) and is rejected,
            // while "ab" becomes "ab," (3) and is searched.
            if (sb.Length < 3) {
                statusString = C.Language.GetEntry("TooShortOrInvalidText") + "," + commaSeperatedTags;
                // Marks empty input, because the message would otherwise end with a bare comma.
                if (commaSeperatedTags.Length == 0) {
                    statusString += "(" + C.Language.GetEntry("empty") + ")";
                }
                return;
            }
            // Drops the trailing comma; the check above guarantees at least three characters here.
            sb.Remove(sb.Length - 1, 1);
            statusString = C.Language.GetEntry("SearchingFor") + " " + "\"" + sb + "\"";
            try {
                flickr.PhotosSearch(options);
            } catch (WebException webException) {
                MessageBox.Show(C.Language.GetEntry("noInternetConnectionFound") + "," + webException.Message);
            } catch (XmlException) {
                try {
                    flickr.PhotosSearch(options);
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

        protected string statusString { get; set; }
    }
}
