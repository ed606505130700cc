/*
 * Directory helpers: rename a folder within its parent, create one and set its times, read its
 * times, total its size and file count, and list empty subfolders. Failures come back as a message
 * string ("" on success), an Err field or null, and are not thrown. GetDirExtInfo builds on
 * GetDirLength, and GetListFileDirEmptyData runs the recursive walk of GetListDirEmpty before
 * calling GetDirExtInfo for each folder it finds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace refSql.FileCls {
  public class FileDirExt {

    /// <summary>
    /// nameNew is joined to the parent of pathDir, so "C:\a\old" with "new" moves to "C:\a\new". A
    /// message from a failed Directory.Move is returned, not thrown.
    /// </summary>
    public static string Rename(string pathDir, string nameNew) {
      if (pathDir.DirectoryExistsFalse()) return "pathDir.DirectoryExistsFalse() : " + pathDir;
      if (nameNew.IsNullOrEmpty()) return "nameNew.IsNullOrEmpty(), Rename : " + pathDir;
      try {
        var dirBase = FileDirPath.GetParent(pathDir);
        var pathFileNew = FileDirPath.Combine(dirBase, nameNew);
        if (pathDir == pathFileNew) return "pathFile == pathNew";
        if (pathFileNew.DirectoryExists()) return "pathNew.DirectoryExists()";
        Directory.Move(pathDir, pathFileNew);
      } catch (Exception ex) { return ex.Message; }
      return "";
    }
    /// <summary>
    /// default(DateTime) means "leave as is": each time is set only when a non-default value
    /// differs from the current one. Errors are logged and reduced to "Error CreateDir".
    /// </summary>
    public static string CreateDir(string path, DateTime creationTime, DateTime lastWriteTime) {
      if (path.IsNullOrEmpty()) return "path.IsNullOrEmpty()";
      try {
        if (path.DirectoryExistsFalse()) path.CreateDirectory();
        // GetDirExtInfo also walks every file to total the size, but only its two times are used
        // here.
        var v = GetDirExtInfo(path);
        if (creationTime != default(DateTime) && v.CreationTime != creationTime) Directory.SetCreationTime(path, creationTime);
        if (lastWriteTime != default(DateTime) && v.LastWriteTime != lastWriteTime) Directory.SetLastWriteTime(path, lastWriteTime);
      } catch (Exception ex) {
        LogException.AddLog(ex.Message, new StackFrame());
        return "Error CreateDir";
      }
      return "";
    }
    /// <summary>
    /// null means either that the folder is missing or that reading its times threw; callers cannot
    /// tell which.
    /// </summary>
    public static DateFileDir GetDirDate( string path) {
      if (path.DirectoryExists()) {
        try {
          return new DateFileDir() {
            CreationTime = Directory.GetCreationTime(path),
            LastWriteTime = Directory.GetLastWriteTime(path),
          };
        }
        catch (Exception) {
          return null;
        }
      }
      else return null;
    }
    /// <summary>
    /// Fields not yet reached keep their defaults when Err is set. A size error returns a fresh
    /// object, so the LastWriteTime already read is not kept.
    /// </summary>
    public static DirInfoExt GetDirExtInfo(string path) {
      var v = new DirInfoExt();
      if (string.IsNullOrEmpty(path)) { v.Err = "string.IsNullOrEmpty(path)"; return v; }
      if (!Directory.Exists(path)) { v.Err = "!Directory.Exists(path) : " + path; return v; }
      v.LastWriteTime = Directory.GetLastWriteTime(path);

      var resLength = GetDirLength(path);
      if (resLength.Err.IsNullOrEmptyFalse()) { return new DirInfoExt() { Err = resLength.Err }; }

      var db = resLength.Ti;
      v.DirLength = db.Length;
      v.FileCount = db.FileCount;

      v.Path = path;
      v.CreationTime = Directory.GetCreationTime(path);
      return v;
    }

    /// <summary>
    /// A missing directory is not an error and gives Length 0 and FileCount 0. Any exception while
    /// listing or sizing returns Err with no partial totals.
    /// </summary>
    public static ResErr<SumLengthCount> GetDirLength(string path) {
      var db = new SumLengthCount();
      if (Directory.Exists(path)) {

        try {
          var listFile = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).ToList();
          db.FileCount += listFile.Count;
          foreach (var file in listFile) {
            db.Length += new FileInfo(file).Length;
          }
        } catch (Exception ex) {
          return new ResErr<SumLengthCount>() { Err = ex.Message + ": " + path };
        }
      }
      return new ResErr<SumLengthCount>() { Ti = db };
    }
    /// <summary>
    /// If GetDirExtInfo fails for a folder, its times stay at default(DateTime).
    /// </summary>
    public static List<FileDirEmptyData> GetListFileDirEmptyData(string folderFrom, List<string> listExcluded) {
      var ls = new List<FileDirEmptyData>();
      var listDirEmpty = GetListDirEmpty(folderFrom, listExcluded);
      foreach (var v in listDirEmpty) {
        var dirInfo = GetDirExtInfo(v);
        ls.Add(new FileDirEmptyData() {
          Path = v,
          CreationTime = dirInfo.CreationTime,
          LastWriteTime = dirInfo.LastWriteTime,

        });
      }
      return ls;
    }
    public static List<String> GetListDirEmpty(string path, List<string> listExcluded) {

      var dirEmpty = new List<string>();

      SetListDirEmpty(path, dirEmpty, listExcluded);

      return dirEmpty;
    }

    /// <summary>
    /// Depth-first, so deeper folders are added before their parents. A folder counts only when it
    /// has no files and no subfolders, so a folder whose only child is an empty folder is not
    /// added. A path containing any excluded entry, ignoring case, is skipped with its whole
    /// subtree. The start folder itself is never tested.
    /// </summary>
    static void SetListDirEmpty(string startLocation, List<string> listDir, List<string> listExcluded) {
      foreach (var directory in Directory.GetDirectories(startLocation)) {
        var exc = listExcluded.FirstOrDefault(x => directory.ContainsIgnoreCase(x));
        if (exc != null) continue;

        SetListDirEmpty(directory, listDir, listExcluded);
        if (Directory.GetFiles(directory).Length == 0 && Directory.GetDirectories(directory).Length == 0) {
          listDir.Add(directory);
        }
      }
    }
  }
  /// <summary>
  /// Running totals filled by GetDirLength.
  /// </summary>
  public class SumLengthCount {
    public long Length = 0;
    public int FileCount = 0;
  }
  /// <summary>
  /// IsErr is true exactly when Err is not empty.
  /// </summary>
  public class DirInfoExt {
    string path;
    public string Err = "";
    public long DirLength = 0;
    public int FileCount = 0;
    public string Path {
      get { return path; }
      set {
        path = value;
      }
    }
    DateTime lastWriteTime;
    public DateTime LastWriteTime {
      get { return lastWriteTime; }
      set {
        lastWriteTime = value;
      }
    }

    DateTime creationTime;
    public DateTime CreationTime {
      get { return creationTime; }
      set {
        creationTime = value;
      }
    }

    public int DirSizeMb {
      get {
        // Convert.ToInt32 rounds to the nearest whole number, with halves going to the even one:
        // 1,572,864 bytes is 1.5 MB, which gives 2, and 2.5 MB also gives 2.
        return Convert.ToInt32(DirLength / 1024.0 / 1024.0);
      }
    }

    public bool IsErr {
      get {
        return !string.IsNullOrEmpty(Err);
      }
    }
  }
  /// <summary>
  /// Path and times of one empty folder, as filled by GetListFileDirEmptyData.
  /// </summary>
  public class FileDirEmptyData {
    string path;
    DateTime creationTime;
    DateTime lastWriteTime;
    public string Path {
      get { return path; }
      set {
        path = value;
      }
    }
    public DateTime CreationTime {
      get { return creationTime; }
      set {
        creationTime = value;
      }
    }
    public DateTime LastWriteTime {
      get { return lastWriteTime; }
      set {
        lastWriteTime = value;
      }
    }

  }
}
