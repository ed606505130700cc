/*
 * Static helpers that treat a path as a list of segments: GetListDir splits on both "/" and "\"
 * and drops empty pieces. The parent, name, combine, overlap and containment methods work on those
 * lists and rejoin them with Sep, the platform's directory separator. Segment comparisons
 * lower-case both sides, so they ignore case. Extension parsing, file listing and the existence
 * checks work on the raw string or the disk instead. Errors come back as values: a failed listing
 * gives an empty list, and an existence check gives a message, or "" when the path exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace refSql.FileCls {
  public class FileDirPath {
    static readonly string Sep = Path.DirectorySeparatorChar.ToString();
    /// <summary>
    /// Takes everything after the first "." in the whole string and lower-cases it, so "Arc.TAR.gz"
    /// gives "tar.gz"; no dot, or a dot as the last character, gives "".
    /// </summary>
    public static string GetExtFull(string s) {
      var v = s.AllIndexesOf(".").ToList();
      if (v.Count == 0) return "";
      var firstIndexOf = v[0];
      if (firstIndexOf == s.Length - 1) return "";
      var t = s.Substring(firstIndexOf + 1, s.Length - firstIndexOf - 1);
      if (!string.IsNullOrEmpty(t)) t = t.ToLower();
      return t;
    }
    /// <summary>
    /// Works like GetExtFull but from the last ".", so "Arc.TAR.gz" gives "gz".
    /// </summary>
    public static string GetExt(string s) {
      var v = s.AllIndexesOf(".").ToList();
      if (v.Count == 0) return "";
      var lastIndexOf = v[v.Count - 1];
      if (lastIndexOf == s.Length - 1) return "";
      var t = s.Substring(lastIndexOf + 1, s.Length - lastIndexOf - 1);
      if (!string.IsNullOrEmpty(t)) t = t.ToLower();
      return t;
    }
    public static List<string> GetListFileToLower(string folderForm) {
      var list = GetListFile(folderForm);
      var ls = new List<string>();
      foreach (var v in list) { ls.Add(v.ToLower()); }
      return ls;
    }
    /// <summary>
    /// Lists the files of folderFrom only, or of all its subfolders when isSubDir is set; any
    /// exception, such as a missing folder, yields an empty list.
    /// </summary>
    public static List<string> GetListFile(string folderFrom, bool isSubDir = false) {
      var listFile = new List<string>();
      try {
        if (isSubDir) {
          listFile = Directory.GetFiles(folderFrom, "*.*", SearchOption.AllDirectories).ToList();
        } else {
          listFile = Directory.GetFiles(folderFrom, "*.*", SearchOption.TopDirectoryOnly).ToList();
        }
      } catch (Exception) { return new List<string>(); }
      return listFile;
    }
    /// <summary>
    /// Scans pathToBase from its tail for the segments of pathEnd as a contiguous run and returns
    /// the segments before that run, or "" when there is no full match. Example: base "C:\a\b\c\d",
    /// end "b\c": at i=1 segment "c" matches, both segments match backwards (xi=2), and GetRange(0,
    /// 5-1-2) gives "C:\a".
    /// </summary>
    public static string GetDirSub(string pathToBase, string pathEnd) {
      var s = "";
      var ls1 = GetListDir(pathToBase);
      var ls2 = GetListDir(pathEnd);
      var c1 = ls1.Count;
      var c2 = ls2.Count;
      if (c2 > 0 && c1 > 0) {
        for (var i = 0; i < c1; i++) {
          var v = ls1[ls1.Count - 1 - i];
          if (v.ToLower() == ls2[ls2.Count - 1].ToLower()) {
            var xi = 0;
            for (var i2 = 0; i2 < c2; i2++) {
              // The >= 0 guard stops the backward comparison from running past the start of
              // pathToBase when fewer base segments remain than pathEnd has.
              if (ls1.Count - 1 - i - i2 >= 0 && ls1[ls1.Count - 1 - i - i2].ToLower() == ls2[ls2.Count - 1 - i2].ToLower()) {
                xi++;
              }
            }
            if (xi == c2) {
              // i is how many trailing segments were skipped before the match, so the result keeps
              // the segments before the match.
              var ls = ls1.GetRange(0, ls1.Count - i - c2);
              var st = string.Join(Sep, ls);
              return st;
            }
          }
        }
      }
      return s;
    }
    /// <summary>
    /// With isMerged, drops from the front of pathEnd the longest run of segments that repeats the
    /// tail of pathToBase, then combines; otherwise, or with no overlap, it is a plain Combine.
    /// Example: base "C:\a\b", end "b\c\f.txt": k=3 and k=2 fail on their first segment, k=1
    /// matches "b", xi becomes 0 then 1, and the result is "C:\a\b\c\f.txt".
    /// </summary>
    public static string GetDirCombined(string pathToBase, string pathEnd, bool isMerged) {
      var s = "";
      if (isMerged) {

        var ls1 = GetListDir(pathToBase);
        var ls2 = GetListDir(pathEnd);
        var c1 = ls1.Count;
        var c2 = ls2.Count;
        if (c2 > 0 && c1 > 0) {
          var xi = -1;
          // For an overlap of k segments, longest first, segment i of pathEnd is compared against
          // segment c1-k+i of pathToBase, so the overlap ends at the tail of the base.
          for (var k = Math.Min(c1, c2); k > 0 && xi < 0; k--) {
            for (var i = 0; i < k; i++) {
              var v1 = ls2[i].ToLower();
              var i2 = c1 - k + i;
              var v2 = ls1[i2].ToLower();

              if (v1 == v2) {
                // xi is set only when all k segments matched, which also ends the outer loop; it
                // equals k-1, so after the increment it is the number of overlapping segments to
                // skip.
                if (i == k - 1) xi = i;
              } else { break; }
            }
          }
          if (xi >= 0) {
            xi++;
            var ls = ls2.GetRange(xi, c2 - xi);
            var st = string.Join(Sep, ls);
            s = Combine(pathToBase, st);
            return s;
          }
        }
      }
      s = Combine(pathToBase, pathEnd);
      return s;
    }
    /// <summary>
    /// The list overloads join their segments with Sep and hand the result to the string overloads.
    /// </summary>
    public static string Combine(string path, List<string> list) {
      var cs = string.Join(Sep, list);
      return Combine(path, cs);
    }
    public static string Combine(List<string> list, string path, string path2) {
      var cs = string.Join(Sep, list);
      return Combine(cs, path, path2);
    }
    public static string Combine(List<string> list, string path) {
      var cs = string.Join(Sep, list);
      return Combine(cs, path);
    }
    public static string Combine(List<string> list) {
      var cs = string.Join(Sep, list);
      return cs;
    }

    /// <summary>
    /// The three- and four-path overloads chain two-path Combine calls left to right and return ""
    /// as soon as a partial result is empty.
    /// </summary>
    public static string Combine(string path1, string path2, string path3, string path4) {
      var c1 = Combine(path1, path2);
      if (string.IsNullOrEmpty(c1)) return "";
      var c2 = Combine(c1, path3, path4);
      return c2;
    }

    public static string Combine(string path1, string path2, string path3) {
      var c1 = Combine(path1, path2);
      if (string.IsNullOrEmpty(c1)) return "";
      var c2 = Combine(c1, path3);
      return c2;
    }
    /// <summary>
    /// Rebuilds the path from its segments, so repeated or trailing separators and "/" are
    /// normalised to single separators, and a leading "\\" of a UNC path is lost.
    /// </summary>
    public static string Combine(string path1, string path2) {
      var ls1 = GetListDir(path1);
      var ls2 = GetListDir(path2);
      // An empty or separator-only path2 returns path1 exactly as given, without normalising;
      // otherwise path2 is appended even if it starts at a root, so "C:\a" and "\b" give "C:\a\b"
      // on Windows.
      if (ls2.Count == 0) return path1;
      if (ls1.Count == 0 && ls2.Count == 0) return "";
      var ls = new List<string>();
      ls.AddRange(ls1);
      ls.AddRange(ls2);
      return string.Join(Sep, ls);
    }

    /// <summary>
    /// Keeps each entry for which IsInsideUp finds no entry it lies inside; k1 reaches list.Count
    /// only when the inner loop never breaks. An entry equal to v never excludes it, because
    /// IsInsideUp returns false for equal strings. With isSubFolder set, every entry is kept in
    /// order.
    /// </summary>
    public static List<string> GetListUp(List<string> list, bool isSubFolder) {
      var ls = new List<string>();
      foreach (var v in list) {
        var k1 = 0;
        foreach (var v2 in list) {
          var isDir = IsInsideUp(v, v2);
          if (isDir) { 
            break;
          }
          k1++;
        }
        if (k1 == list.Count || isSubFolder) {
          ls.Add(v);
        }
      }
      return ls;
    }
    /// <summary>
    /// Appending a last segment to both paths makes IsInsideUp, which drops the last segment,
    /// compare the given directories themselves; because the appended names differ, an entry equal
    /// to pathFileUp, or lying below it, gives true.
    /// </summary>
    public static bool IsInsideUpDir(List<string> listPathFile, string pathFileUp) {
      foreach (var v in listPathFile) {
        var isInside = IsInsideUp(v + "\\aaa", pathFileUp + "\\bbb");
        if (isInside) return true;
      }
      return false;
    }
    /// <summary>
    /// True when any entry passes IsInsideUp against pathFileUp; an empty list gives false.
    /// </summary>
    public static bool IsInsideUp(List<string> listPathFile, string pathFileUp) {
      foreach (var v in listPathFile) {
        var isInside = IsInsideUp(v, pathFileUp);
        if (isInside) return true;
      }
      return false;
    }
    /// <summary>
    /// Returns the text before the first backslash, so "C:\a\b" gives "C:"; forward slashes are not
    /// looked at, and a path without a backslash gives "".
    /// </summary>
    public static string GetRoot(string path) {
      if (path.IsNullOrEmpty()) return "";
      var listIndex = path.AllIndexesOf("\\").ToList();
      if (listIndex.Count > 0) {
        var s = path.Substring(0, listIndex[0]);
        return s;
      } else return "";
    }
    /// <summary>
    /// Checks whether the folder holding pathFileUp is a leading part of the folder holding
    /// pathFile1, ignoring case. For example, "C:\a\b\x.txt" against "C:\a\y.txt" is true, and so
    /// are two files in the same folder. Equal strings give false, while fewer than two segments on
    /// either side give true.
    /// </summary>
    public static bool IsInsideUp(string pathFile1, string pathFileUp) {
      if (pathFile1 == pathFileUp) return false;
      var dirList = FileDirPath.GetListDir(pathFile1);
      if (dirList.Count < 2) return true;
      var mainDirList = FileDirPath.GetListDir(pathFileUp);
      if (mainDirList.Count < 2) return true;
      // A shorter pathFile1 cannot contain the other path's folder, and this check also keeps
      // ls1[i] below in range.
      if (dirList.Count < mainDirList.Count) return false;
      var ls1 = dirList.GetRange(0, dirList.Count - 1);
      var ls2 = mainDirList.GetRange(0, mainDirList.Count - 1);

      var lCount = 0;
      for (var i = 0; i < ls2.Count; i++) {
        if (ls2[i].ToLower() == ls1[i].ToLower()) {
          lCount++;
        } else {
          return false;
        }
      }
      if (lCount == ls2.Count) return true; else return false;
    }

    /// <summary>
    /// Gives the name of the containing folder, so "C:\a\b.txt" gives "a".
    /// </summary>
    public static string GetParentName(string path) {
      var k = FileDirPath.GetParent(path);
      return FileDirPath.GetFileName(k);
    }
    public static string GetFileName(string pathFile) {
      if (string.IsNullOrEmpty(pathFile)) return "";
      // A string that Parsing.IsUrl accepts is returned whole instead of being split on its
      // slashes.
      if (Parsing.IsUrl(pathFile)) return pathFile;
      var ls = GetListDir(pathFile);
      if (ls.Count > 0) {
        return ls[ls.Count - 1];
      } else return "";
    }
    /// <summary>
    /// Parent of "C:\a\b.txt" is "C:\a"; a single segment gives "", and a file under the root
    /// gives the root.
    /// </summary>
    public static string GetParent(string pathFile) {
      if (string.IsNullOrEmpty(pathFile)) return "";
      if (Parsing.IsUrl(pathFile)) return pathFile;
      var ls = GetListDir(pathFile);
      if (ls.Count < 2) return "";
      var st = string.Join(Sep, ls.GetRange(0, ls.Count - 1));
      return st == "" ? Sep : st;
    }
    /// <summary>
    /// Keeps the entries whose parent, as GetParent rebuilds it, equals pathDir ignoring case.
    /// pathDir itself is not normalised, so it matches only when written with Sep and without a
    /// trailing separator.
    /// </summary>
    public static List<string> GetListFileFromDir(string pathDir, List<string> listFile) {
      if (string.IsNullOrEmpty(pathDir)) return new List<string>();
      if (listFile.Count == 0) return new List<string>();
      var ls2 = new List<string>();
      pathDir = pathDir.ToLower();
      foreach (var v in listFile) {
        if (string.IsNullOrEmpty(v)) continue;
        var s = GetParent(v);
        if (string.IsNullOrEmpty(s)) { continue; }
        s = s.ToLower();
        if (s == pathDir) ls2.Add(v);
      }
      return ls2;
    }
    public static string GetLast(string path) {
      var ls = GetListDir(path);
      if (ls.Count > 0) return ls[ls.Count - 1]; else return "";
    }
    /// <summary>
    /// Splitting on both separators and skipping empty pieces turns "C:\a\\b/" into "C:", "a", "b".
    /// </summary>
    public static List<string> GetListDir(string dir) {
      var ls = new List<string>();
      if (string.IsNullOrEmpty(dir)) return ls;
      var ls2 = dir.Replace("/", @"\").Split('\\').ToList();
      // A path that starts at the root keeps it as an empty first segment.
      if (dir.StartsWith("/")) ls.Add("");
      foreach (var v in ls2) {
        if (string.IsNullOrEmpty(v)) continue;
        ls.Add(v);
      }
      return ls;
    }
    /// <summary>
    /// Both checks return "" when the path exists and a FileErr message otherwise.
    /// </summary>
    public static string GetDirExistErr(string path) {
      if (!Directory.Exists(path)) return FileErr.DirDoesntExist(path);
      return "";
    }
    public static string GetFileExistErr(string path) {
      if (!File.Exists(path)) return FileErr.FileDoesntExist(path);
      return "";
    }
  }
}
