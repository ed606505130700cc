/*
 * Compares two sets of files by content hash. It finds source files that have no copy on the
 * target side, and target files that match a source by content under another name. Callers fill
 * the source and target path lists through AddFileFrom and AddFileTo, then call DoComparison.
 * DoComparison hashes every path and appends results to ListNotCopied and ListRenamed. The static
 * helpers build the same hashed FileComp records from a folder or a path list and can be used on
 * their own.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace refSql.FileCls
{
    public class FileComparison
    {
        /// <summary>
        /// DoComparison reads these lists but never clears them, so each call sees all paths added
        /// so far.
        /// </summary>
        public List<string> ListFileFrom = new List<string>();
        public List<string> ListFileTo = new List<string>();
        /// <summary>
        /// Results are appended on each DoComparison call and are never cleared here.
        /// </summary>
        public List<FileComp> ListNotCopied = new List<FileComp>();
        public List<FileComp> ListRenamed = new List<FileComp>();



        public void AddFileFrom(List<string> listFrom)
        {
            AddFile(listFrom, ListFileFrom);
        }

        public void AddFileTo(List<string> listFrom)
        {
            AddFile(listFrom, ListFileTo);
        }

        public void DoComparison()
        {
           var listFromComparison= GetListFileComparisonListFile(ListFileFrom);
           var listToComparison= GetListFileComparisonListFile(ListFileTo);

            foreach ( var comparison in listFromComparison)
            {
                // A source counts as copied if any target has the same hash, whatever its name or
                // folder.
                var any =listToComparison.Any(x => x.Hash == comparison.Hash);
                if(!any) ListNotCopied.Add(comparison);
            }



            foreach (var comparison in listFromComparison)
            {
                // Targets with equal content but a different FileName are recorded as renamed
                // copies; names are compared with ordinal, case-sensitive string equality.
                var comparisonList = listToComparison.Where(x => x.Hash == comparison.Hash&& x.FileName != comparison.FileName).ToList();
               
                if (comparisonList.Count > 0)
                {
                    ListRenamed.AddRange(comparisonList);
                }


            }
        }


        public static List<FileComp> GetListFileComparisonFolder(string path, bool isSubFolders=false)
        {
            var listFile = new List<string>();
            if (isSubFolders)
            {
                listFile = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).ToList();
            }
            else
            {
                listFile = Directory.GetFiles(path).ToList();
            }
            return GetListFileComparisonListFile(listFile);
        }



        void AddFile(List<string> listFrom, List<string> listToAdd)
        {
            foreach (var f in listFrom)
            {
                var attr = File.GetAttributes(f);
              
                // A directory contributes only its own files, not those in its subfolders, because
                // GetFiles is called without a search option.
                if (attr.HasFlag(FileAttributes.Directory))
                {
                   listToAdd.AddRange(Directory.GetFiles(f).ToList());
                }
                else
                {
                    listToAdd.Add(f);
                }
            }
        }


        public static List<FileComp> GetListFileComparisonListFile(List<string> listFile)
        {
            var list = new List<FileComp>();

            foreach (var path in listFile)
            {
                var comp = new FileComp();
                var hash = ExtMet.GetFileHash(path, "", false);
                var fileInfo = path.GetFileInfoExt();

                comp.PathFile = path;
                comp.Hash = hash;
                comp.DateModified = fileInfo.LastWriteTime;
                comp.FileName = fileInfo.GetFileName();

                list.Add(comp);
            }

            return list;
        }



    }
}
