// Stands in for the FlickrNet library: the search options, photos and licences CCFinder reads.
using System;
using System.Collections.Generic;
using System.Xml;

namespace FlickrNet
{
    /// <summary>
    /// Flickr's licence numbers.
    /// </summary>
    public enum LicenseType
    {
        AllRightsReserved = 0,
        AttributionNoncommercialShareAlikeCC = 1,
        AttributionNoncommercialCC = 2,
        AttributionNoncommercialNoDerivativesCC = 3,
        AttributionCC = 4,
        AttributionShareAlikeCC = 5,
        AttributionNoDerivativesCC = 6,
        NoKnownCopyrightRestrictions = 7,
        UnitedStatesGovernmentWork = 8
    }

    /// <summary>
    /// Picture addresses a search asks for along with each photo.
    /// </summary>
    [Flags]
    public enum PhotoSearchExtras
    {
        SmallUrl = 1,
        MediumUrl = 2,
        LargeUrl = 4
    }

    public class PhotoSearchOptions
    {
        /// <summary>
        /// Comma-separated; a photo with any of them matches.
        /// </summary>
        public string Tags { get; set; }

        /// <summary>
        /// Only photos under one of these licences.
        /// </summary>
        public List<LicenseType> Licenses { get; } = new List<LicenseType>();

        /// <summary>
        /// Flickr allows at most 500.
        /// </summary>
        public int PerPage { get; set; }

        public PhotoSearchExtras Extras { get; set; }
    }

    public class PhotoCollection : List<Photo>
    {
    }

    /// <summary>
    /// One photo of a search reply; an address that was not asked for, or that Flickr lacks, is
    /// empty.
    /// </summary>
    public class Photo
    {
        public Photo(XmlElement photo)
        {
            PhotoId = photo.GetAttribute("id");
            Title = photo.GetAttribute("title");
            SmallUrl = photo.GetAttribute("url_s");
            MediumUrl = photo.GetAttribute("url_m");
            LargeUrl = photo.GetAttribute("url_l");
            WebUrl = "https://www.flickr.com/photos/" + photo.GetAttribute("owner") + "/" + PhotoId + "/";
        }

        public string PhotoId { get; private set; }
        public string Title { get; private set; }
        public string SmallUrl { get; private set; }
        public string MediumUrl { get; private set; }
        public string LargeUrl { get; private set; }

        /// <summary>
        /// The photo's page on Flickr.
        /// </summary>
        public string WebUrl { get; private set; }
    }

    /// <summary>
    /// The details flickr.photos.getInfo gives about one photo.
    /// </summary>
    public class PhotoInfo
    {
        public PhotoInfo(XmlElement photo)
        {
            PhotoId = photo.GetAttribute("id");
            Title = photo["title"].InnerText;
            Description = photo["description"].InnerText;
            int views;
            int.TryParse(photo.GetAttribute("views"), out views);
            ViewCount = views;
            License = (LicenseType)int.Parse(photo.GetAttribute("license"));
            OwnerUserName = photo["owner"].GetAttribute("username");
            OwnerUserId = photo["owner"].GetAttribute("nsid");
            WebUrl = photo.SelectSingleNode("urls/url[@type='photopage']")?.InnerText;
        }

        public string PhotoId { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public int ViewCount { get; private set; }
        public LicenseType License { get; private set; }
        public string OwnerUserName { get; private set; }
        public string OwnerUserId { get; private set; }
        public string WebUrl { get; private set; }
    }
}
