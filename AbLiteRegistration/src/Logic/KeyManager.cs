using System;

namespace AbLiteRegistration.Logic
{
    public class KeyManager
    {

        /// <summary>
        /// Sums each character's offset from 'A' (65). Totals under 10, including negative ones,
        /// become 50. For example, "AB" gives 0+1=1, so the result is 50.
        /// </summary>
        public static int GetQuersumme(string s)
        {
            int sum = 0;
            for (int i = 0; i < s.Length; i++)
            {
                int d = s[i] - 65;
                sum += d;
            }
            if (sum < 10)
                sum = 50;
            return sum;
        }

        /// <summary>
        /// For example, 'C' gives (67-65)*4=8 and '7' gives 7.
        /// </summary>
        public static int GetValueOfChar(char ch)
        {
            if (ch == 'i' || ch == 'I')
                return 1;
            else if ((ch >= '1' && ch <= '9') || ch == '0')
                return Int32.Parse("" + ch);
            else if (ch == '-' || ch == ' ' || ch == '_')
                return 0;
            else
                return (ch - 65)*4;
        }
    }
}
