/*
 * Converts angles between radians and degrees, and formats a rounded number with a fixed count of
 * decimals and a dot as separator. RoundWith00 adds trailing zeros, because Math.Round followed by
 * ToString drops them.
 */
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

        public static string RoundWith00(double resultData, int rround, string suffix = "")
        {
            string str = System.Math.Round(resultData, rround).ToString();
            //  DECIMAL SEPARATOR     
            string decimalSeparator = ".";
            // ToString follows the current culture, so a comma separator is detected and used for
            // padding, then turned into a dot at the end. For example, 2.5 with rround 3 becomes
            // "2,5", then "2,500", then "2.500".
            int indexComma = str.IndexOf(",", StringComparison.Ordinal);
            if (indexComma > -1) decimalSeparator = ",";
            int indexSeparator = str.IndexOf(decimalSeparator, StringComparison.Ordinal);

            // indexSeparator still holds the value from before the append, so a whole number is
            // padded only here. For example, 3 with rround 2 becomes "3.00".
            if (indexSeparator < 0 & rround != 0)
            {
                str += decimalSeparator;
                // no decimal separator
                // add rround tailing zeroes
                for (int i = 0; i < rround; i++) str = str + "0";
            }
            if (indexSeparator > 0)
            {
                // it has decimal separator
                int decimals = str.Substring(indexSeparator + 1).Length;
                int zerosToAdd = rround - decimals;
                if (zerosToAdd > 0)
                {
                    // add tailing zeroes
                    for (int i = 0; i < zerosToAdd; i++) str = str + "0";
                }
            }
            if (suffix != "") str = string.Format("{0} {1}", str, suffix);
            str = str.Replace(",", ".");

            return str;
        }
    }
}
