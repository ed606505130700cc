/*
 * Static file-system helpers copy single files, flat folders and whole folder trees, make
 * timestamped backups under a "bak" subfolder, delete folder trees, sum file sizes and read drive
 * labels. Most copy paths end in CopyFile, which first ensures the destination folder through
 * CreateFolderIfNotExists. Deletions go through the recursive DeleteDirectory or
 * FileDel.DeleteFile. Failures are mostly turned into return values (false, "", 0 or exception
 * text) or logged through LogException rather than thrown, so callers have to check results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using refSql.FileCls;

namespace refSql
{
    public class FileMod
    {
        

        /// <summary>
        /// Mirrors a folder tree into folderTo after deleting folderTo entirely, so files that
        /// existed only in the old target are gone afterwards.
        /// </summary>
        public static void CopyFolder(string folderFrom, string folderTo)
        {
            DeleteDirectory(folderTo);
            List<string> listFilePath = Directory.GetFiles(folderFrom, "*.*", SearchOption.AllDirectories).ToList();
            foreach (string filePathFrom in listFilePath)
            {
                // The target path swaps the source prefix for the target one: with folderFrom
                // "C:\a" and folderTo "C:\b", "C:\a\x\f.txt" becomes "C:\b\x\f.txt", and CopyFile
                // then creates "C:\b\x" when needed.
                string filePathTo = filePathFrom.Replace(folderFrom, folderTo);
                string folderTo2 = Path.GetDirectoryName(filePathTo);
                // Replacing and logging are on, so an existing file is overwritten, and a failed
                // copy is logged but does not stop the loop.
                CopyFile(filePathFrom, folderTo2, true, true);
            }
        }


        /// <summary>
        /// Sums the byte lengths of all listed files and formats the total with Units.GetFileSize;
        /// any file that throws, such as a missing one, makes the whole result an empty string.
        /// </summary>
        public static string GetFileSize(List<string> list)
        {
            long fileSize = 0;
            foreach (string s in list)
            {
                try
                {
                    FileInfo info = new FileInfo(s);
                    fileSize += info.Length;
                }
                catch (Exception )
                {
                    return "";
                }
            }
            string res = Units.GetFileSize(fileSize);
            return res;
        }




        /// <summary>
        /// Same total as GetFileSize but as raw bytes; a failing file makes the result 0, which
        /// looks the same as the result for an empty list.
        /// </summary>
        public static long GetFileSizeLong(List<string> list)
        {
            long fileSize = 0;
            foreach (string s in list)
            {
                try
                {
                    FileInfo info = new FileInfo(s);
                    fileSize += info.Length;
                }
                catch (Exception )
                {
                    return 0;
                }
            }
            return fileSize;
        }


        public static string DriveLabel(string path)
        {
            FileInfo fi = new FileInfo(path);
            // The root of the absolute path, such as "C:\", is matched case-insensitively against
            // the drive names on the machine; an unmatched root gives an empty string, and a
            // matched drive with no label gives "NoName".
            string drive = Path.GetPathRoot(fi.FullName);

            DriveInfo driveInfo = DriveInfo.GetDrives().FirstOrDefault(x => drive != null && x.Name.ToLower() == drive.ToLower());
            
            if (driveInfo != null)
            {
                if (string.IsNullOrEmpty(driveInfo.VolumeLabel)) return "NoName";
                return driveInfo.VolumeLabel;
            }
            return "";
        }



        /// <summary>
        /// Copies only the top-level files of the folder, without subfolders, into
        /// &lt;folder&gt;/bak/&lt;time&gt;_bak; replacement is off and CopyFile results are
        /// ignored, so a file that cannot be copied is skipped.
        /// </summary>
        public static void Backup(string pathFolderFrom)
        {
            string dt = Units.GetDataTime() + "_bak";
            string folderToBak = pathFolderFrom + Path.DirectorySeparatorChar + "bak" + Path.DirectorySeparatorChar + dt;
            FileMod.CopyFileFromFolder(pathFolderFrom, folderToBak);
        }


        /// <summary>
        /// Same as the one-argument Backup, but the bak folder is placed under folderTo instead of
        /// under the source folder.
        /// </summary>
        public static void Backup(string pathFolderFrom, string folderTo)
        {
            string dt = Units.GetDataTime() + "_bak";
            string folderToBak = folderTo + Path.DirectorySeparatorChar + "bak" + Path.DirectorySeparatorChar + dt;
            FileMod.CopyFileFromFolder(pathFolderFrom, folderToBak);
        }


        /// <summary>
        ///     <para>Сохраняет выбранную папку в ту же папку в подпапку bak с названием Date+"_"+current folder</para>
        ///     <para>Example:</para>
        ///     <para>folder:  C:\OSPanel\domains</para>
        ///     <para>folder with backup:  C:\OSPanel\bak\2020.14.11-20.29.56\domains  </para>
        /// </summary>
        /// <param name="folderFrom"></param>
        public static void BackupFolderUp(string folderFrom)
        {
            string folderName = Path.GetFileName(folderFrom);
            DirectoryInfo d = new DirectoryInfo(folderFrom);
            DirectoryInfo dParent = d.Parent;

            string dt = Units.GetDataTime() + "_bak_" + folderName;

            // The backup goes beside the folder, into <parent>/bak/<time>_bak_<name>, with all
            // subfolders; a root folder has no parent, so nothing is copied.
            if (dParent != null)
            {
                string folderToBak =  dParent.FullName + Path.DirectorySeparatorChar + "bak" + Path.DirectorySeparatorChar + dt;
                CopyFilesWithSubFolders(folderFrom, folderToBak);
            }
        }

        public static void CopyFilesWithSubFolders(string folderFrom, string folderTo)
        {
            // Directories are created first so every File.Copy below has an existing destination
            // folder, including the target itself and empty subfolders.
            Directory.CreateDirectory(folderTo);
            foreach (string dirPath in Directory.GetDirectories(folderFrom, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dirPath.Replace(folderFrom, folderTo));

            foreach (string newPath in Directory.GetFiles(folderFrom, "*.*", SearchOption.AllDirectories))
            {   
                // Paths map by replacing the source prefix with the target one, as in CopyFolder.
                string newPathTo = newPath.Replace(folderFrom, folderTo);
                // An existing target file is removed through FileDel first; File.Copy with
                // overwrite runs either way.
                if (newPathTo.FileExists())
                {
                    FileDel.DeleteFile(newPathTo);
                }
                File.Copy(newPath, newPathTo, true);
            }
        }


        /// <summary>
        /// The folder-part check only rules out a root path; it is path itself, not its parent,
        /// that is created as a folder.
        /// </summary>
        public static void CreateDirectoryIfNotExists(string path)
        {
            string folder = Path.GetDirectoryName(path);
            if (folder != null)
            {
                Directory.CreateDirectory(path);
            }
        }


        /// <summary>
        /// Removes the application's Temp folder and everything in it, as located by
        /// FilePathCl.GetFolderAppTemp.
        /// </summary>
        public static void DeleteFolderTemp()
        {
            string folderTemp = FilePathCl.GetFolderAppTemp();
            DeleteDirectory(folderTemp);
        }


        public static string GetFileExtension(string fileName)
        {
            string ext = Path.GetExtension(fileName);
            // Drops the leading dot: "a.tar.gz" gives "gz", and a name with no extension gives an
            // empty string.
            string ext2 = !string.IsNullOrEmpty(ext) ? ext.Substring(1, ext.Length - 1) : "";
            return ext2;
        }


        /// <summary>
        /// Creates the parent folder of a file path when it is missing; a root path has no parent
        /// and is left alone.
        /// </summary>
        public static void CreteFolderIfNotExistsPathFile(string pathFile)
        {
            string folder = Path.GetDirectoryName(pathFile);
            if (folder == null || !Directory.Exists(folder))
                if (folder != null) Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Returns true when the folder exists or was just created, and false for null or when
        /// creation throws; CopyFile uses this as its first guard.
        /// </summary>
        public static bool CreateFolderIfNotExists(string pathFolderTo)
        {
            if (pathFolderTo == null) return false;
            bool exists = Directory.Exists(pathFolderTo);
            if (!exists)
                try
                {
                    Directory.CreateDirectory(pathFolderTo);
                }
                catch (Exception)
                {
                    return false;
                }
            return true;
        }


        /// <summary>
        /// Deletes the .xlsx files directly in the application base directory; subfolders are not
        /// searched, and a file that cannot be deleted throws out of the loop.
        /// </summary>
        public static void DeleteXlsx()
        {
            string directory = AppDomain.CurrentDomain.BaseDirectory;
            string[] files = Directory.GetFiles(directory, "*.xlsx");
            foreach (string d in files) File.Delete(d);
        }

        /// <summary>
        /// For each file path, the whole folder containing that file is removed with all its
        /// contents through DeleteDirectory; null or empty entries are skipped.
        /// </summary>
        public static void DeleteFile(List<string> listPathFile)
        {
            foreach (string pathFile in listPathFile)
            {
                if (string.IsNullOrEmpty(pathFile)) continue;
                string folder = Path.GetDirectoryName(pathFile);

                // A bare file name has an empty folder part, and reaching one ends the loop, so
                // later entries in the list are not processed.
                if (folder == "") return;

                DeleteDirectory(folder);
            }
        }

        /// <summary>
        /// Copies only the files directly in the source folder, one CopyFile call each with logging
        /// off; the per-file results are not collected.
        /// </summary>
        public static void CopyFileFromFolder(string pathForlderFrom,string pathFolderTo, bool isReplaced = false)
        {
            List<string> listPathFile = Directory.GetFiles(pathForlderFrom).ToList();
            foreach (string pathFileFrom in listPathFile)
            {
                FileMod.CopyFile(pathFileFrom, pathFolderTo, isReplaced);
            }
        }


        

        /// <summary>
        /// Copies one file into a folder under its own name and reports success as a bool;
        /// exceptions are caught, logged only when isLog is set, and turned into false.
        /// </summary>
        public static bool CopyFile(string pathFileFrom, string pathFolderTo, bool isReplaced = false, bool isLog = false, bool isDatePreserved = false)
        {
            // Creates the destination folder on demand; if that fails, the copy is not attempted.
            if (!CreateFolderIfNotExists(pathFolderTo)) return false;
            string fileName = Path.GetFileName(pathFileFrom);
            string pathFileTo = pathFolderTo + Path.DirectorySeparatorChar + fileName;
            try
            {
                // With isReplaced the old file is deleted first through FileDel, and a result from
                // that call that passes IsNullOrEmptyFalse aborts with false.
                if (isReplaced && pathFileTo.FileExists())
                {
                    string resDel = FileDel.DeleteFile(pathFileTo);
                    if (resDel.IsNullOrEmptyFalse()) return false;
                }

                // Without isReplaced, File.Copy throws when the target exists, which ends in
                // false.
                File.Copy(pathFileFrom, pathFileTo, isReplaced);

                // isDatePreserved sets the target's creation and last-write times to those of the
                // source.
                if (isDatePreserved)
                {
                    DateTime creationTime = File.GetCreationTime(pathFileFrom);
                    DateTime lastWriteTime = File.GetLastWriteTime(pathFileFrom);

                    File.SetCreationTime(pathFileTo, creationTime);
                    File.SetLastWriteTime(pathFileTo, lastWriteTime);
                }
                
            }
            catch (Exception e)
            {
                if (isLog)
                {
                    LogException.AddLog(e.Message, new StackFrame());
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Works like CopyFile without replacement, but returns "Ok" on success or the full
        /// exception text from folder creation or copying; an existing target file also yields
        /// exception text.
        /// </summary>
        public static string CopyFileInfo(string pathFileFrom, string pathFolderTo)
        {
            bool exists = Directory.Exists(pathFolderTo);
            if (!exists)
                try
                {
                    Directory.CreateDirectory(pathFolderTo);
                }
                catch (Exception ex)
                {
                    return ex.ToString();
                }
            string fileName = Path.GetFileName(pathFileFrom);
            string pathFileTo = pathFolderTo + Path.DirectorySeparatorChar + fileName;
            try
            {
                File.Copy(pathFileFrom, pathFileTo);
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            return "Ok";
        }


        /// <summary>
        /// Deletes a folder tree bottom-up: first the files at this level, then each subfolder
        /// recursively, then the folder itself.
        /// </summary>
        public static void DeleteDirectory(string target_dir, bool isTargetPreseved = false)
        {
            if (!Directory.Exists(target_dir)) return;
            try
            {
                string[] files = Directory.GetFiles(target_dir);
                string[] dirs = Directory.GetDirectories(target_dir);

                foreach (string file in files)
                {
                    // Attributes are reset to Normal so that read-only files can be deleted.
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }

                // Recursive calls use the default isTargetPreseved of false, so when it is true
                // only the top folder survives, emptied.
                foreach (string dir in dirs) DeleteDirectory(dir);
            }
            catch (Exception e)
            {
                // An error here stops the rest of this level and is only logged; the final delete
                // below is still tried.
                LogException.AddLog(e.Message, new StackFrame());
            }

            try
            {
                // Directory.Delete is non-recursive and throws if anything is left inside; that
                // exception is logged.
                if (!isTargetPreseved) Directory.Delete(target_dir, false);
            }
            catch (Exception e)
            {
                LogException.AddLog(e.Message, new StackFrame());
            }
        }

        /// <summary>
        /// Reports whether a file can be opened for exclusive read-write access; the stream is only
        /// a probe and is closed at once.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // FileShare.None makes the open fail while another handle is open; only
                // IOException, which includes a missing file, counts as locked, while other
                // exceptions such as access denial propagate.
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }
    }
}
