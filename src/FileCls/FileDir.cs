/*
 * Copies, moves and deletes whole directory trees, returning an error text, or an empty string on
 * success. CopyPaste recreates the source folder under its own name inside the paste folder by
 * rewriting the parent part of each file path. It copies the files one at a time with overwrite,
 * then recreates empty subfolders through CreateEmptyDir and, for a cut, removes the source with
 * DeleteDir. Move makes a single Directory.Move call after its checks, and DeleteDirIfEmpty
 * removes a tree that holds no files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace refSql.FileCls
{
    public class FileDir
    {
        public static string MoveCopyPaste(string dirCut, string dirPaste)
        {
          return  CopyPaste(dirCut, dirPaste,true);
        }

        public static string CopyPaste(string dirCopy,string dirPaste, bool isCut=false)
        {
            var list = new List<string>();

            try
            {
                list = Directory.GetFiles(dirCopy, "*.*", SearchOption.AllDirectories).ToList();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

           
            var parentCopy = dirCopy.GetParent();
            var err="";



            foreach (var fromPathFile in list)
            {
                // Example: copying C:\a\b to D:\x, with parentCopy as the parent of dirCopy
                // (C:\a), turns C:\a\b\f.txt into D:\x\b\f.txt.
                var pathFileTo = fromPathFile.ReplaceIgnoreCase(parentCopy, dirPaste);
                err = FileCopy.PathFromTo(fromPathFile, pathFileTo, true);
                // The first failing file stops the copy, and files already copied stay in place.
                if(err.IsNullOrEmptyFalse()) return err;
            }

            var listFileDirEmptyData = FileDirExt.GetListFileDirEmptyData(dirCopy, new List<string>());
            var resEmptyDir = CreateEmptyDir(listFileDirEmptyData, parentCopy, dirPaste);
            if (resEmptyDir.Count > 0) return string.Join("; ", resEmptyDir);

            // With isCut, the source is deleted only when every file and empty folder copied.
            if (isCut)      err = DeleteDir(dirCopy);

            return err;
        }

        /// <summary>
        /// Returns the source paths of empty folders that were not created. A folder whose path
        /// does not contain dirFrom, or that already exists at the target, also counts as failed.
        /// </summary>
        public static List<string> CreateEmptyDir(List<FileDirEmptyData> listFileDirEmptyData, string dirFrom, string dirTo)
        {
            if(listFileDirEmptyData==null) return new List<string>();

            var listFailedDirs=new List<string>();

            foreach (var d in listFileDirEmptyData)
            {
               var isCreated=false;
               
               var dirPathTo= d.Path.ReplaceIgnoreCase(dirFrom, dirTo);
                if (dirPathTo != d.Path)
                {
                    if (dirPathTo.DirectoryExistsFalse())
                    {
                       var errDir= FileDirExt.CreateDir(dirPathTo, d.CreationTime,d.LastWriteTime);
                       // A creation error is tolerated if the folder exists afterwards.
                       if (errDir.IsNullOrEmpty() || dirPathTo.DirectoryExists())
                       {
                           isCreated = true;
                       }
                    }
                }

               if(!isCreated) listFailedDirs.Add(d.Path);
            }

            return listFailedDirs;
        }

        /// <summary>
        /// Directory.Move requires dirTo to be absent; an existing target comes back as the
        /// exception message.
        /// </summary>
        public static string Move(string dirFrom, string dirTo)
        {
            if (dirFrom.IsNullOrEmpty()) { return "dirFrom.IsNullOrEmpty()"; }

            if (dirTo.IsNullOrEmpty()) { return "dirTo.IsNullOrEmpty()"; }

            if (dirFrom.DirectoryExistsFalse()) { return "dirFrom.DirectoryExistsFalse()"; }

            if (dirFrom.IsEqualIgnoreCase(dirTo)) { return "dirFrom.IsEqualIgnoreCase(dirTo)"; }

            try
            {
                Directory.Move(dirFrom, dirTo);
            }
            catch (Exception e)
            {
                return e.Message;
            }

            return "";
        }

        /// <summary>
        /// Attributes of every file in the tree are set to Normal first. Then the top-level files,
        /// the subfolders (recursively) and finally the folder itself are deleted. The first
        /// exception ends the deletion and its message is returned.
        /// </summary>
        public static string DeleteDir( string folderFrom)
        {
            if (!Directory.Exists(folderFrom)) return "!Directory.Exists";

            try
            {
                var list = Directory.GetFiles(folderFrom, "*.*", SearchOption.AllDirectories).ToList();

                foreach (var file in list)
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }

                DirectoryInfo diSource = new DirectoryInfo(folderFrom);

                foreach (FileInfo fi in diSource.GetFiles())
                {
                    fi.Delete();
                }

                foreach (DirectoryInfo di in diSource.GetDirectories())
                {
                    di.Delete(true);
                }
                if (Directory.Exists(folderFrom)) Directory.Delete(folderFrom);

            }
            catch (Exception e)
            {
                return e.Message;
            }

            return "";
        }

        /// <summary>
        /// Any failure, including a missing folder, is ignored. A tree that holds only empty
        /// subfolders counts as empty and is removed entirely.
        /// </summary>
        public static void DeleteDirIfEmpty(string dir)
        {
            if (dir.IsNullOrEmpty()) return;

            try
            {

               var  listF= Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories).ToList();

                if (listF.Count == 0)
                {
                    var diSource = new DirectoryInfo(dir);
                    diSource.Delete(true);
                }
            }
            catch (Exception)
            {
            }
        }


    }
}
