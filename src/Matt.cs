using System;

namespace refSql
{
    internal class Matt
    {
        public static double GetDeg(double rad)
        {
            return rad * 180 / System.Math.PI;
        }

        public static double GetRad(double angle)
        {
            return System.Math.PI / 180 * angle;
        }

        /// <summary>
        /// Rounds and pads with trailing zeroes to exactly rround decimals, always returning "." as
        /// the separator; for example 2.5 with rround 2 gives "2.50".
        /// </summary>
        public static string RoundWith00(double resultData, int rround, string suffix = "")
        {
            string s1 = System.Math.Round(resultData, rround).ToString();
            //  DECIMAL SEPARATOR     
            string decimalSeparator = ".";
            // The current culture may format with a comma, so the separator is detected from the
            // text itself.
            int i1 = s1.IndexOf(",", StringComparison.Ordinal);
            if (i1 > -1) decimalSeparator = ",";
            int i2 = s1.IndexOf(decimalSeparator, StringComparison.Ordinal);

            // A whole number such as 3 with rround 2 becomes "3.00"; with rround 0 nothing is
            // added.
            if (i2 < 0 & rround != 0)
            {
                s1 += decimalSeparator;
                // no decimal separator
                // add rround tailing zeroes
                for (int i = 0; i < rround; i++) s1 = s1 + "0";
            }
            if (i2 > 0)
            {
                // it has decimal separator
                int i3 = s1.Substring(i2 + 1).Length;
                int i4 = rround - i3;
                if (i4 > 0)
                {
                    // add tailing zeroes
                    for (int i = 0; i < i4; i++) s1 = s1 + "0";
                }
            }
            if (suffix != "") s1 = string.Format("{0} {1}", s1, suffix);
            s1 = s1.Replace(",", ".");

            return s1;
        }
    }
}
