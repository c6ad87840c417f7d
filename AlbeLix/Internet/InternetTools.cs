using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace AlbeLix.Internet
{
    public static class InternetTools
    {
        /// <summary>
        /// Each domain matches itself and any subdomain of it. "x.yopmail.com" matches,
        /// "notyopmail.com" does not.
        /// </summary>
        private static readonly string[] spamDomains = { "mailinator.com", "trashmail.com", "10minutemail.com", "guerrillamail.com", "yopmail.com", "wegwerfmail.de", "spambog.com", "sharklasers.com" };

        /// <summary>
        /// The body of the reply, or null when it can't be had.
        /// </summary>
        public static string DownloadURL(string url)
        {
            // Any failure (bad URL, network or HTTP error) gives null, so callers cannot tell
            // these failures apart.
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    return client.DownloadString(url);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool IsEmailValidRegex(this string email)
        {
            return email != null && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[a-zA-Z]{2,}$");
        }

        public static bool IsEmailSpam(this string email)
        {
            if (email == null || !email.Contains("@"))
                return false;
            // Everything after the last '@' is lowercased, so "Mailinator.COM" still matches.
            string domain = email.Trim().Substring(email.Trim().LastIndexOf('@') + 1).ToLower();
            return spamDomains.Any(d => domain == d || domain.EndsWith("." + d));
        }

        public static bool IsEmailValid(this string email)
        {
            return IsEmailValidRegex(email) && !IsEmailSpam(email);
        }
    }
}
