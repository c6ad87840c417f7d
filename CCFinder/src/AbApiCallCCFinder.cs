/*
 * Extends AbApi.AbApiCall so each call sends C.Flickr_key as the "flickrkey" parameter when it is
 * set, and a command named ChangeApiKeyTo in Commands replaces that key for later calls. Both
 * overrides do their own step first and then run the base implementation.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Linq;
using AbSettings;


namespace CCFinder
{
    public class AbApiCallCCFinder : AbApi.AbApiCall
    {
        public override void AddDefaultCallParameters()
        {
            // A blank or whitespace-only key is left out rather than sent empty.
            if (!string.IsNullOrWhiteSpace(C.Flickr_key))
            {
                data.Add("flickrkey", C.Flickr_key);
            }            

            base.AddDefaultCallParameters();
        }

        protected override void HandleCommands()
        {
            foreach (var cmd in Commands)
            {
                if (cmd.Name == "ChangeApiKeyTo")
                {
                    HandleElementChangeApiKeyTo(cmd);
                }
            }

            base.HandleCommands();
        }

        protected virtual void HandleElementChangeApiKeyTo(XElement xml)
        {
            if (xml == null)
            {
                return;
            }

            // A null element or blank text leaves the current key unchanged.
            string value = xml.Value;
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            G.log("Replacing key");
            C.Flickr_key = value;
            G.log("Key replaced");
        }
    }

}
