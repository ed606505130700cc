/*
 * Checks that a path names an existing file whose size can be read, and records time-stamped
 * diagnostic lines in a list the caller hands over through InitSetListStr. When the check fails,
 * one line carries the exception text and a second names the first missing folder or file, found
 * by GetLineRed, between "!>>>" and "<<<" markers. ListStrCl formats the lines.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace refSql
{
    class FileException
    {
        /// <summary>
        /// Holds the caller's list by reference, so added lines show up directly in it.
        /// InitSetListStr has to run before CheckFile, or the lines go to a private list nobody
        /// reads.
        /// </summary>
        List<string> _listStr = new List<string>();
        ListStrCl _listStrCl = new ListStrCl();
        public void InitSetListStr(List<string> listStr)
        {
            _listStr = listStr;
        }
        public void CheckFile(string path)
        {
            // In the missing-file case the size probe below is skipped entirely.
            if (!File.Exists(path))
            {
                FileNotFoundException e = new FileNotFoundException(path);
               _listStrCl.AddToListException(_listStr, "FileNotFoundException", e.ToString());
               _listStrCl.AddToListException(_listStr, "FileNotFoundException", "!>>>" + GetLineRed(path) + "<<<");
               return;
            }
            string strError = "";
            try
            {
                // Reading Length makes FileInfo query the file system, so a path that exists but
                // cannot be examined throws here. Its message is recorded under the same title.
                var f = new FileInfo(path);
                long s1 = f.Length;
            }
            catch (Exception e)
            {
                strError = e.Message;
                _listStrCl.AddToListException(_listStr, "FileNotFoundException", strError);
                _listStrCl.AddToListException(_listStr, "FileNotFoundException", "!>>>" + GetLineRed(path) + "<<<");
            }
        }
        /// <summary>
        /// Walks the path one separator-separated segment at a time and returns the first folder,
        /// or the final file, that does not exist; "" if all exist.
        /// </summary>
        string GetLineRed(string path)
        {
            // The path is split only on the platform separator, so "C:\a\b.txt" gives "C:", "a",
            // "b.txt". If folder "a" is missing, the result is "a".
            string[] dirChain = path.Split(new char[] { Path.DirectorySeparatorChar });
            string pathCurrent = "";
            string strRed = "";
            for (int i = 0; i < dirChain.Length; i++)
            {
                bool exists = true;
                // Every segment except the last is tested as a folder, and only the last is tested
                // as a file.
                if (i != dirChain.Length - 1)
                {
                    // The trailing separator keeps the segments joined, e.g. "C:" becomes "C:\".
                    pathCurrent = pathCurrent + dirChain[i] + Path.DirectorySeparatorChar;
                    exists = Directory.Exists(pathCurrent);
                }
                else
                {
                    pathCurrent += dirChain[i];
                    exists = File.Exists(pathCurrent);
                    if (!exists) strRed = dirChain[i];
                }
                if (!exists)
                {
                    strRed = dirChain[i];
                    break;
                }
            }
            return strRed;
        }
    }
}
