// Stands in for the FlickrNet library: the two calls of Flickr's REST API that CCFinder makes.
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;

namespace FlickrNet
{
    /// <summary>
    /// Calls Flickr's REST API with an API key and reads its XML replies.
    /// </summary>
    public class Flickr
    {
        private const string RestUrl = "https://api.flickr.com/services/rest/";
        private readonly string apiKey;

        public Flickr(string apiKey)
        {
            this.apiKey = apiKey;
        }

        /// <summary>
        /// flickr.photos.search; one page of up to options.PerPage photos.
        /// </summary>
        public PhotoCollection PhotosSearch(PhotoSearchOptions options)
        {
            var extras = new List<string>();
            if ((options.Extras & PhotoSearchExtras.SmallUrl) != 0) extras.Add("url_s");
            if ((options.Extras & PhotoSearchExtras.MediumUrl) != 0) extras.Add("url_m");
            if ((options.Extras & PhotoSearchExtras.LargeUrl) != 0) extras.Add("url_l");
            var parameters = "&tags=" + Uri.EscapeDataString(options.Tags)
                + "&license=" + string.Join(",", options.Licenses.ConvertAll(l => (int)l))
                + "&extras=" + string.Join(",", extras)
                + "&per_page=" + options.PerPage;
            var photos = new PhotoCollection();
            foreach (XmlElement photo in Call("flickr.photos.search", parameters).SelectNodes("photos/photo"))
            {
                photos.Add(new Photo(photo));
            }
            return photos;
        }

        /// <summary>
        /// flickr.photos.getInfo: title, description, owner, licence and views of one photo.
        /// </summary>
        public PhotoInfo PhotosGetInfo(string photoId)
        {
            var reply = Call("flickr.photos.getInfo", "&photo_id=" + Uri.EscapeDataString(photoId));
            return new PhotoInfo((XmlElement)reply.SelectSingleNode("photo"));
        }

        /// <summary>
        /// Returns the &lt;rsp&gt; element of a successful reply. Network errors pass through as
        /// WebException, a malformed reply throws XmlException, and stat="fail" throws with
        /// Flickr's code and message.
        /// </summary>
        private XmlElement Call(string method, string parameters)
        {
            var doc = new XmlDocument();
            using (var client = new WebClient())
            using (var stream = client.OpenRead(RestUrl + "?method=" + method
                + "&api_key=" + Uri.EscapeDataString(apiKey) + parameters))
            {
                doc.Load(stream);
            }
            var rsp = doc.DocumentElement;
            if (rsp.GetAttribute("stat") != "ok")
            {
                var err = rsp["err"];
                throw new Exception("Flickr error " + err?.GetAttribute("code") + ": " + err?.GetAttribute("msg"));
            }
            return rsp;
        }
    }
}
