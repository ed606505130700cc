/*
 * String helpers for masking User ID and Password values, trimming numbers to a precision and
 * scale, checking folder, domain, name and e-mail text, reading a cookie value, splitting search
 * text into bracketed fields and words, and walking folder paths. The validators share
 * GetNextToErr, GetMaxBeforeAfterErr and GetStartEndErr. Each runs its checks in a fixed order and
 * returns the first error, wrapped by its own formatter, or an empty string. ListFields and
 * ListWords are the only instance state: SetListFieldsWords fills them and IsAll reads them.
 */
using refSql.Cl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace refSql
{
    public class StringMod
    {
        /// <summary>
        /// Both lists are replaced, not appended to, on each SetListFieldsWords call.
        /// </summary>
        public List<string> ListFields = new List<string>();
        public List<string> ListWords = new List<string>();
        /// <summary>
        /// Characters such as '.', ',', '-', '_', backslash and space are not in the set.
        /// </summary>
        public static bool IsSpecialChar(char c)
        {
            if (c == '?') return true;
            if (c == '<') return true;
            if (c == '>') return true;
            if (c == '?') return true;
            if (c == '!') return true;
            if (c == '@') return true;
            if (c == '#') return true;
            if (c == '$') return true;
            if (c == '%') return true;
            if (c == '^') return true;
            if (c == '&') return true;
            if (c == '*') return true;
            if (c == '(') return true;
            if (c == ')') return true;
            if (c == '"') return true;
            if (c == '/') return true;
            if (c == '\'') return true;
            if (c == '+') return true;
            if (c == '=') return true;
            if (c == '{') return true;
            if (c == '}') return true;
            if (c == '[') return true;
            if (c == ']') return true;
            if (c == '|') return true;
            if (c == ';') return true;
            if (c == ':') return true;
            if (c == '`') return true;
            if (c == '~') return true;
            return false;
        }
        /// <summary>
        /// Precision counts the characters before the dot and scale counts those after it;
        /// apostrophes are stripped only for the checks. Too many leading characters give "0", and
        /// too many fractional digits are cut, not rounded. For example, "123.4567" with precision
        /// 5 and scale 2 gives "123.45". Input that passes, or that has more than one dot, is
        /// returned exactly as given.
        /// </summary>
        public static string GetStrWithPrecisionScale(string s, int precision, int scale)
        {
            string s1 = s.Replace("'", "");
            var indexOfDots = s1.AllIndexesOf(".").ToList();
            if (indexOfDots.Count > 1) return s;

            if (indexOfDots.Count == 0)
            {
                if (s1.Length > precision) return "0";
            }
            else if (indexOfDots.Count == 1)
            {
                int i = indexOfDots[0];
                string sBefore = s1.Substring(0, i);
                string sAfter = s1.Substring(i + 1, s1.Length - i - 1);
                if (sBefore.Length > precision) return "0";
                if (sAfter.Length > scale) return sBefore + "." + sAfter.Substring(0, scale);
            }
            return s;
        }
        public static string GetWithFirstLetterToUpper(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            return s.First().ToString().ToUpper() + s.Substring(1);
        }

        /// <summary>
        /// Masks each value up to the next ';' with one asterisk per character, so "User
        /// ID=sa;Password=abc;" becomes "User ID=**;Password=***;". Null or empty input gives an
        /// empty string, and strings shorter than five characters are returned unchanged.
        /// </summary>
        public static string GetStrWithoutIdAndPass(string str)
        {
            if (string.IsNullOrEmpty(str)) return "";
            if (str.Length < 5) return str;
            string rslt = GetLineFindeReplace(str, "User ID=", ";");
            return GetLineFindeReplace(rslt, "Password=", ";");
        }
        public static List<string> GetStrWithoutIdAndPass(List<string> list)
        {
            List<string> rslt = new List<string>();
            string itemWithoutIdPass;
            foreach (var item in list)
            {
                itemWithoutIdPass = GetStrWithoutIdAndPass(item);
                rslt.Add(itemWithoutIdPass);
            }
            return rslt;
        }
        /// <summary>
        /// Null and empty count as equal. Otherwise the strings are compared after trimming and
        /// lower-casing, so " Abc" equals "abc".
        /// </summary>
        public static bool IsEqual(string s1, string s2)
        {
            if (string.IsNullOrEmpty(s1) && string.IsNullOrEmpty(s2)) return true;
            if (string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2)) return false;
            if (!string.IsNullOrEmpty(s1) && string.IsNullOrEmpty(s2)) return false;
            if (s1.Trim().ToLower() == s2.Trim().ToLower()) return true;
            return false;
        }

        /// <summary>
        /// Replaces the text between each passFindStart and the next passFindEnd with valNew and
        /// keeps both markers, so ("a=1;b", "a=", ";", "X") gives "a=X;b". An occurrence with no
        /// passFindEnd after it is left unchanged.
        /// </summary>
        public static string GetLineFindeReplace(string line, string passFindStart, string passFindEnd, string valNew)
        {
            List<int> index = line.AllIndexesOf(passFindStart).ToList();
            string rslt = line;
            foreach (int i in index)
            {
                string strBefore = rslt.Substring(0, i);
                string strMatch = rslt.Substring(i);

                List<int> indMatch = strMatch.AllIndexesOf(passFindEnd).ToList();
                if (indMatch.Count > 0)
                {
                    string sBefore = strBefore + passFindStart + valNew;
                    string sAfter = strMatch.Substring(indMatch[0], strMatch.Length - indMatch[0]);
                    rslt = sBefore + sAfter;
                }
            }
            return rslt;
        }
        /// <summary>
        /// Replaces each value with the same number of asterisks, up to passFindEnd or to the end
        /// of the line. Because the length never changes, positions taken from the original line
        /// stay valid for later occurrences, and sAfter can be cut from rslt at sBefore.Length.
        /// </summary>
        public static string GetLineFindeReplace(string line, string passFindStart, string passFindEnd)
        {
            List<int> index = line.AllIndexesOf(passFindStart).ToList();
            string rslt = line;
            foreach (int i in index)
            {
                string password = "";
                string strBefore = rslt.Substring(0, i);
                string strMatch = rslt.Substring(i);
                List<int> indMatch = strMatch.AllIndexesOf(passFindEnd).ToList();
                if (indMatch.Count > 0)
                {
                    password = strMatch.Substring(passFindStart.Length, indMatch[0] - passFindStart.Length);
                }
                // With no end marker after the key, the rest of the line is masked.
                else password = strMatch.Substring(passFindStart.Length);
                string asterisks = GetAsterisks(password);

                string sBefore = strBefore + passFindStart + asterisks;
                string sAfter = rslt.Substring(sBefore.Length, rslt.Length - sBefore.Length);
                rslt = sBefore + sAfter;
            }
            return rslt;
        }
        /// <summary>
        /// Returns one asterisk per character of s; an empty s gives an empty result.
        /// </summary>
        static string GetAsterisks(string s)
        {
            int count = s.Length;
            s = GetAsterisks(count);
            return s;
        }
        static string GetAsterisks(int count)
        {
            string rslt = "";
            for (int i = 0; i < count; i++) rslt += "*";
            return rslt;
        }
        public static string GetFolderValidErr(string name)
        {
            var list = (name.ToCharArray()).ToList()
                .Where(x => !Char.IsLetter(x) && !Char.IsNumber(x) && x != '.' && x != '-' && x != ' ')
                .ToList();
            if (list.Count > 0) return GetNameValidErrStr("niedozwolone symbol(e) " + new string(list.ToArray()));
            return "";
        }
        /// <summary>
        /// Requires exactly one backslash with no '.' or '-' beside it, only letters, digits,
        /// backslash, '.' and '-', at least three characters before the backslash and two after it,
        /// and no '.' or '-' at either end. For example, "ab\cd" fails the three-before rule, while
        /// "abc\de" passes.
        /// </summary>
        public static string GetDomainValidErr(string name)
        {
            string err1 = GetNextToErr(name, @"\", ".");
            if (err1.Length > 0) return GetNameValidErrStr(err1);
            string err2 = GetNextToErr(name, @"\", "-");
            if (err2.Length > 0) return GetNameValidErrStr(err2);

            var list = (name.ToCharArray()).ToList()
                .Where(x => !Char.IsLetter(x) && !Char.IsNumber(x) && x != '\\' && x != '.' && x != '-')
                .ToList();
            if (list.Count > 0) return GetNameValidErrStr("niedozwolone symbol(e) " + new string(list.ToArray()));

            var err3 = GetMaxBeforeAfterErr(name, @"\", 3, 2);
            if (err3.Length > 0) return GetNameValidErrStr(err3);

            var err4 = GetStartEndErr(name, ".");
            if (err4.Length > 0) return GetNameValidErrStr(err4);
            var err5 = GetStartEndErr(name, "-");
            if (err5.Length > 0) return GetNameValidErrStr(err5);

            return "";
        }
        /// <summary>
        /// With before = 3, a symbol at index 2 has only two characters ahead of it and fails.
        /// iAfter counts the characters behind the symbol: 2 in "abc\de".
        /// </summary>
        private static string GetMaxBeforeAfterErr(string name, string s, int before, int after)
        {
            var indexOfSymbol = name.AllIndexesOf(s).ToList();
            if (indexOfSymbol.Count == 0) return string.Format("brak symbolu '{0}'", s);
            if (indexOfSymbol.Count() > 1) return string.Format("symbol '{0}' może wystąpić tylko jeden raz", s);
            int i = indexOfSymbol[0];
            if (i <= before - 1) return string.Format("min. {0} znaki przed symbolem {1}", before, s);
            int iAfter = name.Length - 1 - i;
            if (iAfter < after) return string.Format("min. {0} znaki po symbolu {1}", after, s);

            return "";
        }
        /// <summary>
        /// Fails when nextTo is absent or occurs more than once. It also fails when any s sits
        /// directly before nextTo (index one less) or directly after it (index one more), checking
        /// the before case first.
        /// </summary>
        private static string GetNextToErr(string name, string nextTo, string s)
        {
            var indexOfSymbol = name.AllIndexesOf(nextTo).ToList();
            if (indexOfSymbol.Count == 0) return string.Format("brak symbolu '{0}'", nextTo);
            if (indexOfSymbol.Count() > 1) return string.Format("symbol '{0}' może wystąpić tylko jeden raz", nextTo);

            var indexNextTo = name.AllIndexesOf(s).ToList();
            foreach (var i in indexNextTo)
            {
                bool beforeIsNextTo = indexOfSymbol.Any(x => (x - 1) == i);
                if (beforeIsNextTo) return string.Format("symbol '{0}' nie może być przed '{1}'", s, nextTo);
                bool afterIsNextTo = indexOfSymbol.Any(z => (z + 1) == i);
                if (afterIsNextTo) return string.Format("symbol '{0}' nie może być za '{1}'", s, nextTo);
            }
            return "";
        }
        /// <summary>
        /// A name without s, or an empty name, passes.
        /// </summary>
        private static string GetStartEndErr(string name, string s)
        {
            var indexOfSymbol = name.AllIndexesOf(s).ToList();

            bool isStartOrEnd = indexOfSymbol.Any(x => x == 0 || x == (name.Length - 1));
            if (isStartOrEnd) return string.Format("symbol '{0}' nie może rozpoczynać ani kończyć nazwy", s);
            return "";
        }
        public static string GetNameValidErr(string email)
        {
            if (email.Contains("@")) return GetNameValidErrStr("niedozwolony symbol '@'");
            if (email.Contains(@"\")) return GetNameValidErrStr(@"niedozwolony symbol \ [backslash]");

            return "";
        }
        static string GetNameValidErrStr(string s)
        {
            return string.Format("Nie prawidłowy format nazwy: {0}", s);
        }
        /// <summary>
        /// The '@' checks come first; GetNextToErr fails when '@' is missing or appears more than
        /// once, so listIndexAt[0] below always exists.
        /// </summary>
        public static string GetEmailValidErr(string email)
        {
            string err1 = GetNextToErr(email, "@", ".");
            if (err1.Length > 0) return GetEmailValidErrStr(err1);
            string err2 = GetNextToErr(email, "@", "-");
            if (err2.Length > 0) return GetEmailValidErrStr(err2);

            // Only letters, digits, '.', '-' and '@' are allowed, so '_' or '+' in the local part
            // is rejected.
            var list = (email.ToCharArray()).ToList()
                .Where(x => !Char.IsLetter(x) && !Char.IsNumber(x) && x != '.' && x != '-' && x != '@')
                .ToList();
            if (list.Count > 0) return GetEmailValidErrStr("niedozwolone symbole " + new string(list.ToArray()));

            var err3 = GetMaxBeforeAfterErr(email, "@", 2, 3);
            if (err3.Length > 0) return GetEmailValidErrStr(err3);

            var err4 = GetStartEndErr(email, ".");
            if (err4.Length > 0)
            {
                return GetEmailValidErrStr(err4);
            }
            var err5 = GetStartEndErr(email, "-");
            if (err5.Length > 0)
            {
                return GetEmailValidErrStr(err5);
            } 

            var listIndexAt = email.AllIndexesOf("@").ToList();
            if (email.Contains(@"\")) return GetEmailValidErrStr(@"niedozwolony symbol \ [backslash]");

            int indexAt = listIndexAt[0];
            List<int> listIndexDot = email.AllIndexesOf(".").ToList();
            if (listIndexDot.Count == 0) return GetEmailValidErrStr("brak '.'");
            if (indexAt > listIndexDot[listIndexDot.Count - 1]) return GetEmailValidErrStr("po symbolu '@' nie ma '.'");
            if ((indexAt + 1) == listIndexDot[listIndexDot.Count - 1]) return GetEmailValidErrStr("symbol '@' jest przed '.'");
            if ((listIndexDot[listIndexDot.Count - 1]) == (email.Length - 2)) return GetEmailValidErrStr("po symbol '.' jest tylko jedna litera");

            return "";
        }
        static string GetEmailValidErrStr(string s)
        {
            return string.Format("Nie prawidłowy format adresu e-mail: {0}", s);
        }
        /// <summary>
        /// Returns the trimmed value of the first pair whose trimmed name matches prop, ignoring
        /// case; "a=1; B=2" with "b" gives "2". Parts without exactly one '=' are skipped, so a
        /// value that contains '=' is never found. An empty cookie or no match gives an empty
        /// string.
        /// </summary>
        public static string GetCookie(string cookie, string prop)
        {
            string[] propValueAll; 
            if (string.IsNullOrEmpty(cookie)) return "";

            propValueAll = cookie.Split(';');
            List<PropValue> listP = new List<PropValue>();
            foreach (var itemPropValue in propValueAll)
            {
                var items = itemPropValue.Split('=');
                if (items.Count() == 2 && items[0] != null)
                {
                    string val = (string.IsNullOrEmpty(items[1])) ? "" : items[1].Trim();
                    listP.Add(new PropValue() { Prop = items[0].Trim(), Value = val });
                }
            }
            if (listP.Count == 0) return "";

            PropValue prpVal = listP.FirstOrDefault(x => x.Prop.ToLower() == prop.ToLower());
            if (prpVal != null) return prpVal.Value;

            return "";
        }
        /// <summary>
        /// Each "[...]" yields a field name, and the remaining text becomes words through
        /// GetListWord. For example, "[name] smith jo" gives ListFields ["name"] and ListWords
        /// ["smith"], because "jo" is under three characters.
        /// </summary>
        public void SetListFieldsWords(string str)
        {
            ListFields = new List<string>();
            ListWords = new List<string>();
            List<string> li = new List<string>();
            var i = 0;

            while ((i = str.IndexOf("[", i)) != -1)
            {
                string eachRow = str.Substring(i);
                li.Add(eachRow);
                i++;
            }
            foreach (var item in li)
            {
                if (item.Length > 2)
                {
                    string str1 = item.Substring(1, (item.Length - 1));
                    int index = str1.IndexOf("]");
                    // A bracket that is never closed, or closed at once, names no field.
                    if (index < 1) continue;
                    string field = str1.Substring(0, index);
                    ListFields.Add(field);
                }
            }
            string findStr = str;
            // Each field name is removed wherever its text occurs, and only then are the brackets
            // stripped.
            foreach (var item in ListFields) findStr = findStr.Replace(item, "");
            findStr = findStr.Replace("[", "");
            findStr = findStr.Replace("]", "");



            ListWords = GetListWord(findStr, false);
        }
        /// <summary>
        /// Returns true for "[ALL]" and also for "[all] x", since the one-letter word is dropped,
        /// but false for "[all] foo".
        /// </summary>
        public bool IsAll()
        {
            if (ListFields.Count == 1 && ListFields[0].ToLower() == "all" && ListWords.Count == 0) return true;
            return false;
        }
        /// <summary>
        /// Collapses repeatedly until no double space remains, so any run of spaces becomes one;
        /// for example, "  a    b " becomes "a b". Line breaks are removed afterwards, tabs are
        /// untouched and null stays null.
        /// </summary>
        public static void RemoveSpaces(ref string valStr)
        {
            if (valStr == null) return;
            string valStrHelper = valStr.Trim();
            string valStrTrimmed = "";
            while (valStrTrimmed != valStrHelper)
            {
                valStrTrimmed = valStrHelper;
                valStrHelper = valStrTrimmed.Replace("  ", " ");
            }
            valStr = valStrHelper;
            valStr = valStr.Replace(Environment.NewLine, "");
            valStr = valStr.Replace("\n", "").Replace("\r", "");
        }
        public static void NormalizeNewLine(ref string str)
        {
            if (str == null) return;
            // The two-character forms come first so that an existing "\r\n" or "\n\r" counts as
            // one break, not two.
            str = Regex.Replace(str, @"\r\n|\n\r|\n|\r", "\r\n");
        }
        public static bool IfAccurences(string sentence, string findStr)
        {
            // An empty findStr returns true, because IndexOf of an empty string is 0.
            return (sentence.IndexOf(findStr, StringComparison.OrdinalIgnoreCase) > -1);
        }
        /// <summary>
        /// Double quotes become apostrophes rather than doubled quotes. The value is then wrapped
        /// in quotes when it holds a comma or a line break, so a,"b" becomes "a,'b'".
        /// </summary>
        public static void NormalizeCsv(ref string s)
        {
            if (s.Contains(@""""))
                s = s.Replace(@"""", "'");

            if (s.IndexOfAny(new char[] { '"', ',', '\n', '\r' }) > -1)
                s = '"' + s + '"';
        }
        /// <summary>
        /// Unless isOnlyOneLetter is set, a word of two or more characters that ends in a backslash
        /// loses every backslash in it.
        /// </summary>
        public static List<string> GetListWordFind(List<string> listWord, bool isOnlyOneLetter = false)
        {
            List<string> li = new List<string>();
            foreach (var item in listWord)
            {
                string firstChar = item.Substring(0, 1);
                if (firstChar == "-" || firstChar == "+")
                {
                    continue;
                }

                if (isOnlyOneLetter)
                {
                    li.Add(item);
                }
                else
                {
                    string item1 = item;
                    if (item1.Length > 1 && item1.Substring(item1.Length - 1, 1) == "\\")
                        item1 = item1.Replace("\\", "");
                    li.Add(item1);
                }
            }
            return li;
        }
        /// <summary>
        /// Quoted phrases are taken out first and kept whole, and the rest is split on spaces.
        /// Words of two characters or fewer are dropped unless isOnlyOneLetter is set, then blanks
        /// and exact duplicates are removed. For example, "new york" map to gives ["new york",
        /// "map"].
        /// </summary>
        public static List<string> GetListWord(string findStr, bool isOnlyOneLetter = false)
        {
            findStr = findStr.Replace(@"""", "'");
            List<string> selectedWords = new List<string>();
            string str;
            do
            {
                // The loop runs once even without quotes and adds an empty entry, which the final
                // filter removes.
                str = GetQuote(findStr);
                findStr = findStr.Replace("'" + str + "'", "");
                selectedWords.Add(str);
            } while (GetQuote(findStr) != "");

            var listAllStr = findStr.Split(' ').ToList();

            if (!isOnlyOneLetter)
            {
                var list1 = (from s in listAllStr
                             where s.Length > 2
                             select s).ToList();
                selectedWords.AddRange(list1);
            }
            else
            {
                var list1 = (from s in listAllStr select s).ToList();
                selectedWords.AddRange(list1);
            }
            selectedWords = (from s in selectedWords where !string.IsNullOrWhiteSpace(s) select s).Distinct().ToList();
            return selectedWords;
        }
        /// <summary>
        /// A lone apostrophe gives an empty string, which ends the phrase loop in GetListWord
        /// instead of taking the rest of the text as a phrase.
        /// </summary>
        static string GetQuote(string val)
        {
            Int32 q = val.Count(x => x == '\'');
            if (q == 1) return "";
            string s = "";
            Match match = Regex.Match(val, @"'([^']*)");
            if (match.Success)
                s = match.Groups[1].Value;
            return s;
        }
        /// <summary>
        /// Splits keyWordsEx on each comma and each space separately, and returns it unchanged when
        /// the parent of pathFolderStart is empty. For example, with start C:\docs\root the parent
        /// is C:\docs, so pathFolder C:\docs\root\photos leaves \root\photos, which splits into an
        /// empty entry, root and photos.
        /// </summary>
        public static string GetKeyWordsWithFolder(string keyWordsEx, string pathFolder, string pathFolderStart)
        {
            string pathF = GetPathFolderUp(pathFolderStart);
            if (pathF == "") return keyWordsEx;
            string[] arrKeyEx = keyWordsEx.Split(", ".ToCharArray());
            pathFolder = pathFolder.Replace(StringMod.GetPathFolderUp(pathFolderStart), "");
            string[] arrKeyPath = pathFolder.Split(@"\".ToCharArray());

            List<string> li = new List<string>();
            ListOp.AddDistinctIgnoreCase(li, arrKeyEx);
            ListOp.AddDistinctIgnoreCase(li, arrKeyPath);

            string rslt = String.Join(" ", li);
            return rslt;
        }
        /// <summary>
        /// Removes every trailing backslash by recursion but never returns an empty string, so a
        /// lone backslash is kept.
        /// </summary>
        public static string GetTrimedEndBackshlash(string str)
        {
            if (string.IsNullOrEmpty(str)) return str;
            if (str.Length < 2) return str;
            string s1 = str.Substring(str.Length - 1, 1);
            if (s1 == @"\")
            {
                string s2 = str.Substring(0, str.Length - 1);
                string s3 = GetTrimedEndBackshlash(s2);
                return s3;
            }
            return str;
        }
        /// <summary>
        /// Returns the part before the last backslash, so C:\docs\root\ gives C:\docs. Text without
        /// a backslash, or shorter than two characters, comes back unchanged. A backslash left at
        /// the end of the result, as from a doubled separator, is dropped as well.
        /// </summary>
        public static string GetPathFolderUp(string path)
        {
            path = GetTrimedEndBackshlash(path);
            char valChar = @"\".ToCharArray().FirstOrDefault();
            if (path.Length < 2) return path;
            if (path.Substring(path.Length - 1, 1) == valChar.ToString()) path = path.Substring(0, path.Length - 1);
            var ind = path.LastIndexOf(valChar);
            if (ind >= 0)
            {
                string sHelper = path.Substring(0, ind);
                if (sHelper.Length > 0 && sHelper.Substring(sHelper.Length - 1, 1) == @"\")
                {
                    return sHelper.Substring(0, ind - 1);
                }
                return sHelper;
            }
            else return path;
        }
    }

}
