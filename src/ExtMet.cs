/*
 * Static extension methods over strings, numbers, dates and collections. The file and directory
 * helpers mostly forward to FileDirPath, FileExt, FileDirExt, FileHash and FileListDir. Many
 * helpers report failure without throwing: they return an error message (empty string on success),
 * an empty list, zero or false. String helpers provide case-insensitive comparison, prefix tests,
 * index search and character-based numeric checks. The formatting helpers produce sizes, speeds
 * and relative-time labels in Polish and English. The class has no fields. Most guards go through
 * IsNullOrEmpty, which treats whitespace as empty, and several splitters are built on
 * AllIndexesOf.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using refSql.FileCls;

namespace refSql
{
    /// <summary>
    /// Stateless static class. Every public member except FirstCharToUpper is an extension method;
    /// GetWhen and GetMonth are private helpers for the relative-time formatters.
    /// </summary>
    public static class ExtMet
    {
        public static string CombinePath(this string pathDir, string dir)
        {
            return FileDirPath.Combine(pathDir, dir);
        }

        public static string DirectoryRename(this string pathDir, string nameNew)
        {
            return FileDirExt.Rename(pathDir, nameNew);
        }

        public static bool DirectoryExistsFalse(this string path)
        {
            // A blank path gives false here, just as it does in DirectoryExists, so this method is
            // not a plain negation of DirectoryExists: for blank input both return false.
            if (path.IsNullOrEmpty()) return false;
            return !Directory.Exists(path);
        }

        /// <summary>
        /// Returns subdirectory paths of dir, searching the whole tree when isAll is set and only
        /// direct children otherwise. When isParentToListRes is set, dir itself is added to the
        /// list.
        /// </summary>
        public static List<string> GetListDirectory(this string dir, bool isAll, bool isParentToListRes)
        {
            if (dir.IsNullOrEmpty()) return new List<string>();
            // A missing directory yields an empty list rather than an exception, the same result
            // as a blank argument.
            if (dir.DirectoryExistsFalse()) return new List<string>();

            try
            {
                List<string> res = new List<string>();

                if (isAll)
                {
                    // AllDirectories walks every level, and one unreadable folder anywhere in the
                    // tree makes the call throw. The catch below then returns an empty list, so a
                    // partial result is never returned.
                    res = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories).ToList();
                }
                else
                {
                    res = Directory.GetDirectories(dir).ToList();
                }

                if (isParentToListRes)
                    res.Insert(0, dir);

                return res;
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        #region SFile 
        public static string ToFileNameDate(this string fileName)
        {
            // The stamp from Units.GetDataTime is placed in front, joined by an underscore, so
            // names created this way sort by creation time when the stamp is ordered.
            return Units.GetDataTime() + "_" + fileName;
        }
        public static string GetPathRoot(this string path)
        {
            return FileDirPath.GetRoot(path);
        }

        public static string FileCopyPathFromTo(this string s, string pathFileTo, bool isOverWrite)
        {
            return FileCopy.PathFromTo(s, pathFileTo, isOverWrite);
        }

        public static bool FileDoesntExist(this string s)
        {
            // Null or empty counts as missing and gives true, unlike DirectoryExistsFalse. A
            // whitespace-only path reaches File.Exists, which returns false for it, so the result
            // is also true.
            if (string.IsNullOrEmpty(s)) return true;
            return !File.Exists(s);
        }

        public static string GetFileHash(this string s, string dirTemp, bool isLogDisabled = false)
        {
            return FileHash.GetHashMd5FileHash(s, dirTemp, isLogDisabled);
        }

        public static bool FileExists(this string s)
        {
            // This uses string.IsNullOrEmpty rather than the whitespace-aware extension. A
            // whitespace-only path still ends up false, because File.Exists rejects it.
            if (string.IsNullOrEmpty(s))
                return false;
            return File.Exists(s);
        }

        public static bool IsFileExt(this string s, string ext)
        {
            if (string.IsNullOrEmpty(s)) return false;
            if (string.IsNullOrEmpty(ext)) return false;
            // The comparison is case-insensitive, so "TXT" matches "txt". The caller must write
            // ext in the same form FileDirPath.GetExt returns, with or without the leading dot, or
            // the match never succeeds.
            string fileName = FileDirPath.GetExt(s);
            return ext.ToLower() == fileName.ToLower();
        }

        public static string FileRename(this string pathFile, string nameNew)
        {
            return FileExt.Rename(pathFile, nameNew);
        }

        public static string FileRenamePath(this string pathFile, string nameNew)
        {
            return FileExt.GetFilePathRenamed(pathFile, nameNew);
        }

        public static DateFileDir GetDateFileDir(this string s, bool isDir)
        {
            // isDir selects the lookup: false reads the file's dates, true reads the directory's
            // dates.
            if (!isDir)
                return FileExt.GetFileDate(s);
            return FileDirExt.GetDirDate(s);
        }

        public static FileInfoExt GetFileInfoExt(this string s)
        {
            return FileExt.GetFileInfoExt(s);
        }

        public static string GetFileExt(this string s)
        {
            return FileDirPath.GetExt(s);
        }

        /// <summary>
        /// zmienia datę utworzenia i datę ostatniego zapisu pliku
        /// </summary>
        /// <param name="pathFile"></param>
        /// <param name="dateCreated"></param>
        /// <param name="dateLastWrite"></param>
        /// <returns></returns>
        public static string SetFileDate(this string pathFile, DateTime dateCreated, DateTime dateLastWrite)
        {
            // Forwards unchanged. The returned string comes from FileExt.SetFileDate, and this
            // wrapper adds no checks of its own.
            return FileExt.SetFileDate(pathFile, dateCreated, dateLastWrite);
        }

        #endregion

        public static string NoIdPassword(this string s)
        {
            return StringMod.GetStrWithoutIdAndPass(s);
        }

        public static bool IsPathRel(this string dir)
        {
            // Blank input is neither relative nor absolute and yields false.
            if (dir.IsNullOrEmpty()) return false;
            string rootPath = dir.GetPathRoot();
            // Absolute means the root from GetPathRoot contains a drive colon, as in "C:\data".
            // Any other non-blank path counts as relative.
            return !rootPath.Contains(":");
        }

        public static string GetDirNameFromLong(this long val)
        {
            // Only 17-digit values are split, which matches the yyMMddHHmmssfffff layout produced
            // by ToLongTicks. Any other length, including a stamp whose leading zero was dropped
            // when parsed to long, returns "".
            string s = val.ToString();
            if (s.Length != 17)
                return "";
            // The value is cut into groups of 6, 6 and 5 digits joined by underscores:
            // 16120913305300001 becomes "161209_133053_00001".
            string sRes = s.Substring(0, 6) + "_" + s.Substring(6, 6) + "_" + s.Substring(12, 5);
            return sRes;//"161209_133053_00001/
        }

        public static string GetHttpPrefixValid(this string serviceUrl)
        {
            string s = serviceUrl;

            if (serviceUrl.Substring(serviceUrl.Length - 1, 1) != "/")
                s = s + "/";

            if (!serviceUrl.ContainsIgnoreCaseFromBegin("http://", "") && !serviceUrl.ContainsIgnoreCaseFromBegin("https://", ""))
            {
                s = "http://" + s;
            }

            try
            {
                Uri uriResult;
                // The scheme is checked on the original argument. An https input must still parse
                // as https, and every other input must parse as plain http; either mismatch
                // returns "".
                if (serviceUrl.ContainsIgnoreCaseFromBegin("https://", ""))
                {
                    var isHttps = Uri.TryCreate(s, UriKind.Absolute, out uriResult) && uriResult.Scheme == Uri.UriSchemeHttps;
                    if (!isHttps) return "";
                    return s;
                }

                var isHttp = Uri.TryCreate(s, UriKind.Absolute, out uriResult) && uriResult.Scheme == Uri.UriSchemeHttp;
                if (!isHttp) return "";
                return s;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string GetHashFromStr(this string input)
        {
            string hash = FileHash.GetHashMd5FromInput(input);
            return hash;
        }

        public static string GetFileName(this DateTime dt, string suffix)
        {
            StringBuilder s = new StringBuilder();
            s.Append(System.DateTime.Now.ToString("yyMMdd_HHmmss_fffff"));
            s.Append("_");
            s.Append(suffix);
            return s.ToString();
        }

        public static List<string> GetListFile(this string path, List<string> listDirExcluded, List<string> listKeyExcluded)
        {
            return FileListDir.GetListFile(path, listDirExcluded, listKeyExcluded);
        }

        public static List<string> GetListFile(this string str, bool isTopOnly, string pattern = "*.*")
        {
            return FileListDir.GetListFile(str, isTopOnly, pattern);
        }

        public static bool IsFileTheSame(this string pathFile1, string pathFile2)
        {
            // Cheap checks come first: non-blank paths, both files exist, then equal lengths from
            // FileInfo. Only files of equal size get hashed, so files that differ in length are
            // never read.
            try
            {
                if (pathFile1.IsNullOrEmpty()) return false;
                if (pathFile2.IsNullOrEmpty()) return false;
                if (pathFile1.FileDoesntExist() || pathFile2.FileDoesntExist()) return false;

                FileInfo f1 = new FileInfo(pathFile1);
                FileInfo f2 = new FileInfo(pathFile2);

                if (f1.Length != f2.Length) return false;

                // GetFileHash is called with an empty temp directory. An empty hash from either
                // file is treated as "not the same" rather than as a match of two empties.
                string h1 = pathFile1.GetFileHash("");
                if (h1.IsNullOrEmpty()) return false;

                string h2 = pathFile2.GetFileHash("");
                if (h2.IsNullOrEmpty()) return false;

                // Equal MD5 strings are taken as identical content. Any exception along the way,
                // such as a file locked during hashing, ends in false.
                if (h1 == h2) return true;
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Ping hosta - usuwa dane logowania przed '@'
        /// </summary>
        /// <param name="nameOrAddress"></param>
        /// <returns></returns>
        public static bool IsPing(this string nameOrAddress)
        {
            // Pings a host after removing any credentials. A non-Success status such as a timeout
            // returns false directly. Only an exception from Ping.Send leads to the download
            // attempt in the catch.
            if (nameOrAddress.IsNullOrEmpty()) return false;

            var listIdx = nameOrAddress.AllIndexesOf("@").ToList();
            if (listIdx.Count > 0)
            {
                // The last '@' is used, so a password containing '@' still leaves just the host:
                // "u:p@ss@host" becomes "host".
                int idx = listIdx[listIdx.Count - 1];
                // The cut happens only when at least one character follows the '@'. A string
                // ending in "@" is sent unchanged.
                if (idx < nameOrAddress.Length - 1)
                {
                    nameOrAddress = nameOrAddress.Substring(idx + 1, nameOrAddress.Length - idx - 1);  //obetnij 'user:pass@host' => 'host'
                }
            }

            try
            {
                using (Ping pingSender = new Ping())
                {
                    PingReply reply = pingSender.Send(nameOrAddress);
                    if (reply == null) return false;

                    return reply.Status == IPStatus.Success;
                }
            }
            catch (Exception)
            {
                try
                {
                    // This is the fallback when Ping throws, for example when ICMP is not
                    // possible. Any completed download counts as reachable, and any failure,
                    // including a second exception, counts as unreachable.
                    using (System.Net.WebClient client = new System.Net.WebClient())
                        client.DownloadData(nameOrAddress);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public static bool IsEmailValid(this string email)
        {
            try
            {
                // A null or malformed address makes MailAddress throw, which the catch turns into
                // false.
                System.Net.Mail.MailAddress m = new System.Net.Mail.MailAddress(email);
                var res = (m.Address == email);

                if (res)
                {
                    var listIdx = email.AllIndexesOf("@").ToList();
                    // Exactly one '@' is allowed, even where the MailAddress parser would accept
                    // more in quoted local parts.
                    if (listIdx.Count != 1) return false;

                    int idx = listIdx[0];
                    if (idx == email.Length) return false;

                    string sDomain = email.Substring(idx, email.Length - idx);
                    if (!sDomain.Contains(".")) return false;
                }

                return m.Address == email;
            }
            catch
            {
                return false;
            }
        }

        public static string ToStringDot(this double d)
        {
            // The invariant culture always formats with a '.' decimal separator whatever the
            // thread culture is, so 1.5 becomes "1.5" and not "1,5".
            string s = d.ToString(System.Globalization.CultureInfo.InvariantCulture);
            s = s.Replace(",", ".");
            return s;
        }

        public static bool IsUrl(this string url)
        {
            bool b = Parsing.IsUrl(url);
            return b;
        }

        public static int GetPercent(this long v, long val)
        {
            // Integer division truncates the percentage: 1 of 3 gives 100 / 3 = 33. A zero val
            // throws DivideByZeroException.
            return Convert.ToInt16(v * 100 / val);
        }

        /// <summary>
        /// A purely character-based check; nothing is parsed. It rejects any space or comma and
        /// more than one dot, and after the dot is removed, any letter or any character
        /// StringMod.IsSpecialChar flags.
        /// </summary>
        public static bool IsDouble(this string s)
        {
            if (s.IsNullOrEmpty()) return false;
            var s2 = s.Trim();
            if (s2.Contains(" ")) return false;
            if (s2.Contains(",")) return false;
            // "3.14" passes and "1.2.3" fails. "1e5" fails later on the letter, and a lone "."
            // passes because no characters remain to reject.
            if (s2.AllIndexesOf(".").Count() > 1) return false;

            var s3 = s2.Replace(".", "");
            var list = s3.ToCharArray().ToList();
            for (int i = 0, count = list.Count; i < count; i++)
            {
                char s4 = list[i];
                if (char.IsLetter(s4)) return false;
                if (StringMod.IsSpecialChar(s4)) return false;
            }
            return true;
        }

        public static long ToMb(this long val)
        {
            // Two integer divisions truncate: 1,572,864 bytes (1.5 MiB) gives 1.
            return val / 1024 / 1024;
        }

        public static string GetPageNameNoPram(this string referer)
        {
            if (referer == null) return "";
            var list = referer.AllIndexesOf("/").ToList();
            if (list.Count > 0)
            {
                // The last '/' is used. A slash at index 0 only, or a URL ending in '/', leaves
                // nothing after it and falls through to "".
                int idxLast = list.Max();
                if (idxLast > 0)
                {
                    if (referer.Length > idxLast + 1)
                    {
                        var sName = referer.Substring(idxLast + 1, referer.Length - idxLast - 1);
                        var list2 = sName.AllIndexesOf("?").ToList();
                        if (list2.Count > 0)
                        {
                            // The first '?' ends the name. A name that starts with '?' yields "".
                            int idxFirst = list2.Min();
                            if (sName.Length > idxFirst)
                            {
                                var s = sName.Substring(0, idxFirst);
                                return s;
                            }
                            return "";
                        }
                        return sName;
                    }
                }
            }
            return "";
        }

        public static List<int> GetListIndexOf(this string str, string val)
        {
            var list = new List<int>();
            // Whitespace-only str or val also returns an empty list, because the IsNullOrEmpty
            // extension treats whitespace as empty.
            if (str.IsNullOrEmpty()) return new List<int>();
            if (val.IsNullOrEmpty()) return new List<int>();

            int pos = 0;
            while (true)
            {
                pos = str.IndexOf(val, pos, StringComparison.Ordinal);
                if (pos == -1)
                {
                    break;
                }
                list.Add(pos);
                // The search resumes after the whole match, so occurrences never overlap: "aa" in
                // "aaaa" gives 0 and 2, not 0, 1 and 2.
                pos = pos + val.Length;
            }
            return list;
        }

        /// <summary>
        /// A lazy iterator with the same non-overlapping ordinal positions as GetListIndexOf. Being
        /// lazy, it runs only when enumerated, so a null str throws at the first MoveNext and not
        /// at the call.
        /// </summary>
        public static IEnumerable<int> AllIndexesOf(this string str, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // An empty or null value yields a single 0. Callers that cut at the last index
                // therefore treat an empty separator as matching at the start.
                yield return 0;
                yield break;
            }
            for (int index = 0; ; index += value.Length)
            {
                index = str.IndexOf(value, index, StringComparison.Ordinal);
                if (index == -1) break;
                yield return index;
            }
        }

        public static IEnumerable<bool> ToListBool(this IEnumerable<string> list)
        {
            List<bool> listBool = new List<bool>();

            foreach (string s in list)
            {
                // Only the exact, case-sensitive text "True" becomes true. "true", "1" and null
                // all become false, and the output keeps one entry per input item.
                bool b = (!string.IsNullOrEmpty(s)) && s == "True";
                listBool.Add(b);
            }
            return listBool;
        }

        public static List<T> GetReverse<T>(this IEnumerable<T> list)
        {
            // The items are copied into a new list before reversing, so the source sequence is
            // left in its original order.
            List<T> lReverse = new List<T>();
            foreach (T data in list)
                lReverse.Add(data);
            lReverse.Reverse();
            return lReverse;
        }

        public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int N)
        {
            // The source is enumerated twice, once to count and once to skip. An N larger than the
            // count returns everything, and N of zero or less returns nothing.
            return source.Skip(Math.Max(0, source.Count() - N));
        }


        /// <summary>
        /// Ostatni czas zapisu pliku
        /// </summary>
        /// <param name="s"></param>
        /// <param name="isDir"></param>
        /// <returns></returns>
        public static FileLastWrite GetFileDirLastWrite(this string s, bool isDir)
        {
            // Exactly one of LastWrite or Err is meaningful: Err is set for a blank path, a
            // missing target or a read error, and callers should check it before using LastWrite.
            FileLastWrite l = new FileLastWrite();
            if (s.IsNullOrEmpty()) { l.Err = "IsNullOrEmpty()"; return l; }

            if (isDir)
            {
                // The directory branch also reads the time through File.GetLastWriteTime, after
                // checking that the path exists as a directory.
                if (s.DirectoryExists())
                {
                    try { l.LastWrite = File.GetLastWriteTime(s); }
                    catch (Exception e) { l.Err = e.Message; return l; }
                }
                else { l.Err = "!DirectoryExists()"; return l; }
            }
            else
            {
                if (s.FileExists())
                {
                    try { l.LastWrite = File.GetLastWriteTime(s); }
                    catch (Exception e) { l.Err = e.Message; return l; }
                }
                else { l.Err = "!FileExists()"; return l; }
            }
            return l;
        }

        public static bool IsInt(this string str)
        {
            if (str.IsNullOrEmpty()) return false;
            string str2 = str.Trim();
            // This check is needed because GetIntFromString below uses -1 as its failure value.
            // Without it, a genuine "-1" would be rejected.
            if (str2 == "-1") return true;

            if (Parsing.GetIntFromString(str, -1) == -1) return false;
            return true;
        }

        /// <summary>
        /// Tests case-insensitively whether str begins with val. val is first extended by suffix
        /// unless it already ends with it. Example: str "C:\Data\x", val "c:\data", suffix "\"
        /// gives "c:\data\", which matches, while str "C:\Database" does not.
        /// </summary>
        public static bool ContainsIgnoreCaseFromBegin(this string str, string val, string suffix)
        {
            if (str.IsNullOrEmpty()) return false;
            if (val.IsNullOrEmpty()) return false;
            // A null suffix is treated as empty, turning this into a plain case-insensitive
            // starts-with test.
            if (suffix == null) suffix = "";

            int lenSuffix = suffix.Length;
            int len = str.Length;
            int lenVal = val.Length;
            if (lenVal > len) return false;
            // This guard keeps the Substring below from getting a negative start when the suffix
            // is longer than val.
            if (lenSuffix > lenVal) return false;

            if (val.Substring(lenVal - lenSuffix, lenSuffix).ToLower() != suffix.ToLower())
            {
                val = val + suffix;
            }

            lenVal = val.Length;
            // The length is checked again because adding the suffix may have made val longer than
            // str.
            if (lenVal > len) return false;

            // Both sides have the same length here, so Contains amounts to an equality test of the
            // prefix.
            return str.Substring(0, lenVal).ToLower().Contains(val.ToLower());
        }

        #region STRING_MOD
        public static bool ContainsIgnoreCase(this string str, string val)
        {
            if (str.IsNullOrEmpty()) return false;
            if (val.IsNullOrEmpty()) return false;
            // Blank str or val gives false. Both sides are lowered before the substring search.
            return str.ToLower().Contains(val.ToLower());
        }

        public static string ToDateShortInfo(this DateTime dt)
        {
            return dt.ToString("yy-MM-dd HH:mm:ss");
        }

        public static string ToDateTimeMinute(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm");
        }

        public static int GetInt(this string str, int intFailed)
        {
            return Parsing.GetIntFromString(str, intFailed);
        }


        public static string ReplaceIgnoreCaseFromBegining(this string str, string oldStr, string newStr)
        {
            string s = str;
            bool containsAtBegin = str.ContainsIgnoreCaseFromBegin(oldStr, "");
            if (containsAtBegin)
            {
                int lenOld = oldStr.Length;
                int lenAll = str.Length;
                // When str consists only of oldStr, nothing follows it and str is returned
                // unchanged rather than replaced by newStr.
                if (lenAll > lenOld)
                {
                    s = newStr + str.Substring(lenOld, lenAll - lenOld);
                }
            }
            return s;
        }


        public static string ReplaceIgnoreCase(this string str, string oldStr, string newStr)
        {
            if (str.IsNullOrEmpty()) return str;
            // Only the first case-insensitive occurrence is replaced: "Foo bar FOO" with "foo" and
            // "X" gives "X bar FOO". The index is found in the lowered copy and applied to the
            // original.
            var listIdx = str.ToLower().AllIndexesOf(oldStr.ToLower()).ToList();
            if (listIdx.Count == 0) return str;
            int idxOld = listIdx[0];
            string s = "";
            // An empty oldStr makes AllIndexesOf yield 0, so this branch runs and newStr is simply
            // put in front of str.
            if (idxOld == 0)
            {
                StringBuilder s1 = new StringBuilder();
                s1.Append(newStr);
                s1.Append(str.Substring(oldStr.Length, str.Length - oldStr.Length));
                s = s1.ToString();
            }
            else
            {
                StringBuilder s2 = new StringBuilder();
                s2.Append(str.Substring(0, idxOld));
                s2.Append(newStr);
                s2.Append(str.Substring(idxOld + oldStr.Length, str.Length - oldStr.Length - idxOld));
                s = s2.ToString();
            }
            return s;
        }

        #endregion

        public static string Parent(this string dir)
        {
            return FileDirPath.GetParent(dir);
        }

        public static string CreateFile(this string path, DateTime creationTime, DateTime lastWriteTime)
        {
            return FileExt.CreateFile(path, creationTime, lastWriteTime);
        }

        /// <summary>
        /// Creates an empty file, truncating one that already exists. It returns "" on success or
        /// the exception message.
        /// </summary>
        public static string CreateFile(this string path)
        {
            try
            {
                // Check if dir exists we should create
                var dirName = FileDirPath.GetParent(path);
                // The parent folder is created first so File.Create does not fail on a missing
                // path. Any error message from CreateDirectory is ignored here and surfaces
                // instead as File.Create's exception.
                CreateDirectory(dirName);

                // Try to open files otherwise creat it
                using (File.Create(path))
                {
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }

            return "";
        }

        #region DIR

        public static string CreateDirectory(this string s, DateTime creationTime, DateTime lastWriteTime)
        {
            return FileDirExt.CreateDir(s, creationTime, lastWriteTime);
        }

        public static string CreateDirectory(this string s)
        {
            // Returns "" for blank input, for an existing directory and after a successful create.
            // Only a failed create returns text, namely the exception message.
            if (string.IsNullOrEmpty(s)) return "";
            if (!Directory.Exists(s))
            {
                try { Directory.CreateDirectory(s); }
                catch (Exception ex) { return ex.Message; }
            }
            return "";
        }

        public static string DeleteDirectoryIfOnlySubDir(this string folderFrom)
        {
            if (string.IsNullOrEmpty(folderFrom)) return "IsNullOrEmpty";
            try
            {
                // The folder is removed only when the whole tree holds no files at any depth. A
                // missing folder makes GetFiles throw, which is logged and returned as the
                // message.
                var files = Directory.GetFiles(folderFrom, "*.*", SearchOption.AllDirectories).ToList();
                if (files.Count > 0) return "files.Count > 0";

                DirectoryInfo baseDir = new DirectoryInfo(folderFrom);
                // Subfolders, which contain only further empty folders, are deleted recursively.
                // After that the root is empty and can be removed with the non-recursive
                // Directory.Delete.
                foreach (var subDir in baseDir.GetDirectories())
                {
                    if (subDir.FullName.DirectoryExists())
                        subDir.Delete(true);
                }

                if (Directory.Exists(folderFrom))
                    Directory.Delete(folderFrom);
            }
            catch (Exception ex)
            {
                LogException.AddLog(ex.Message, new System.Diagnostics.StackFrame());
                return ex.Message;
            }
            return "";
        }

        public static string DeleteDirectory(this string s)
        {
            if (string.IsNullOrEmpty(s)) return "IsNullOrEmpty";
            // Forwards to FileDir.DeleteDir and returns its result. Only a null or empty path is
            // handled here, with the text "IsNullOrEmpty".
            string res = FileDir.DeleteDir(s);
            return res;
        }

        #endregion

        #region FILE
        public static string FileDelete(this string str)
        {
            // A blank path, a missing file and a successful delete all return "", so the caller
            // cannot tell "already gone" from "deleted".
            if (str.IsNullOrEmpty()) return "";

            if (str.FileExists())
            {
                try { File.Delete(str); }
                catch (Exception ex) { return ex.Message; }
            }
            return "";
        }
        #endregion

        #region BASE

        public static string ToFolderName(this DateTime dt)
        {
            return refSql.Units.GetDataTime();
        }

        public static string ToFolderName(this DateTime dt, string suffix)
        {
            return refSql.Units.GetDataTime() + "_" + suffix;
        }

        // http://stackoverflow.com/questions/489258/linq-distinct-on-a-particular-property
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>
            (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Keeps the first element for each key and drops later ones, preserving source order.
            // It is lazy and compares keys with the HashSet's default equality.
            var knownKeys = new HashSet<TKey>();
            foreach (var element in source)
            {
                if (knownKeys.Add(keySelector(element)))
                    yield return element;
            }
        }

        /// <summary>
        /// jeżeli jest whitespace to res pustka (true)
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsNullOrEmpty(this string s)
        {
            // Because most guards in this class call this extension, whitespace-only strings are
            // handled as empty throughout. The exceptions are the methods that call
            // string.IsNullOrEmpty directly, which let whitespace through.
            if (string.IsNullOrWhiteSpace(s)) return true;
            return false;
        }

        public static bool IsFalse(this bool b)
        {
            return !b;
        }

        public static bool IsContentIdentical(this List<string> listLine, List<string> listLineOther)
        {
            // Lines are compared in order with ordinal, case-sensitive equality. The same lines in
            // a different order are not identical.
            if (listLine.Count != listLineOther.Count)
            {
                return false;
            }

            for (int i = 0; i < listLine.Count; i++)
            {
                var lineFile1 = listLine[i];
                bool equal = (lineFile1 == listLineOther[i]);
                if (!equal)
                {
                    return false;
                }
            }
            return true;
        }

        public static long GetDirSize(this string path)
        {
            return FileDirExt.GetDirExtInfo(path).DirLength;
        }

        public static string GetFileSize(this long size)
        {
            return refSql.Units.GetFileSize(size);
        }

        public static string GetSpeed(this long size, long elapsed)
        {
            // A zero elapsed returns "" instead of dividing by zero.
            if (elapsed == 0) return "";
            // The factor 1000 treats elapsed as milliseconds: 5,000,000 bytes over 2000 gives
            // 2,500,000 per second, which is then formatted by Units.GetFileSize.
            var speed = size * 1000 / elapsed;
            return String.Format("{0}/s", GetFileSize(speed));
        }



        public static string ToPathNormalized(this string path)
        {
            if (path.IsNullOrEmpty()) return path;

            // Every trailing '\' or '/' is removed, however many there are: "C:\data\\/" becomes
            // "C:\data", and "C:\" becomes "C:".
            bool isSep = (path.Substring(path.Length - 1, 1) == "\\") ||
                        (path.Substring(path.Length - 1, 1) == "/");
            while (isSep)
            {
                path = path.Substring(0, path.Length - 1);
                // The length check stops the loop on a path made only of separators, which shrinks
                // to "".
                isSep = path.Length > 0 &&
                        ((path.Substring(path.Length - 1, 1) == "\\") ||
                        (path.Substring(path.Length - 1, 1) == "/"));
            }
            // CRLF pairs are removed only after the trailing separators are stripped, so "dir\"
            // followed by CRLF keeps its backslash.
            path = path.Replace("\r\n", "");
            return path;
        }

        public static string FileHashTick(this string path)
        {
            return FileHash.GetFileHashTick(path);
        }

        #endregion

        #region NAME
        public static long ToLong(this string name, int resFailed = -1)
        {
            long res;
            // long.TryParse uses the current culture. On failure, resFailed, which is an int, is
            // returned widened to long.
            return long.TryParse(name, out res) ? res : resFailed;
        }

        public static int ToInt(this string name, int resFailed = -1)
        {
            return Parsing.GetIntFromString(name, resFailed);
        }

        public static string GetFileName(this string name, bool isNoExt = false)
        {
            string res = FileDirPath.GetFileName(name);
            if (isNoExt)
            {
                // With isNoExt, everything from the last dot onward is removed: "a.b.txt" gives
                // "a.b", ".gitignore" gives "", and a dotless name is returned unchanged.
                if (res.IsNullOrEmpty()) return "";
                var lExt = res.AllIndexesOf(".").ToList();
                if (lExt.Count > 0)
                    return res.Substring(0, lExt[lExt.Count - 1]);
                return res;
            }
            return res;
        }

        public static string GetParent(this string s)
        {
            // This adds a blank guard on top of FileDirPath.GetParent, which Parent calls without
            // any check.
            if (s.IsNullOrEmpty()) return "";
            string res = FileDirPath.GetParent(s);
            return res;
        }

        #endregion

        public static bool DirectoryExists(this string path)
        {
            if (path.IsNullOrEmpty()) return false;
            return Directory.Exists(path);
        }

        public static List<string> GetFileContentList(this string path)
        {
            try
            {
                // Any failure, whether a missing file, a null path or an IO error, gives an empty
                // list that looks the same as an empty file.
                return File.ReadAllLines(path).ToList();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        public static string GetFileContent(this string path)
        {
            if (path.FileExists())
            {
                try
                {
                    long len = path.GetFileLength();
                    // Files over 10 MiB (10,485,760 bytes) and empty files are both refused with
                    // "". A missing file or a read error also gives "".
                    if (len > 1024 * 1024 * 10 || len <= 0)
                    {
                        return "";
                    }
                    string content = File.ReadAllText(path);
                    return content;
                }
                catch (Exception)
                {
                    return "";
                }
            }
            return "";
        }

        /// <summary>
        /// zapisz list<string> to file/create/empty
        /// </summary>
        /// <param name="path"></param>
        /// <param name="lines"></param>
        /// <returns></returns>
        public static string SaveContent(this string path, List<string> lines)
        {
            // Creates the parent folder, then writes the lines, replacing any existing file.
            // Errors are logged through LogException and their message is returned; "" means
            // success.
            try
            {
                var dirName = FileDirPath.GetParent(path);
                dirName.CreateDirectory();
                File.WriteAllLines(path, lines);
            }
            catch (Exception ex)
            {
                LogException.AddLog(ex.Message, new System.Diagnostics.StackFrame());
                return ex.Message;
            }
            return "";
        }

        /// <summary>
        /// zapisz string to file/create/empty
        /// </summary>
        /// <param name="path"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string SaveContent(this string path, string content)
        {
            // Same flow as the list overload, but writes one string as the whole file content.
            try
            {
                var dirName = FileDirPath.GetParent(path);
                dirName.CreateDirectory();
                File.WriteAllText(path, content);
            }
            catch (Exception ex)
            {
                LogException.AddLog(ex.Message, new System.Diagnostics.StackFrame());
                return ex.Message;
            }
            return "";
        }

        /// <summary>
        /// zapisz List<string> to file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="lines"></param>
        /// <returns></returns>
        public static string SaveLines(this string path, List<string> lines)
        {
            // Behaves the same as SaveContent with a list: creates the folder, overwrites the
            // file, logs and returns any error message.
            try
            {
                var dirName = FileDirPath.GetParent(path);
                dirName.CreateDirectory();
                File.WriteAllLines(path, lines);
            }
            catch (Exception ex)
            {
                LogException.AddLog(ex.Message, new System.Diagnostics.StackFrame());
                return ex.Message;
            }
            return "";
        }

        /// <summary>
        /// string empty or pass res false
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsNullOrEmptyFalse(this string s)
        {
            // True only for a string with at least one non-whitespace character.
            return s.IsNullOrEmpty() == false;
        }

        public static bool IsGuid(this string str)
        {
            //62a516c2-0743-43c1-835f-4dfea147efec
            if (str == null || str.Length != 36)
            {
                return false;
            }
            return Guid.TryParse(str, out _);
        }

        public static string MaxLenEnd(this string s, int maxLen, string dotPrefix)
        {
            // The last maxLen characters are kept and dotPrefix is put in front: "abcdef", 3,
            // "..." gives "...def". The result is longer than maxLen by the prefix length.
            if (s.Length > maxLen)
            {
                return dotPrefix + s.Substring(s.Length - maxLen, maxLen);
            }
            return s;
        }

        public static string MaxLenStart(this string s, int maxLen)
        {
            if (s.Length > maxLen)
            {
                // Keeps the first maxLen characters and adds "...", so the result is maxLen + 3
                // characters long.
                return s.Substring(0, maxLen) + "...";
            }
            return s;
        }

        public static string MaxLen(this string s, int maxLen)
        {
            if (s.Length > maxLen)
            {
                return s.Substring(0, maxLen);
            }
            return s;
        }

        public static bool IsEqual(this string str, string strToCompare)
        {
            // Both sides are trimmed and compared ignoring case. Null or empty on either side
            // gives false, so two nulls are not equal, while " " and "  " both trim to "" and
            // count as equal.
            if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(strToCompare)
                && string.Equals(str.Trim(), strToCompare.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        public static bool IsEqualIgnoreCase(this string str, List<string> listToCompare)
        {
            // True as soon as any list entry matches under the same trimmed, case-insensitive rule
            // as IsEqual.
            foreach (var strToCompare in listToCompare)
            {
                if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(strToCompare)
                && string.Equals(str.Trim(), strToCompare.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }


        public static bool IsEqualIgnoreCase(this string str, string strToCompare)
        {
            if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(strToCompare)
                && string.Equals(str.Trim(), strToCompare.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        public static long GetListFileLength(this List<string> list)
        {
            long length = 0;
            foreach (string path in list)
            {
                // Missing or unreadable files add 0 rather than stopping the sum.
                length += path.GetFileLength();
            }
            return length;
        }

        public static long GetFileLength(this string path)
        {
            // Returns 0 for a blank path, a missing file or an error, which looks the same as a
            // genuinely empty file.
            if (path.FileExists())
            {
                try
                {
                    FileInfo f = new FileInfo(path);
                    return f.Length;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            return 0;
        }

        public static long GetFileSizeMb(this string path)
        {
            // Truncates to whole mebibytes, so files under 1,048,576 bytes give 0.
            long len = path.GetFileLength() / 1024 / 1024;
            return len;
        }

        public static string IsGuidInfo(this string str)
        {
            //62a516c2-0743-43c1-835f-4dfea147efec
            if (str.Length != 36)
            {
                string res = "guidStr=" + str + " : TryParseGuid Failed";
                LogException.AddLog(res, new System.Diagnostics.StackFrame());
                return res;
            }
            return "";
        }

        public static Guid ToGuid(this string str)
        {
            try
            {
                // Text that cannot be parsed gives Guid.Empty, the all-zero value, instead of an
                // exception.
                return new Guid(str);
            }
            catch (Exception)
            {
                return new Guid();
            }
        }

        public static string FirstLetterToUpper(this string str)
        {
            if (String.IsNullOrEmpty(str))
                return str;

            // Only the first character is changed, using the current culture's upper-casing; the
            // rest is kept as is.
            if (str.Length > 1)
                return char.ToUpper(str[0]) + str.Substring(1);

            return str.ToUpper();
        }

        public static string SubstringEnd(this string str, int index)
        {
            int len = str.Length;
            // An index at or past the end returns the whole string, not "": "abc" with index 5
            // gives "abc".
            if (index >= len)
                return str;

            return str.Substring(index, len - index);
        }

        #region DATE TIME, STRING, NUMER

        /// <summary>
        /// pełna nazwa miesiąca
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToStringMonthPl(this DateTime value)
        {
            // The full month name comes from the pl-PL culture, and FirstCharToUpper capitalises
            // its first letter.
            return FirstCharToUpper(value.ToString("MMMM", System.Globalization.CultureInfo.GetCultureInfo("pl-PL")));
        }

        public static string ToStringMonthPl(this DateTime? value)
        {
            // A null date gives "" instead of a name.
            if (value.HasValue)
            {
                return FirstCharToUpper(value.Value.ToString("MMMM", System.Globalization.CultureInfo.GetCultureInfo("pl-PL")));
            }
            return "";
        }

        public static long ToLongTicks(this DateTime dt)
        {
            // Packs the timestamp into a 17-digit number: two-digit year, then month, day, hour,
            // minute, second and five fractional digits. GetDirNameFromLong turns it back into
            // "yyMMdd_HHmmss_fffff".
            string ss = dt.ToString("yyMMddHHmmssfffff");
            return ss.ToLong();
        }

        /// <summary>
        /// przyjazny czas
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToWhenTitleNoSeconds(this DateTime value)
        {
            // Joins the relative-day label and the minute-precision date, for example "wczoraj:
            // 2016-12-08 13:30".
            var s = value.ToWhenTitle() + ": " + value.ToStringNoSeconds();
            return s;
        }

        /// <summary>
        /// przyjazny czas
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToWhenTitle(this DateTime value)
        {
            // Only calendar dates are compared, so the time of day is ignored. A positive diff
            // means the date lies in the past and a negative one means the future.
            int diff = (DateTime.Now.Date - value.Date).Days;
            int diffAbs = Math.Abs(diff);

            string s = "";

            // DZIS
            if (diffAbs == 0)
            {
                s = "dzisiaj";
            }
            else if (diffAbs == 1)
            {
                s = diff == 1 ? "wczoraj" : "jutro";
            }
            else if (diffAbs > 1 && diffAbs <= 6)
            {
                // Two to six days get an explicit count in either direction.
                s = (diff > 0) ? (diff + " dni temu") : ("za " + diffAbs + " dni");
            }
            // TYDZIEN
            else if (diffAbs == 7)
            {
                s = (diff > 0) ? ("tydzień temu") : ("za tydzień");
            }
            else if (diffAbs > 7 && diffAbs < 14)
            {
                // Eight to thirteen days are shown only as "more than a week".
                s = (diff > 0) ? ("+tydzień temu") : ("za +tydzień");
            }
            else if (diffAbs >= 14 && diffAbs < 31)
            {
                // Weeks are rounded down: 20 days gives 20 / 7 = 2.86, shown as 2.
                int weeks = Convert.ToInt32(Math.Floor(diffAbs / 7.0));
                s = (diff > 0) ? (string.Format("+{0} tygodnie temu", weeks)) : (string.Format("za +{0} tygodnie", weeks));
            }
            else if (diffAbs >= 31 && diffAbs < 62)
            {
                s = (diff > 0) ? (string.Format("+miesiąc temu")) : (string.Format("za +miesiąc"));
            }

            // MIESIAC
            if (diffAbs >= 62)
            {
                // Months are counted as 31 days and rounded down: 62 days gives 2 and 155 days
                // gives 5. GetMonth then picks the matching Polish plural.
                int m = Convert.ToInt32(Math.Floor(diffAbs / 31.0));
                string sm = GetMonth(m);
                s = (diff > 0) ? string.Format("+{0} {1} temu", m, sm) : string.Format("za +{0} {1}", m, sm);
            }

            return s;
        }

        public static string ToSize(this long size)
        {
            // Units are binary, so 1 KB is 1024 bytes. The number is formatted in the current
            // culture, so the decimal separator follows it.
            if (size < 1024)
            {
                return String.Format("{0} B", size);
            }
            if (size >= 1024 && size < 1048576)
            {
                double sizeDouble = size / 1024.0;
                int decimals = 1;
                // Below 10 KB two decimals are kept, above it one: 1536 bytes gives 1.5 KB and
                // 15,400 bytes gives 15 KB.
                if (sizeDouble < 10)
                    decimals = 2;
                double decimalsRound = Math.Round(sizeDouble, decimals);
                return String.Format("{0} KB", decimalsRound);
            }
            if (size >= 1048576 && size < 1024 * 1024 * 1024)
            {
                double sizeDouble = size / 1024.0 / 1024.0;
                double decimalsRound = Math.Round(sizeDouble, 1);
                return String.Format("{0} MB", decimalsRound);
            }
            if (size >= 1024 * 1024 * 1024)
            {
                double sizeDouble = size / 1024.0 / 1024.0 / 1024.0;
                double decimalsRound = Math.Round(sizeDouble, 1);
                return String.Format("{0} GB", decimalsRound);
            }

            return "?";
        }

        public static string ToWhen(this DateTime dtTime, DateTime dtOld)
        {
            // A positive span means dtOld lies before dtTime. The label always ends in "ago".
            TimeSpan det = (dtTime - dtOld);
            return GetWhen(det);
        }

        /// <summary>
        /// czas temu
        /// </summary>
        /// <param name="dtTime"></param>
        /// <returns></returns>
        public static string ToWhen(this DateTime dtTime)
        {
            TimeSpan det = (DateTime.Now - dtTime);
            return GetWhen(det);
        }

        private static string GetWhen(TimeSpan det)
        {
            double totalDays = det.TotalDays;
            // Convert.ToInt32 rounds to the nearest value, with ties going to the even number. So
            // 90 minutes is 1.5 hours and shows as "2 hours", while 61 minutes shows as "1 hour".
            int totalHours = Convert.ToInt32(det.TotalHours);
            double totalMin = det.TotalMinutes;
            double totalSeconds = det.TotalSeconds;
            string s = "";


            // A negative span, meaning a future date, always lands here and gives a negative
            // seconds count.
            if (totalSeconds < 60)
            {
                s = "sec.";
                return string.Format("{0} {1} ago", Convert.ToInt32(totalSeconds), s);
            }

            if (totalMin < 60)
            {
                s = "min";
                return string.Format("{0} {1} ago", Convert.ToInt32(totalMin), s);
            }

            if (totalHours == 1)
            {
                s = "hour";
                return string.Format("{0} {1} ago", totalHours, s);
            }

            if (totalHours < 24)
            {
                s = "hours";
                return string.Format("{0} {1} ago", totalHours, s);
            }

            if (totalHours < 24)
            {
                s = "hours";
                return string.Format("{0} {1} ago", totalHours, s);
            }

            if (totalDays < 7)
            {
                s = "days";
                return string.Format("{0} {1} ago", Math.Round(totalDays, 1), s);
            }

            // Only a span within about 15 minutes of exactly seven days is labelled "1 week";
            // other spans over seven days fall to the weeks count.
            if (Math.Abs(totalDays - 7) < 0.01)
            {
                s = "week";
                return string.Format("{0} {1} ago", 1, s);
            }
            else
            {
                double totalWeeks = totalDays / 7.0;
                if (totalWeeks < 4)
                {
                    s = "weeks";
                    return string.Format("{0} {1} ago", Convert.ToInt32(totalWeeks), s);
                }
                else
                {
                    // Months are taken as 30 days: 45 days is 6.4 weeks, too many for the weeks
                    // branch, and gives "1.5 months".
                    double totalMonths = totalDays / 30.0;

                    if (Math.Abs(totalMonths - 1) < 0.01)
                    {
                        s = "month";
                        totalMonths = Math.Round(totalMonths, 1);
                        return string.Format("{0} {1} ago", totalMonths, s);
                    }
                    else
                        if (totalMonths < 12)
                    {
                        s = "months";
                        totalMonths = Math.Round(totalMonths, 1);
                        return string.Format("{0} {1} ago", totalMonths, s);
                    }
                    else
                    {
                        // Years are taken as 360 days: 400 days is 13.33 months, which gives "1.1
                        // years".
                        double totalYears = (totalMonths) / 12.0;
                        double monthsLeft = totalMonths % 12;

                        if (Math.Abs(totalYears - 1) < 0.0001)
                        {
                            s = "year";
                            return string.Format("{0} {1} ago", totalYears, s);
                        }
                        else
                            if (totalYears > 1)
                        {
                            s = "years";
                            totalYears = Math.Round(totalYears, 1);
                            return string.Format("{0} {1} ago", totalYears, s);
                        }

                        return "?";
                    }
                }
            }
        }

        private static string GetMonth(int m)
        {
            // ToWhenTitle calls this only with m of 2 or more, so in practice 2 to 4 take the
            // first form.
            if (m >= 2 && m <= 4)
            {
                /*2, 3, 4*/
                return "miesiące";
            }
            else
            {
                //0, 1lub (5 do 20)
                return "miesięcy";
            }
        }

        public static string ToMaxLengthDotted(this string s, int maxLength)
        {
            // Truncation happens only when maxLength is above 5; smaller limits return s
            // unchanged. A truncated result is maxLength + 3 characters long.
            if (!string.IsNullOrEmpty(s) && s.Length > maxLength && maxLength > 5)
                return s.Substring(0, maxLength) + "...";
            return s;
        }

        /// <summary>
        /// śro, czw, niedz
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToStringDayShortPl(this DateTime value)
        {
            // The abbreviated day name comes from the pl-PL culture, with its first letter
            // capitalised.
            return FirstCharToUpper(value.ToString("ddd", System.Globalization.CultureInfo.GetCultureInfo("pl-PL")));
        }

        public static string ToStringDayShortPl(this DateTime? value)
        {
            if (value.HasValue)
            {
                return FirstCharToUpper(value.Value.ToString("ddd", System.Globalization.CultureInfo.GetCultureInfo("pl-PL")));
            }
            return "";
        }

        /// <summary>
        /// Ubiera pierwszy znak stringa w Uppercase
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string FirstCharToUpper(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;
            // Not an extension method; the Polish month and day formatters call it directly. Null
            // or empty input is returned as it is.
            return input.First().ToString().ToUpper() + input.Substring(1);
        }

        public static string ToStringShort(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd");
        }

        public static string ToStringShort(this DateTime? value)
        {
            if (value.HasValue)
            {
                return value.Value.ToString("yyyy-MM-dd");
            }
            return "";
        }

        public static string ToStringDayHeader(this int day)
        {
            // Single-digit days are padded to two characters, for example 7 becomes "07", for
            // header labels.
            if (day <= 9)
                return "0" + day.ToString();

            return day.ToString();
        }

        public static string ToStringUnique(this DateTime dt)
        {
            // Uses the current time with five fractional-second digits and the invariant culture,
            // so the text has the same form on every machine.
            string str = DateTime.Now.ToString("yyMMdd_HHmmss_fffff", System.Globalization.CultureInfo.InvariantCulture);
            return str;
        }

        /// <summary>
        /// HH:mm:ss
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string ToStringTime(this DateTime dt)
        {
            return dt.ToString("HH:mm:ss");
        }

        /// <summary>
        /// yyyy-MM-dd HH:mm
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToStringNoSeconds(this DateTime? value)
        {
            if (value.HasValue)
            {
                return value.Value.ToString("yyyy-MM-dd HH:mm");
            }
            return "";
        }

        /// <summary>
        /// yyyy-MM-dd HH:mm
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>

        public static string ToStringNoSeconds(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// yyyy-MM-dd HH:mm:ss
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToStringNoMiliseconds(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss");
        }

        #endregion

        public static void SortListOrder(this List<string> listSortOther, List<string> listMainOrder)
        {
            // Entries of listSortOther that also appear in listMainOrder, matched ignoring case,
            // come first in listMainOrder's order and spelling. The rest follow, sorted. Example:
            // other ["b","X","a"] with main ["A","B"] gives ["A","B","X"].
            var l1 = listMainOrder.Select(s => new { s, any = listSortOther.ToList().Any(x => x.ToLower() == s.ToLower()) }).Where(b => b.any).Select(b => b.s).ToList();
            var l2 = listSortOther.Select(s => new { s, any = listMainOrder.ToList().Any(x => x.ToLower() == s.ToLower()) }).Where(b => b.any == false).Select(b => b.s).ToList();
            l2.Sort();

            // The caller's list is rewritten in place. Clear comes only after both partitions are
            // built, because their queries read the original contents.
            listSortOther.Clear();
            listSortOther.AddRange(l1);
            listSortOther.AddRange(l2);
        }

        public static void Exclude(this List<int> list, List<int> listExclude)
        {
            // Every occurrence is collected, duplicates included, and Remove takes away one per
            // entry, so all copies go: [1,2,1] minus [1] gives [2].
            var listx = list.Where(x => listExclude.Any(y => y == x)).ToList();
            foreach (var i in listx) list.Remove(i);
        }

        public static void ReverseObs<T>(this ObservableCollection<T> listObs)
        {
            var list = listObs.ToList();
            list.Reverse();
            // Clear raises one Reset notification, and each re-added item raises its own Add
            // notification, so bound views rebuild rather than see moves.
            listObs.Clear();
            foreach (var l in list)
            {
                listObs.Add(l);
            }
        }

        public static void AddRange<T>(this ObservableCollection<T> list, ObservableCollection<T> listAdd)
        {
            // Items are appended one by one, so the collection raises a separate change
            // notification for each.
            foreach (var l in listAdd)
            {
                list.Add(l);
            }
        }
    }
}
