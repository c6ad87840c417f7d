using System;

namespace AbLiteRegistration.Logic
{
    public class KeyManagerCheck
    {
        /// <summary>
        /// A key is valid for an app when the values of its characters add up to a multiple of the
        /// app name's Quersumme.
        /// </summary>
        public static bool IsValid(string key, string appName)
        {
            if (String.IsNullOrEmpty(key) || String.IsNullOrEmpty(appName))
                return false;
            int sum = 0;
            foreach (char ch in key)
                sum += KeyManager.GetValueOfChar(ch);
            return sum > 0 && sum % KeyManager.GetQuersumme(appName) == 0;
        }
    }
}
