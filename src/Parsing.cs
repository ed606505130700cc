/*
 * Static helpers that turn text into numbers, booleans, GUIDs and display strings, set reflected
 * properties from text, and check URLs. Bracketed number lists go from GetListDbl(string), which
 * pulls out the bracket contents, to GetListDbl(List<string>), which parses them. Time formatting
 * runs from seconds as a double, to seconds as a long, to a TimeSpan. Rate and bit-rate labels
 * reuse GetIntFromString and GetBitRateWithKbps. Most parsers hide failure behind a fallback value
 * such as an empty list, 0, -1, null or "?", and some log it through LogException.AddLog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Net;


namespace refSql
{
    public class Parsing
    {

        public static List<double> GetListDbl(string str)
        {
            // The i-th "[" is paired with the i-th "]" by position order. For example, "[1; 2][3]"
            // gives the pieces "1;2" and "3", which then split into "1", "2" and "3".
            List<int> listPositionsOpen = str.AllIndexesOf("[").ToList();
            List<int> listPositionsClose = str.AllIndexesOf("]").ToList();
            List<string> listStr1 = new List<string>();
            // Input with no brackets, or with unequal counts of "[" and "]", yields an empty list.
            if (listPositionsOpen.Count > 0 && listPositionsOpen.Count == listPositionsClose.Count)
            {
                int count = listPositionsOpen.Count;

                for (int i = 0; i < count; i++)
                {
                    // For "[1;2]", open is 0 and close is 4, so the length is 3 and the start is
                    // 1, which gives "1;2". Spaces are removed before splitting on ';'.
                    int len = listPositionsClose[i] - listPositionsOpen[i] - 1;
                    int startIndex = listPositionsOpen[i] + 1;

                    string str1 = str.Substring(startIndex, len).Replace(" ", "");
                    listStr1.AddRange(str1.Split(';').ToList());
                }

            }
            else
            {
               
                return new List<double>();
            }
            List<double> returnVar = GetListDbl(listStr1);
            return returnVar;
        }

        public static double? GetDoubleFromStr(string s)
        {
            // Null or empty input returns 0, while unparsable text returns null, so callers can
            // tell blank input from bad input. TryParse here uses the current thread culture.
            if (string.IsNullOrEmpty(s)) return 0;

            double dbl;
            bool isParsed = double.TryParse(s, out dbl);
            if (isParsed)
            {
                return dbl;
            }
            else return null;

        }

        public static bool IsUrl(string uriName)
        {
            if (string.IsNullOrEmpty(uriName)) return false;
            uriName = uriName.Replace(@"\\", "//");
            Uri uriResult;
            bool result = Uri.TryCreate(uriName, UriKind.Absolute, out uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme ==

                Uri.UriSchemeHttps);
            return result;
        }

        public static List<double> GetListDbl(List<String> listStr)
        {
            // The result is all-or-nothing: one bad entry discards every value already parsed.
            if (listStr.Count == 0) return new List<double>();

            List<double> listDbl = new List<double>();
            foreach (var s in listStr)
            {
                if (!s.IsDouble())
                {
                    LogException.AddLog("!s.IsDouble()", () => s, new StackFrame());

                    return new List<double>();
                }
                try
                {
                    // Invariant culture means "1.5" parses the same way whatever the thread
                    // culture is.
                    var d = double.Parse(s, CultureInfo.InvariantCulture);
                    listDbl.Add(d);
                }
                catch (Exception ex)
                {
                    LogException.AddLog(ex.Message, () => s, new StackFrame());
                    return new List<double>();
                }
            }

            return listDbl;
        }

        public static bool? GetBoolFromStr(string str)
        {
            // Matching is case-insensitive for yes/no/true/false and ignores surrounding
            // whitespace. Any other text, such as "y", gives null.
            if (string.IsNullOrEmpty(str)) return null;

            if (str.Trim().ToLower() == "yes") return true;

            if (str.Trim().ToLower() == "no") return false;

            if (str.Trim() == "1") return true;

            if (str.Trim() == "0") return false;

            if (str.Trim().ToLower() == "true") return true;

            if (str.Trim().ToLower() == "false") return false;

            else return null;
        }

        public static long GetLongFromStr(string longStr)
        {
            long r = 0;
            try
            {
                // Convert.ToInt64 on null returns 0. Unparsable or out-of-range text is logged and
                // also gives 0, so 0 cannot be told apart from a failure.
                r = Convert.ToInt64(longStr);
            }
            catch (Exception ex)
            {
                LogException.AddLog(ex.Message, () => longStr, new StackFrame());
            }
            return r;
        }

        public static string GetRateKHz(string s)
        {
            string strResult = s;
            // For "44100 Hz", the suffix is removed and 44100 × 0.001 = 44.1 rounds to 44, giving
            // "44kHz". Values of 1000 or less, or unparsable text, come back unchanged.
            string str = s.Replace(" Hz", "");
            int i = GetIntFromString(str, 0);

            if (i > 1000)
            {
                strResult = Convert.ToInt32(i * 0.001).ToString() + "kHz";
            }
            return strResult;
        }



        public static Guid GetGuid(string str)
        {
            // Only the 36-character hyphenated form is parsed. Other lengths give Guid.Empty,
            // while a 36-character string that is not a GUID throws FormatException.
            if (str.Length == 36)
            {
                return new Guid(str);
            }
            else
            {
                return new Guid();
            }

        }

        public static Guid GetGuidOld(string str)
        {
            if (str.Length == 36)
            {
                return new Guid(str);
            }
            else
            {
                return new Guid();
            }

        }

        public static string GetBitRateKbps(double dbl)
        {
            double d = dbl * 0.001;
            // Convert.ToInt32 rounds half to even, so 128000 gives "128kbps" and 128500 (128.5)
            // also gives "128kbps".
            int i = Convert.ToInt32(d);
            return GetBitRateWithKbps(i);
        }

        public static string GetBitRateWithKbps(int i)
        {
            return i.ToString() + "kbps";
        }

        public static int GetIntFromString(string str, int iFailed = 0)
        {
            int returnVar = iFailed;

            try
            {
                double dbl;
                // The double parse runs first, so "3.7" becomes 4. A double outside int range
                // makes Convert throw, and the catch returns iFailed.
                bool isParsed = double.TryParse(str, out dbl);
                if (isParsed)
                {
                    return Convert.ToInt32(dbl);
                }
                isParsed = int.TryParse(str, out returnVar);
                if (!isParsed)
                    returnVar = iFailed;
                return returnVar;


            }
            catch (Exception)
            {
                return iFailed;
            }
        }

        public static int GetIntFromStringMaxVal(string s, int maxVal)
        {
            // -1 stands for unparsable, negative or above maxVal. With maxVal 100, "150" gives -1
            // and "42" gives 42.
            int i = GetIntFromString(s, -1);
            if (i > maxVal) i = -1;
            if (i < 0) return -1;
            return i;

        }
        public static string GetStr(int i)
        {
            // Zero becomes an empty string, so unset values show as blank.
            if (i != 0) return i.ToString();
            return "";
        }

        public static int GetIntFromDouble(double dbl)
        {
            return Convert.ToInt32(Math.Round(dbl));
        }

        public static String GetTime(double secsDbl)
        {
            // The cast truncates, so 59.9 seconds shows as 0:59.
            long secs = (long)secsDbl;

            return GetTime(secs);

        }

        public static String GetTime(long secs)
        {
            TimeSpan t;
            string returnVar = "?";
            try
            {
                // An out-of-range second count throws here and is reported as "?".
                t = TimeSpan.FromSeconds(secs);
            }
            catch
            {
                return returnVar;
            }

            return GetTime(t);

        }

        public static String GetTime(TimeSpan t)
        {
            string returnVar = "?";

            // Only the Hours component (0–23) is used, so whole days do not appear in the text.
            if (t.Hours > 0)
            {
                returnVar = string.Format("{0:D2}:{1:D2}:{2:D2}",
             t.Hours,
             t.Minutes,
             t.Seconds);
            }
            else
            {
                returnVar = string.Format("{0:D2}:{1:D2}",
            t.Minutes,
            t.Seconds);
            }

            // One leading zero is stripped. For example, 3725 s gives "01:02:05" and then
            // "1:02:05", and 65 s gives "01:05" and then "1:05".
            if (returnVar.Length > 2 && returnVar.Substring(0, 1) == "0")
                returnVar = returnVar.Substring(1, returnVar.Length - 1);
            return returnVar;
        }

        public static double Convert100NanosecondsToMilliseconds(double nanoseconds)
        {
            // 10,000 units of 100 ns make 1 ms, so 10,000 gives 1.
            return nanoseconds * 0.0001;
        }

        public static void SetPropertyInfoDecimalFromString<T>(PropertyInfo propertyInfo, String value, T instance)
        {
            string decimalSep = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // Both '.' and ',' are mapped to the current culture's decimal separator, so "1.5" and
            // "1,5" both parse as one and a half.
            if (decimalSep == ",") value = value.Replace(".", ",");
            if (decimalSep == ".") value = value.Replace(",", ".");
            decimal d;
            bool b = decimal.TryParse(value, out d);
            decimal? num = null;
            // The property is set only when the text is non-empty and parses. Otherwise its
            // previous value stays.
            if (!(string.IsNullOrEmpty(value) || (!b)))
            {
                num = d;
                propertyInfo.SetValue(instance, num, null);
            }
        }

        public static void SetPropertyInfoDoubleFromString<T>(PropertyInfo propertyInfo, String value, T instance)
        {
            //replace decimal separator
            string decimalSep = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (decimalSep == ",") value = value.Replace(".", ",");
            if (decimalSep == ".") value = value.Replace(",", ".");

            double d;
            bool b = double.TryParse(value, out d);
            double? num = null;
            if (!(string.IsNullOrEmpty(value) || (!b)))
            {
                num = d;
                propertyInfo.SetValue(instance, num, null);
            }
        }


        public static void SetPropertyInfoDateTimeString<T>(PropertyInfo propertyInfo, String value, T instance)
        {
            DateTime dt;
            // Parsing uses the current culture. On failure the property is left untouched.
            bool b = DateTime.TryParse(value, out dt);
            if (b)
                propertyInfo.SetValue(instance, dt, null);
        }

        public static bool RemoteFileExists(string url)
        {
            try
            {
                var httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                // A HEAD request checks for the resource without downloading its body. Only status
                // 200 counts as existing; any exception, including error statuses that surface as
                // WebException, yields false.
                httpWebRequest.Method = "HEAD";
                using (var httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                    return httpWebResponse.StatusCode == HttpStatusCode.OK;
            }
            catch
            {
                return false;
            }
        }
    }
}
