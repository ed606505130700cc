/*
 * Path helpers build locations under the hosted app's App_Data and the app's Temp folder, find the
 * common folder of a set of file paths, and read a numeric suffix from a file name that
 * Parsing.GetTime turns into a time string.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using refSql;

namespace refSql
{
    public class FilePathCl
    {
        public static string GetPathAppData(string fileName)
        {
            // Outside a hosted web app the physical path is null, so the result becomes the
            // relative path App_Data/<fileName>.
            string projectPath = HostingEnvironment.ApplicationPhysicalPath ?? "";
            string pathData = Path.Combine(projectPath, "App_Data", fileName);
            return pathData;
        }

        


        /// <param name="list">Список filePathNames</param>
        /// <returns>Возвращет общую папку путей в списке filePathNames</returns>
        public static string GetFolderRoot(List<string> list)
        {
            // Starts from the folder of the smallest path in sort order and climbs until every
            // path lies under it: for "C:\w\a\1.txt" and "C:\w\b\2.txt" it tries "C:\w\a", fails,
            // then returns "C:\w"; reaching the root without a match gives "".
            string pathMin = Path.GetDirectoryName(list.Min(x => x));
            if(string.IsNullOrEmpty(pathMin)) return "";

            // This first check is case-sensitive while the loop below ignores case, so a case
            // mismatch only matches after moving up one level.
            // A folder counts only when followed by a separator, so "web" is not a folder of "web2".
            char sep = Path.DirectorySeparatorChar;
            bool res = list.All(x => x.Contains(pathMin.TrimEnd(sep) + sep));

            while (!res)
            {
                DirectoryInfo d= new DirectoryInfo(pathMin);
                DirectoryInfo parent = d.Parent;

                if (parent == null) return "";
                
                pathMin = parent.FullName;
                res = list.All(x => x.ToLower().Contains(pathMin.ToLower().TrimEnd(sep) + sep));
            }
            return pathMin ;
        }



        public static string GetTimeFromPathEnd(string filePath, string prefix = "_prv")
        {
            // A missing prefix or a non-numeric suffix gives -1, which becomes an empty string.
            int index = GetIntFromPath(filePath, prefix);
            if (index < 0) return "";

            string time = Parsing.GetTime(index);

            return time;
        }

        private static int GetIntFromPath(string filePath, string prefix)
        {
            string fileName = Path.GetFileNameWithoutExtension(filePath);

            if (fileName == null) return -1;

            List<int> indexList = fileName.AllIndexesOf(prefix).ToList();
            if (indexList.Count > 0)
            {
                int indexLast = indexList[indexList.Count - 1];

                // Only the last occurrence of the prefix counts; every prefix in the text
                // SubstringEnd returns is removed, and the rest must parse as an int, so "_prv125"
                // yields 125.
                string s = fileName.SubstringEnd(indexLast);

                string s2 = s.Replace(prefix, "");
                bool res = int.TryParse(s2, out int index);
                if (!res) return -1;

                return index;
            }
            return -1;
        }





        public static string GetFolderAppTemp()
        {
            // "Temp" is appended to BaseDirectory directly, with no separator added.
            string dirTemp = System.AppDomain.CurrentDomain.BaseDirectory + "Temp";
            return dirTemp;
        }

        public static string GetFolderAppTemp(string folderName)
        {
            string dirTemp = System.AppDomain.CurrentDomain.BaseDirectory + "Temp" + Path.DirectorySeparatorChar + folderName;
            return dirTemp; 
        }
    }
}
