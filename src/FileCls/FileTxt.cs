/*
 * Reads a text file's lines into ListLines when an instance is built, and reads the first
 * character of a chosen line as an int or a bool. Static helpers append a line by rewriting the
 * whole file, overwrite a file with a string, or write a list of lines into a created parent
 * folder, returning the exception message instead of throwing. The instance Save methods write to
 * the constructor's path, creating the folder and file first, and skip the write when an exclusive
 * open fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace refSql.FileCls
{
    /// <summary>
    /// work with text files
    /// GetFirstLetterInt / GetFirstLetterBool take the first character of the given line
    /// of the file and read it as int or bool. First line - 0
    /// </summary>
    public class FileTxt
    {
        /// <summary>
        /// Kept even when the file is missing, so the instance Save methods can create it later.
        /// </summary>
        string _filePath;
        /// <summary>
        /// Characters that Windows rejects in file names; SaveLog turns each into "_".
        /// </summary>
        private static List<string> _listInvalidChar = new List<string>() { "<", ">", ":", "*", "\"", "/", @"\", "|", "?" };

        public List<string> ListLines = new List<string>();
        public FileTxt(string path)
        {
            _filePath = path;
            // A missing file leaves ListLines empty, so any later GetFirstLetter call runs out of
            // range.
            if (!File.Exists(path)) return;
            ListLines = ReadFrom(path).ToList();
        }
        /// <summary>
        /// Example: a line "7abc" gives "7" and then 7. A first character that is not a digit, such
        /// as "a", makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public int GetFirstLetterInt(int no)
        {
            string str = GetFirstLetterStr(no);
            int intFirst = Convert.ToInt32(str);
            return intFirst;
        }
        string GetFirstLetterStr(int no)
        {
            // The line must be non-empty, or Substring(0, 1) throws ArgumentOutOfRangeException.
            string str = ListLines[no];
            return str.Substring(0, 1);
        }
        public bool GetFirstLetterBool(int no)
        {
            // Any non-zero digit gives true, so "0..." is false and "1..." to "9..." are true.
            return Convert.ToBoolean(GetFirstLetterInt(no));
        }
        /// <summary>
        /// The file must already exist, because ReadAllLines throws if it does not. Every old line
        /// is read, and then the whole file is rewritten with str as its last line.
        /// </summary>
        public static void SafeToOneFileNotSafe(string filePath, string str)
        {
            List<string> listLines = File.ReadAllLines(filePath).ToList();
            listLines.Add(str);
            using (StreamWriter outputFile = new StreamWriter(filePath))
            {
                foreach (string line in listLines) outputFile.WriteLine(line);
            }
        }

        private static void SaveLog(string dirBase, List<string> listLines, string title, bool isErr)
        {
            DateTime dtNow = DateTime.Now;
            // Logs are grouped into one folder per day, named from two-digit year, month and day.
            // The file name is hour, minute and second plus five fraction digits, so two logs made
            // in the same second still get distinct names.
            string dirNameThisDay = dtNow.ToString("yyMMdd");
            string nameFileErr = dtNow.ToString("HHmmss_fffff");
            if (title.IsNullOrEmptyFalse())
            {
                if (title.Length > 100) title = title.Substring(0, 100);
                nameFileErr = nameFileErr + "_" + title;
                // Replacement runs after the title is joined, but the time part holds only digits
                // and "_". Only title characters change, so a title "a/b?" becomes "a_b_".
                foreach (string invalidChar in _listInvalidChar)
                {
                    nameFileErr = nameFileErr.Replace(invalidChar, "_");
                }
            }
            nameFileErr += ".txt";
            string targetFilePath = FileDirPath.Combine(dirBase, dirNameThisDay, nameFileErr);
            string strErr = Save(targetFilePath, listLines);
            // Save returns "" on success, so a non-empty result means the write threw. It is
            // reported only when isErr is set.
            if (isErr && strErr.IsNullOrEmptyFalse())
            {
                LogException.AddLog(strErr + " : fileName : " + nameFileErr, new StackFrame());
            }
        }
        public static string Save(string filePath, List<string> list)
        {
            string dir = FileDirPath.GetParent(filePath);
            // This call sits outside the try, so only failures of the write itself are turned into
            // the returned message.
            dir.CreateDirectory();
            try
            {
                File.WriteAllLines(filePath, list);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return "";
        }
        public static void SaveNotSafe(string filePath, string str)
        {
            // The file is created or overwritten with no folder creation, and exceptions reach the
            // caller.
            using (StreamWriter outputFile = new StreamWriter(filePath))
            {
                outputFile.Write(str);
            }
        }
        
        public void Save(string str)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(str);
            Save(builder);
        }
        public void Save(StringBuilder builder0)
        {
            // Without this step IsFileLocked would hit FileNotFoundException, which is an
            // IOException, and treat the missing file as locked, so nothing would be written.
            if (!File.Exists(_filePath))
            {
                // If the target directory doesn't exist, create it.
                string dir = Path.GetDirectoryName(_filePath);
                if (dir != null && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                FileStream fs = File.Create(_filePath);
                // File.Create returns an open stream, and it is closed at once so the lock check
                // and the writer can open the file.
                fs.Close();
            }
            FileInfo fileInfo = new FileInfo(_filePath);
            if (IsFileLocked(fileInfo))
            {
                // A locked file makes the write silently skipped, and the caller gets no signal.
                return;
            }
            try
            {
                using (StreamWriter outputFile = new StreamWriter(_filePath))
                {
                    outputFile.Write(builder0);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// An exclusive read-write open is tried. Any IOException, a sharing violation included,
        /// counts as locked, while other exceptions such as UnauthorizedAccessException propagate.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return false;
        }
        /// <summary>
        /// The reader stays open until enumeration ends. The constructor's ToList drains it at
        /// once, which closes the file.
        /// </summary>
        IEnumerable<string> ReadFrom(string file)
        {
            string line;
            using (var reader = File.OpenText(file))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    yield return line;
                }
            }
        }
    } 
}
