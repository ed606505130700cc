/*
 * Builds the "Err: ..." messages for missing files and directories and checks path lengths, with
 * "" meaning no error.
 */
using System.IO;

namespace refSql.FileCls {
  public class FileErr {
    public static string FileDoesntExist(string path) {
      if (File.Exists(path)) return "";
      return string.Format("Err: File Doesn't Exist: {0}", path);
    }
    public static string DirDoesntExist(string path) {
      return string.Format("Err: Directory Doesn't Exist: {0}", path);
    }
    /// <summary>
    /// Fails a path of 260 or more characters, or one whose Parent() has 248 or more, returning the
    /// failed check's text.
    /// </summary>
    public static string GetPathFileLengthErr(string pathFile) {
      int max = 260;
      int maxDir = 248;
      if (string.IsNullOrEmpty(pathFile))
        return "string.IsNullOrEmpty(pathFile)";
      if (pathFile.Length >= max)
        return "pathFile.Length >= max";
      if (pathFile.Parent().Length >= maxDir)
        return "pathFile.Parent().Length >= maxDir";
      return "";
    }
  }
}
