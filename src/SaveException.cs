/*
 * Holds the static log path and writes a caller-shared line list into it, either after the
 * existing content (SaveLog) or before it (SaveLogToBegin). Both read the whole file into memory,
 * build the full text, and hand it to SavePathFile. SavePathFile makes sure the file exists, skips
 * the write if the file cannot be opened for reading, and otherwise empties and rewrites it. Read
 * and write errors are swallowed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace refSql
{
    class SaveException
    {
        /// <summary>
        /// Set by InitSetListStr to the caller's list, so lines the caller adds are the ones saved.
        /// </summary>
        List<string> _listLines = new List<string>();

        public void InitSetListStr(List<string> listStr)
        {
            _listLines = listStr;
        }

        /// <summary>
        /// This path is static, so SetPath on any instance changes it for all instances.
        /// </summary>
        public static string PathFile = "C:\\Logs\\LogCtrl.txt";
        public void SetPath(string str)
        {
            PathFile = str;
        }
        public void SaveLogToBegin()
        {
            if (_listLines.Count == 0) return;
            // When the file is missing nothing is written, unlike SaveLog, which creates the file
            // through SavePathFile.
            if (File.Exists(PathFile)) 
            {
                try
                {
                    IEnumerable<string> strings = File.ReadLines(PathFile);
                    var listStrOldFile = new List<string>(strings);

                    // New lines come first and old content after, so the newest entries sit at the
                    // top.
                    List<string> listNew = _listLines.Concat(listStrOldFile).ToList();


                    StringBuilder builder = new StringBuilder();
                    AddArrayToBuilder(builder, listNew);
                    SavePathFile(builder);
                    return;
                }
                catch
                {
                }
            }
        }
        public void SaveLog()
        {
            if (_listLines.Count == 0) return;
            StringBuilder builder = new StringBuilder();
            if (File.Exists(PathFile))
            {
                try
                {
                    IEnumerable<string> strings = File.ReadLines(PathFile);
                    var listStrOldFile = new List<string>(strings);
                    if (listStrOldFile.Count != 0)
                    {
                        AddArrayToBuilder(builder, listStrOldFile);
                    }
                }
                catch
                {
                }
            }
            // The new lines go after any old content, so the file grows downward.
            AddArrayToBuilder(builder, _listLines);
            SavePathFile(builder);
        }
        void AddArrayToBuilder(StringBuilder builder, List<string> listStr)
        {
            // Each line is followed by Environment.NewLine, including the last.
            foreach (string str in listStr) builder.Append(str).AppendLine();
        }

        void SavePathFile(StringBuilder builder)
        {
            // The file is created first so the lock check opens an existing file.
            CreateNewFile();
            FileInfo fileInfo = new FileInfo(PathFile);
            if (IsFileLocked(fileInfo)) return;
                // The file is emptied and then written with append set, which leaves exactly the
                // builder's text in it.
                File.WriteAllText(PathFile, string.Empty);
                try
                {
                    using (StreamWriter outputFile = new StreamWriter(PathFile, true))
                    {
                        outputFile.Write(builder);
                    }
                }
                catch
                {
                }
        }
        public void CreateNewFile()
        {
            if (!File.Exists(PathFile))
            {
                string dir = Path.GetDirectoryName(PathFile);
                if (dir != null && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
                
                    FileStream fs = File.Create(PathFile);
                    fs.Close();
            }
        }
        /// <summary>
        /// This check only tries a shared read. It reports locked when another handle holds the
        /// file in a way that blocks reading alongside it, such as open for writing.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.OpenRead();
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
    }
}
