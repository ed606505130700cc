/*
 * Lists file paths under a folder and returns an empty list instead of throwing when the path is
 * empty, missing or cannot be read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace refSql.FileCls
{
   public class FileListDir
    {
       public static List<string> GetListFile(string str, bool isTopOnly, string pattern = "*.*")
       {
           if (str.IsNullOrEmpty())
           {
               return new List<string>();
           }

           if (str.DirectoryExistsFalse())
           {
               return new List<string>();
           }

           var searchOption = isTopOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories;

           try
           {
               var files = Directory.GetFiles(str, pattern, searchOption);
              return files.ToList();
               
           }
           catch (Exception)
           {
               return new List<string>();
           }
       }

       /// <summary>
       /// Files directly in path are kept unless a key excludes them. Subfolders are filtered only
       /// at the first level: a subfolder and its whole tree are dropped if its full path contains
       /// any excluded text, case-insensitively. Example: excluding "bin" drops path\bin and also
       /// path\cabinet, and text that matches inside path itself drops every subfolder.
       /// </summary>
       public static List<string> GetListFile(string path, List<string> listDirExcluded, List<string> listKeyExcluded)
       {
           if (path.IsNullOrEmpty()) return new List<string>();

           if (path.DirectoryExistsFalse()) return new List<string>();

           var listDir = new List<string>();
           var listTopOnly=new List<string>();
           var listOtherDirs = new List<string>();

           try
           {
               listDir= Directory.GetDirectories(path).ToList();
               var listDirIncluded = new List<string>();

               foreach (var dir in listDir)
               {
                   var  s= listDirExcluded.FirstOrDefault(x => dir.ContainsIgnoreCase(x));
                   if (s == null)
                   {
                       listDirIncluded.Add(dir);
                   }
               }

              
               foreach (var d in listDirIncluded)
               {
                   listOtherDirs.AddRange(Directory.GetFiles(d, "*.*", SearchOption.AllDirectories));
               }

               listTopOnly = Directory.GetFiles(path, "*.*", SearchOption.TopDirectoryOnly).ToList();


           }
           catch (Exception)
           {
             // Any error while listing drops the whole result, not just the failing folder.
             return new List<string>();
           }



           var listOut=new List<string>();

           // Top-level files come after the subfolder files in the output.
           listOtherDirs.AddRange(listTopOnly);


           foreach (var f in listOtherDirs)
           {
               // Key exclusion matches anywhere in the full file path, case-insensitively, so a
               // key can also hit folder names.
               var s = listKeyExcluded.FirstOrDefault(y => f.ContainsIgnoreCase(y));
               if (s == null) listOut.Add(f);
           }


           return listOut;



       }



    }
}
