/*
 * Wraps file operations so that failures come back as values: Rename, WriteLine, CreateFile and
 * SetFileDate return "" on success and a check or exception message otherwise. Some of them also
 * log through LogException with a StackFrame. New paths are built with FileDirPath.GetParent and
 * Combine. GetFileInfoExt reads size, times and flags into a FileInfoExt, whose inherited Err
 * carries any failure. Its overloads log that error, copy it onto a caller's object, or read a
 * whole list or folder, while DateFileDir holds just the creation and last-write times.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using refSql.Cl;

namespace refSql.FileCls {
  public class FileExt {
    /// <summary>
    /// Moves the file to nameNew inside its own folder. It refuses when the new path equals the old
    /// one or already exists, and any exception from File.Move comes back as its message.
    /// </summary>
    public static string Rename(string pathFile, string nameNew) {
      if (pathFile.FileDoesntExist()) return "Rename pathFile.FileDoesntExist() : " + pathFile;
      if (nameNew.IsNullOrEmpty()) return "Rename nameNew.IsNullOrEmpty() : " + pathFile;
      try {
        var fileParent = FileDirPath.GetParent(pathFile);
        var pathFileNew = FileDirPath.Combine(fileParent, nameNew);
        if (pathFile == pathFileNew) return "pathFile == pathNew : " + pathFile;
        if (pathFileNew.FileExists()) return "pathNew.FileExists(): " + pathFileNew;
        File.Move(pathFile, pathFileNew);
      } catch (Exception ex) { return ex.Message; }
      return "";
    }
    /// <summary>
    /// Builds the same target path as Rename without touching the disk; when
    /// nameNew.IsNullOrEmpty() holds, it returns "".
    /// </summary>
    public static string GetFilePathRenamed(string pathFile, string nameNew) {
      if (nameNew.IsNullOrEmpty()) return "";
      var fileParent = FileDirPath.GetParent(pathFile);
      var pathFileNew = FileDirPath.Combine(fileParent, nameNew);
      return pathFileNew;
    }
    /// <summary>
    /// Clears only the ReadOnly bit and leaves the other attributes as they were; exceptions from
    /// reading or setting attributes reach the caller.
    /// </summary>
    public static void RemoveReadOnlyAttribute(string path) {
      FileAttributes attributes = File.GetAttributes(path);
      if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
        attributes = RemoveAttribute(attributes, FileAttributes.ReadOnly);
        File.SetAttributes(path, attributes);
      }
    }
    private static FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove) {
      return attributes & ~attributesToRemove;
    }
    /// <summary>
    /// Calls CreateDirectory on the parent path before File.WriteAllLines, which replaces any
    /// existing file. An exception is logged and its message returned.
    /// </summary>
    public static string WriteLine(string path, List<string> listLine) {
      if (path.IsNullOrEmpty()) return "path.IsNullOrEmpty()";
      try {
        var pathParent = FileDirPath.GetParent(path);
        pathParent.CreateDirectory();
        File.WriteAllLines(path, listLine);
      } catch (Exception ex) {
        LogException.AddLog(ex.Message, new StackFrame());
        return ex.Message;
      }
      return "";

    }
    /// <summary>
    /// File.Create makes an empty file or truncates an existing one, and its stream is closed at
    /// once. Each time is then set only when it is not default(DateTime) and differs from the
    /// current value. If GetFileInfoExt reports an error, the times are left untouched. Any
    /// exception is logged and a fixed message returned.
    /// </summary>
    public static string CreateFile(string path, DateTime creationTime, DateTime lastWriteTime) {
      if (path.IsNullOrEmpty()) return "path.IsNullOrEmpty()";
      try {
        var pathParent = FileDirPath.GetParent(path);
        pathParent.CreateDirectory();
        using (File.Create(path)) { }
        var v = GetFileInfoExt(path);
        if (v.Err.IsNullOrEmptyFalse()) return "";
        if (creationTime != default(DateTime) && v.CreationTime != creationTime) File.SetCreationTime(path, creationTime);
        if (lastWriteTime != default(DateTime) && v.LastWriteTime != lastWriteTime) File.SetLastWriteTime(path, lastWriteTime);
      } catch (Exception ex) {
        LogException.AddLog(ex.Message, new StackFrame());
        return "Error CreateFile";
      }
      return "";
    }

    public static FileInfoExt GetFileInfoExt(string path, StackFrame sf) {
      var v = GetFileInfoExt(path);
      if (v.IsErr && sf != null) {
        LogException.AddLog(v.Err, sf);
      }
      return v;
    }
    /// <summary>
    /// When the read fails, copies Err onto the string property of t whose name equals the Err
    /// parameter, found by reflection; fields of that name are not set.
    /// </summary>
    public static FileInfoExt GetFileInfoExt<T>(string path, StackFrame sf, T t, string Err = "Err") {
      var infoExt = GetFileInfoExt(path, sf);

      if (infoExt.IsErr) {
        var props = typeof(T).GetProperties();
        foreach (var prop in props) {
          if (prop.PropertyType == typeof(string) && prop.Name == Err) {
            prop.SetValue(t, infoExt.Err);
          }
        }
      }

      return infoExt;
    }
    /// <summary>
    /// Reads the paths in order and stops at the first one whose Err.IsNullOrEmptyFalse() holds,
    /// returning only the entries read before it.
    /// </summary>
    public static List<FileInfoExt> GetFileInfoExt(List<string> listPath, StackFrame sf) {
      var ls = new List<FileInfoExt>();
      foreach (var v in listPath) {
        var vf = GetFileInfoExt(v, sf);
        if (vf.Err.IsNullOrEmptyFalse()) {
          return ls;
        }
        ls.Add(vf);
      }
      return ls;
    }
    /// <summary>
    /// An empty or missing path sets Err and leaves IsExist false. A later FileInfo failure sets
    /// Err from the exception while IsExist stays true and the values already read remain.
    /// </summary>
    public static FileInfoExt GetFileInfoExt(string path) {
      var v = new FileInfoExt();
      if (path.IsNullOrEmpty()) { v.Err = "string.IsNullOrEmpty(path)"; return v; }
      if (path.FileDoesntExist()) { v.Err = "path.FileDoesntExist() : " + path; return v; }
      v.IsExist = true;
      try {
        v.Path = path;
        var inf = new FileInfo(path);
        v.FileLength = inf.Length;
        v.LastWriteTime = inf.LastWriteTime;
        v.IsReadOnly = inf.IsReadOnly;

        v.CreationTime = inf.CreationTime;
        v.IsHidden = inf.Attributes.HasFlag(FileAttributes.Hidden);
        v.LastAccessTime = inf.LastAccessTime;

      } catch (Exception ex) { v.Err = ex.Message; return v; }

      return v;
    }
    /// <summary>
    /// Returns null when the file is missing or FileInfo throws.
    /// </summary>
    public static DateFileDir GetFileDate(string path) {
      if (path.FileExists()) {
        try {
          var inf = new FileInfo(path);
          return new DateFileDir() {
            CreationTime = inf.CreationTime,
            LastWriteTime = inf.LastWriteTime,
          };
        }
        catch (Exception) {
          return null;
        }
      }
      else return null;
    }
    /// <summary>
    /// A default(DateTime) argument leaves that time unchanged; an exception's message is returned.
    /// </summary>
    public static string SetFileDate(string pathFile, DateTime dateCreated, DateTime dateLastWrite) {
      try {
        if (dateCreated != default(DateTime)) File.SetCreationTime(pathFile, dateCreated);
        if (dateLastWrite != default(DateTime)) File.SetLastWriteTime(pathFile, dateLastWrite);
      } catch (Exception ex) {
        return ex.Message;
      }
      return "";
    }
    public static List<FileInfoExt> GetFileInfoExtFromDir(string dir, StackFrame sf) {
      if (dir.DirectoryExistsFalse()) return new List<FileInfoExt>();
      var listPath = dir.GetListFile(false, "*.*");
      return GetFileInfoExt(listPath, sf);
    }
    /// <summary>
    /// File.SetAttributes with Hidden replaces all attributes with Hidden alone; IsReadOnly is then
    /// set to the given value either way, and errors are only logged.
    /// </summary>
    public static void SetAttrTrue(string path, bool isReadOnly, bool isHidden) {
      try {
        if (isHidden) File.SetAttributes(path, FileAttributes.Hidden);
        var info = new FileInfo(path);
        info.IsReadOnly = isReadOnly;
      } catch (Exception ex) {
        LogException.AddLog(ex.Message, new StackFrame());
      }
    }
  }
  public class FileInfoExt : ErrRes {

    public long FileLength = 0;
    public string Path = "";
    public bool IsExist = false;
    public bool IsReadOnly = false;
    public bool IsHidden = false;

    /// <summary>
    /// Convert.ToInt32 rounds to the nearest whole number, with halves going to the even one:
    /// 1,572,864 bytes is 1.5 MB and gives 2, and 500 bytes gives 0 KB.
    /// </summary>
    public int FileSizeMb {
      get {
        return Convert.ToInt32(FileLength / 1024.0 / 1024.0);
      }
    }
    public int FileSizeKb {
      get {
        return Convert.ToInt32(FileLength / 1024.0);
      }
    }
    public string GetFileName() {
      return FileDirPath.GetFileName(Path);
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

    DateTime lastAccessTime;
    public DateTime LastAccessTime {
      get { return lastAccessTime; }
      set {
        lastAccessTime = value;
      }
    }
    /// <summary>
    /// Exposes the ticks of LastWriteTime as a single number for comparing write times.
    /// </summary>
    public long Ticks {
      get {
        return LastWriteTime.Ticks;
      }
    }
  }
  public class DateFileDir {
    DateTime creationTime;
    DateTime lastWriteTime;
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
