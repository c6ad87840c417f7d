/*
 * Test subclass of AbApiCall whose element handlers keep the values of key, update-version and
 * text-message elements in public fields and echo them to the console. Null elements and blank or
 * whitespace-only values leave the fields unchanged.
 */
using System;
using System.Xml.Linq;

namespace CCFinder.Tests
{
    class TestApiCall : AbApiCall
    {
        public string TextMessageContent;
        public string KeyContent;
        public float VersionUpdateContent;

        protected override void HandleElementChangeApiKeyTo(XElement xml)
        {
            if (xml != null)
            {
                string value = xml.Value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    KeyContent = value;
                    Console.WriteLine("API-Key received:" + value);
                }
            }
        }

        protected override void HandleElementUpdateAvailableAt(XElement xml)
        {
            if (xml != null)
            {
                string value = xml.Value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // The en-US number format makes a dot the decimal separator, so "1.5" parses
                    // to 1.5 whatever the machine's culture is.
                    System.Globalization.NumberFormatInfo myInfo = new System.Globalization.CultureInfo("en-US").NumberFormat;
                    float version = 0;
                    if (float.TryParse(value, System.Globalization.NumberStyles.Float, myInfo,out version))
                    {
                        VersionUpdateContent = version;
                        Console.WriteLine("API-Key received:" + version);
                    }
                    else
                    {
                        // A non-blank value that does not parse, such as "abc", stores -1 here.
                        VersionUpdateContent = -1;
                    }
                }
            }
        }

        protected override void HandleElementTextMessage(System.Xml.Linq.XElement xml)
        {
            if (xml != null)
            {
                string value = xml.Value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    TextMessageContent = value;
                    Console.WriteLine("API-TextMessage received:" + value);
                }
            }
        }

        protected override void HandleElement(XElement xml)
        {
            // Prints the element name and value joined with no separator, e.g. "Foo" and "bar"
            // give "Foobar".
            Console.WriteLine(xml.Name + xml.Value);
        }

        /// <summary>
        /// Only delegates to the base defaults.
        /// </summary>
        public override void SetDefaultCallParameters()
        {
            base.SetDefaultCallParameters();
        }
    }
}
