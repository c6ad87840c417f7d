using System;
using System.Linq;
using CalviRa;
using AbSettingsKeeper;
using System.Security.Principal;
using AbLiteRegistration.Logic;
using AlbeLix.Internet;


namespace AbLiteRegistration
{
    /// <summary>
    /// Tracks lite registration through a settings entry and several remote checks. Both
    /// constructors throw ApplicationException when language, settings, affiliate or app name is
    /// missing or empty.
    /// </summary>
    public class LiteRegistrationManager
    {
        public AbUserInfo UserInfo
        {
            get
            {
                // Loaded lazily from the user data file on first read. The helper always returns
                // an object, even when reading fails, so this getter never returns null.
                return _userInfo ?? (_userInfo = UserInfoHelper.SetAndReturnUserInfoFromObrotiaFolderFile());
            }
            set
            {
                // The value is not stored as given. The file contents fill its empty fields, an
                // empty, invalid or spam email is replaced from the file, and the merged result is
                // written back.
                _userInfo = UserInfoHelper.SetAndReturnUserInfoFromObrotiaFolderFile(value);
            }
        }
        

        LanguageInfo language = null;
        SettingsKeeper settingsKeeper = null;
        string appName = null;
        string affiliate = null;
        AbUserInfo _userInfo = null;

        /// <summary>
        /// App name comes from settingsKeeper.AppName. UserInfo is not loaded here; the user data
        /// file is first touched when UserInfo is read.
        /// </summary>
        public LiteRegistrationManager(LanguageInfo language, SettingsKeeper settingsKeeper, string affiliate)
        {

            if (language == null || language.Entries.Count == 0)
                throw new ApplicationException("lang parameter is null or has no entries!");

            if (settingsKeeper == null)
                throw new ApplicationException("settingKeeper parameter is null!");

            if (String.IsNullOrEmpty(affiliate))
                throw new ApplicationException("affiliate parameter is null or empty!");

            this.language = language;
            this.settingsKeeper = settingsKeeper;
            appName = this.settingsKeeper.AppName;
            this.affiliate = affiliate;

            if (String.IsNullOrEmpty(appName))
                throw new ApplicationException("appName parameter is null or empty!");

        }

        /// <summary>
        /// Unlike the other constructor, this one loads UserInfo at once, so it reads or creates
        /// the user data file.
        /// </summary>
        public LiteRegistrationManager(LanguageInfo language, SettingsKeeper settingsKeeper, string affiliate, string appName)
        {

            if (language == null || language.Entries.Count == 0)
                throw new ApplicationException("lang parameter is null or has no entries!");

            if (settingsKeeper == null)
                throw new ApplicationException("settingKeeper parameter is null!");

            if (String.IsNullOrEmpty(affiliate))
                throw new ApplicationException("affiliate parameter is null or empty!");

            if (String.IsNullOrEmpty(appName))
                throw new ApplicationException("appName parameter is null or empty!");

            this.language = language;
            this.settingsKeeper = settingsKeeper;
            this.appName = appName;
            this.affiliate = affiliate;
            // Going through the setter runs the helper a second time. That merges the file into
            // the object just loaded and writes the file again.
            UserInfo = UserInfoHelper.SetAndReturnUserInfoFromObrotiaFolderFile();
        }

        string _uniqueKey;
        public string UniqueKey
        {
            get
            {
                // A GUID is generated on first read and kept. Setting null or empty makes the next
                // read generate a new one.
                if (String.IsNullOrEmpty(_uniqueKey))
                    _uniqueKey = Guid.NewGuid().ToString();
                return _uniqueKey;
            }
                        
            set
            {
                _uniqueKey = value;
            }
        }


        /// <summary>
        /// The local settings flag is checked first, with no network access. Remote checks run only
        /// when requested, newsletter before activation database. A positive remote answer stores
        /// the flag, so later calls stay local.
        /// </summary>
        public bool IsRegistered(bool alsoCheckNewsletterMembershipFromAbUserInfoRegisteringInSettingsKeeperIfEmailInNewsletter = false, string usingNonDefaultEmail = null, bool alsoCheckDBforPreviousActivationClick = false)
        {
            SettingEntry set = settingsKeeper.GetEntry("abcore.literegistration.performed", "abcore");
            if(set != null && set.Value != null && set.Value.Equals("performed"))
                return true;


            // The stored email is used only when no email is passed. A passed empty string is kept
            // as it is.
            if (usingNonDefaultEmail == null && UserInfo != null && !String.IsNullOrEmpty(UserInfo.email))
                usingNonDefaultEmail = UserInfo.email;

            if (alsoCheckNewsletterMembershipFromAbUserInfoRegisteringInSettingsKeeperIfEmailInNewsletter)
            {
                if (IsRegisteredInNewsletter(usingNonDefaultEmail))
                {
                    // optionally do him the favor of registering in settingskeeper
                    DoRegisterInSettingsKeeper();
                    return true;
                }
            }

            if (alsoCheckDBforPreviousActivationClick)
            {
                if (CallCheckRegPhp(usingNonDefaultEmail, appName))
                {
                    // optionally do him the favor of registering in settingskeeper
                    DoRegisterInSettingsKeeper();
                    return true;
                }
            }

            return false;
        }

