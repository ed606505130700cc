/*
 * Reads delimited text files line by line and turns them into rows of fields, either as nested
 * lists or as a rectangular string grid. Each public reader first checks the file with
 * IsFileExists, which logs a missing path, then loads every line through ReadFrom and can drop the
 * first line, for example a header, when isFirstLine is false. GetListFrom reads only the first N
 * lines, through ReadFirstLines with UTF-8. Fields are split on plain commas, or on quoted-comma
 * separators in the quoted variant.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace refSql.FileCls
{
    public class FileImport
    {
        public static List<List<string>> GetListWordsFromCsvWithQuotes(string path, bool isFirstLine = true)
        {
            //"dkdkdk","kfkdl","",""dkdkdk,kfkdl,kkk""       
            int i = 0;
            if (!IsFileExists(path)) return new List<List<string>>();
            List<string> lines = ReadFrom(path).ToList();
            return lines
                .Where(line => { i++; return i != 1 || isFirstLine; })
                .Select(line => GetListWordQuotes(line)).ToList();
        }

        /// <summary>
        /// Strips the first and last character, taken to be the outer quotes, then splits on a
        /// quote-comma-quote separator with optional spaces, e.g. "a", "b","c" gives a, b and c.
        /// Lines under two characters are returned whole as one field.
        /// </summary>
        private static List<string> GetListWordQuotes(string line)
        {
            //"dkdkdk","kfkdl","",""dkdkdk,kfkdl,kkk""
            //"dkdkdk","kfkdl","",""""","jjdjkdk","uuuuuu"
            if (line.Length < 2) return new List<string> { line };
            return Regex.Split(line.Substring(1, line.Length - 2), "\"\\s*,\\s*\"").ToList(); //separator is "," 
        }

        public static List<List<string>> GetListWordsFromCsv(string path, bool isFirstLine = true)
        {
            int i = 0;
            if (!IsFileExists(path)) return new List<List<string>>();
            List<string> lines = ReadFrom(path).ToList();
            // A plain Split(',') does not honour quotes, so a quoted value containing a comma
            // becomes two fields.
            return lines.Where(line => { i++; return i != 1 || isFirstLine; })
                .Select(line => line.Split(',').ToList()).ToList();
        }

        public static string[,] GetArrStrFromCsv(string path, bool isFirstLine = true)
        {
            int i = 0;
            // A missing file gives a 1x1 grid whose only cell is null, not an empty grid.
            if (!IsFileExists(path)) return new string[1, 1];
            List<string> lines = ReadFrom(path).ToList();
            List<List<string>> list = lines
                .Where(line => { i++; return i != 1 || isFirstLine; })
                .Select(line => line.Split(',').ToList()).ToList();


            int rows = list.Count;
            // Rows can have different lengths, so the grid takes the widest row and shorter rows
            // leave null cells. An empty file gives an empty grid.
            int columns = list.Count == 0 ? 0 : list.Max(x => x.Count);
            // Example: lines "a,b" and "c" give a 2x2 grid with res[1,1] left null.
            string[,] res = new string[rows, columns];
            for (int j = 0; j < list.Count; j++)
            {
                List<string> list1 = list[j];
                for (int k = 0; k < list1.Count; k++)
                {
                    res[j, k] = list1[k];
                }
            }
            return res;
        }
        public static bool IsFileExists(string pathFile)
        {
            if (!File.Exists(pathFile))
            {
                LogException.AddLog($"(!File.Exists({pathFile})", new StackFrame());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Read N first Lines in File
        /// </summary>
        /// <param name="file"></param>
        /// <param name="lineCount">if  0 get  all lines</param>
        /// <returns>List String first N Lines</returns>
        public static List<string> GetListFrom(string file, int lineCount)
        {
            if (!File.Exists(file)) return new List<string>();
            List<string> list = ReadFirstLines(file, lineCount, Encoding.UTF8).ToList();
            return list;
        }

        /// <summary>
        /// Lazy reader: lineCount 0 yields every line, a positive value stops after that many, and
        /// a negative value yields nothing because the count test fails.
        /// </summary>
        private static IEnumerable<string> ReadFirstLines(string file, int lineCount, Encoding encoding)
        {
            //with pattern Enumerable
            string line;
            //Read file
            using (var reader = new StreamReader(file, encoding, true))
            {
                int k = 0;
                while ((line = reader.ReadLine()) != null && (lineCount == 0 || lineCount > 0 && k < lineCount))
                {
                    k++;
                    yield return line;
                }
            }
        }

        /// <summary>
        /// Reads up to four leading bytes; a shorter file leaves the rest zero. With no recognised
        /// byte order mark it falls back to ASCII.
        /// </summary>
        private static Encoding GetEncoding(string filename)
        {
            var bom = new byte[4];
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                file.Read(bom, 0, 4);
            }

            // Analyze the BOM
            if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76) return Encoding.UTF7;
            if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) return Encoding.UTF8;
            if (bom[0] == 0xff && bom[1] == 0xfe) return Encoding.Unicode; //UTF-16LE
            if (bom[0] == 0xfe && bom[1] == 0xff) return Encoding.BigEndianUnicode; //UTF-16BE
            if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff) return Encoding.UTF32;
            return Encoding.ASCII;
        }

        /// <summary>
        /// Lazy, so the file stays open until enumeration ends; callers here call ToList at once.
        /// With detection on, a byte order mark overrides Encoding.Default.
        /// </summary>
        public static IEnumerable<string> ReadFrom(string file)
        {

            string line;
            using (var reader = new StreamReader(file, Encoding.Default, true))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    yield return line;
                }
            }
        }


    }
}
