/*
 * Deletes folders and files, setting each file's attributes to Normal before deleting it so
 * attributes such as read-only do not stop the delete.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace refSql.FileCls
{
   public class FileDel
    {
        /// <summary>
        /// Folders are deleted first, then files; texts returned by either helper are not
        /// collected.
        /// </summary>
        public static void DeleteListDirFiles(List<string> listDirDel, List<string> listFileDel)
        {
            foreach (var dir in listDirDel)
            {
                FileDir.DeleteDir(dir);
            }

            foreach (var f in listFileDel)
            {
                DeleteFile(f);
            }
        }



        
        public static string DeleteFile(string pathFile)
        {
            // A missing file counts as success and gives an empty string.
            if (!File.Exists(pathFile)) return "";


            try
            {
                File.SetAttributes(pathFile, FileAttributes.Normal);
                File.Delete(pathFile);
            }
            catch (Exception e)
            {
                return e.Message;
            }

            return "";
        }

        


    }
}