        [Obsolete("Only used in UnitTests so far as clicking the link activates the newsletter membership now serverside")]
        public bool RegisterForNewsletter(string email = null)
        {
            if (email == null)
                email = UserInfo.email;

            // The language URL has mail=true switched to mail=false, and %1 is the email
            // placeholder.
            string prepareNewsletterURL = language.GetEntry("AbCore.AbNewsletterAbo.Url").Replace("mail=true", "mail=false").Replace("%1", email);
            if (email.IsEmailValidRegex())
            {
                string ret = InternetTools.DownloadURL(prepareNewsletterURL);
                return !String.IsNullOrEmpty(ret);
            }
            else
                return false;
        }

        public bool UnRegisterNewsletter(string email = null)
        {
            if (email == null)
                email = UserInfo.email;

            string serviceURL = "https://registration-service.example/k/newsletterSubscribe.do?email=" + email + "&unsubscribe=true";
            // A request is sent only for an address that passes the regex. Any non-empty response
            // counts as success.
            if (email.IsEmailValidRegex())
            {
                string ret = InternetTools.DownloadURL(serviceURL);
                return !String.IsNullOrEmpty(ret);
            }
            else
                return false;
        }

        /// <summary>
        /// Success needs a non-empty response containing "isvalid". When a key is given, the
        /// response must also echo that key. An empty response returns false.
        /// </summary>
        public bool CallCheckRegPhp(string email, string appName, string key = null)
        {
            if (!email.IsEmailValid() || String.IsNullOrEmpty(appName))
                return false;
            else
            {
                string serviceURL = null;

                if (key == null)
                {
                    serviceURL = "https://www.registration-service.example/checkreg.php?cm=" + email + "&a=" + appName;
                }
                else
                {
                    serviceURL = "https://www.registration-service.example/checkreg.php?key=" + key + "&cm=" + email + "&a=" + appName;
                }

                string ret = InternetTools.DownloadURL(serviceURL);

                if (!String.IsNullOrEmpty(ret) && ret.Contains("isvalid") && (key == null || ret.Contains(key)))
                {
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Checks run in the order empty, format, spam, and only the first failing message is
        /// returned. An empty result means the address is acceptable.
        /// </summary>
        public string EmailInvalidFeedback(string email)
        {
            string fb = string.Empty;

            if (email == null || String.IsNullOrEmpty(email))
                fb = language.GetEntry("AbCore.AbNewsletterAbo.EmptyEmail");
            else if (!email.IsEmailValidRegex())
                fb = language.GetEntry("AbCore.AbNewsletterAbo.InvalidEmail");
            else if (email.IsEmailSpam())
                fb = language.GetEntry("AbCore.AbNewsletterAbo.SpamEmail");
            
            return fb;
        }

        public string EmailInfoFeedback(string email)
        {
            string fb = EmailInvalidFeedback(email);

            // The www check runs only when no other message was found. A null email always gets
            // the empty-email message, so StartsWith never sees null.
            if (String.IsNullOrEmpty(fb) && email.StartsWith("www."))
                fb = language.GetEntry("AbCore.AbNewsletterAbo.ShouldntStartWithWww");

            return fb;
        }

        public bool IsRegisteredInNewsletter(string email = null)
        {
            if (email == null && UserInfo != null && !String.IsNullOrEmpty(UserInfo.email))
                email = UserInfo.email;

            if (!email.IsEmailValid())
            {
                return false;
            }
            else
            {
                string serviceURL = "https://registration-service.example/k/api.do?action=isActive&email=" + email;
                string ret = InternetTools.DownloadURL(serviceURL);

                // Any response containing "true", in any case, counts as an active subscription.
                if (String.IsNullOrEmpty(ret))
                    return false;
                else
                    return ret.ToLower().Contains("true");
            }
        }

        /// <summary>
        /// Returns true wen registration was successful.
        /// 
        /// Do NOT cache the result but allways call this method to get the result.
        /// So the underlying functionality can be changed without breaking things.
        /// </summary>
        public bool Register(string registrationKey)
        {
            
            // The key is tried as entered, then upper-cased, so a lower-case entry of an
            // upper-case key is accepted.
            bool valid = KeyManagerCheck.IsValid(registrationKey, appName);

            if (!valid)
                valid = KeyManagerCheck.IsValid(registrationKey.ToUpper(), appName);

            if (valid)
                DoRegisterInSettingsKeeper();


            return valid;
        }

        public void DoRegisterInSettingsKeeper()
        {
            // IsRegistered compares this value with Equals, so it must stay exactly "performed".
            settingsKeeper.SetEntry("abcore.literegistration.performed", "abcore", "performed");
        }

        public void DoUnRegisterInSettingsKeeper()
        {
            settingsKeeper.RemoveEntry("abcore.literegistration.performed");
        }

        public string GetRegistrationURL()
        {
            // Parameters are passed in the order app name, culture name, affiliate.
            string url = language.GetEntryWithParameter("AbCore.AbLiteRegistrationGUI.ManualURL", new string[] { appName, language.LanguageCultureName, affiliate });
            return url;
        }

        #region SelrivikEmailCodeActivation

        public RegistrationCodeQualifier RequestRegistrationEmailWithActivationLink(AbUserInfo ui)
        {
            if (!ui.email.IsEmailValidRegex())
                return RegistrationCodeQualifier.InvalidEmailAdress;
            else
            {
                string url = "https://www.registration-service.example/register.php?mail=true&a={0}&l={1}&af={2}&cm={3}&cf={4}&cl={5}&k={6}&uid={7}&new=TRUE";
                // Reading UniqueKey here creates it if it has not been set yet.
                string finalUrl = string.Format(url, new string[] { appName, language.LanguageCultureName, affiliate, ui.email, ui.firstName, ui.lastName, UniqueKey, ui.abid });
                // Escaping happens after the values are inserted, so the reserved characters
                // EscapeUriString leaves alone (& = ?) are not escaped inside values.
                finalUrl = Uri.EscapeUriString(finalUrl);
                string ret = InternetTools.DownloadURL(finalUrl);

                if (ret != null)
                {
                    // "registered" is checked before "isvalid", so a response containing both
                    // counts as AlreadyRegistered. Responses under 2 characters are Invalid, and a
                    // null response is reported as NoInternetConnection.
                    if (ret.Contains("registered"))
                        return RegistrationCodeQualifier.AlreadyRegistered;
                    else if (ret.Length < 2)
                        return RegistrationCodeQualifier.Invalid;
                    else if (ret.Contains("isvalid"))
                        return RegistrationCodeQualifier.Valid;
                    else
                        return RegistrationCodeQualifier.Invalid;
                }
                else
                    return RegistrationCodeQualifier.NoInternetConnection;
            }
        }

        [Obsolete("Don't use in client apps, just for unit tests and the apptester")]
        public void ClickEmailLinkByCode(string email, string appname, string key)
        {
            string url = null;
            url = "https://www.registration-service.example/a.php?key=" + key + "&cm=" + email + "&a=" + appName;
            InternetTools.DownloadURL(url);

        }

        [Obsolete("Do not use anymore, is now done server side when the link in the mail is clicked")]
        public void RegisterAffiliateAndRegisterInNewsletter(AbUserInfo ui = null)
        {
            string url = "https://registration-service.example/k/regLiteAuto.do?mail=false&a=" + appName + "&l=" + language.LanguageCultureName + "&af=" + affiliate +
                "&cm=" + UserInfo.email + "&cf=" + UserInfo.firstName + "&cl=" + UserInfo.lastName;
            InternetTools.DownloadURL(url);
        }

        [Obsolete("Don't use in client apps, just for unit tests and the apptester")]
        public void DeleteClickedFromDb(string email)
        {
            string url = "https://registration-service.example/liteapi.php?command=remove&a=" + appName + "&l=" + language.LanguageCultureName + "&af=" + affiliate +
                "&cm=" + UserInfo.email + "&cf=" + UserInfo.firstName + "&cl=" + UserInfo.lastName;
            InternetTools.DownloadURL(url);

        }

        [Obsolete("Don't use in client apps, just for unit tests and the apptester")]
        public void DeleteOldDataFromDb()
        {
            string url = "https://registration-service.example/liteapi.php?remove=old&a=" + appName + "&l=" + language.LanguageCultureName + "&af=" + affiliate +
                "&cm=" + UserInfo.email + "&cf=" + UserInfo.firstName + "&cl=" + UserInfo.lastName;
            InternetTools.DownloadURL(url);
        }
    }



    #endregion

    /// <summary>
    /// Outcome of RequestRegistrationEmailWithActivationLink.
    /// </summary>
    public enum RegistrationCodeQualifier
    {
        Valid,
        Invalid,
        AlreadyRegistered,
        NoInternetConnection,
        InvalidEmailAdress,
    }
}
