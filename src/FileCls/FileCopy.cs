/*
 * Copies a file to a target path and keeps the source's creation time, last-write time, read-only
 * flag and hidden flag. Each method returns an error message string, and an empty string means
 * success. CopyFileToDir works out a target path inside a directory, optionally keeping the path
 * relative to a source folder. It then creates missing folders, deletes any file already at the
 * target and hands over to PathFromTo.
 */
namespace refSql.FileCls
{
    internal class FileCopy
    {
        /// <summary>
        /// The checks run in this order: empty target, missing source, then source and target
        /// naming the same path ignoring case. Each check returns its own message. Exceptions
        /// thrown by the file calls are caught and returned as their message text.
        /// </summary>
        public static string PathFromTo(string @from, string to, bool isOverWrite)
        {
            if (to.IsNullOrEmpty()) return "to.IsNullOrEmpty()";
            if (from.FileDoesntExist()) return "from.FileDoesntExist() : " + from;
            if (from.IsEqualIgnoreCase(to)) return "from.IsEqualIgnoreCase(to)";
            try
            {
                string dirTo = FileDirPath.GetParent(to);
                if (dirTo.IsNullOrEmpty()) return "dirTo.IsNotNullOrEmpty()";
                ExtMet.CreateDirectory(dirTo);
                bool isTheSame = false;
                // When the target exists and IsFileTheSame reports it equal, the copy is skipped,
                // but the timestamps and attributes are still written. Otherwise the old target is
                // deleted before copying.
                if (to.FileExists())
                {
                    isTheSame = from.IsFileTheSame(to);
                    if (!isTheSame)
                    {
                        string errDel = FileDel.DeleteFile(to);
                        if (errDel.IsNullOrEmptyFalse()) return errDel;
                    }
                }

                // copy attributes of from file
                FileInfoExt infoFrom = FileExt.GetFileInfoExt(from);
                if (infoFrom.IsErr) return infoFrom.Err;
                if (!isTheSame)
                {
                    string errCopy = FileCopyPart.CopyFromTo(from, to, isOverWrite, infoFrom.FileLength);
                    if (errCopy.IsNullOrEmptyFalse()) return errCopy;
                }

                FileInfoExt infoTo = FileExt.GetFileInfoExt(to);
                // The read-only flag is cleared before the timestamps are written. The source's
                // read-only and hidden flags are applied last.
                if (infoTo.IsReadOnly)
                {
                    FileExt.SetAttrTrue(to, false, false);
                }

                System.IO.File.SetCreationTime(to, infoFrom.CreationTime);
                System.IO.File.SetLastWriteTime(to, infoFrom.LastWriteTime);
                FileExt.SetAttrTrue(to, infoFrom.IsReadOnly, infoFrom.IsHidden);
            }
            catch (System.Exception ex)
            {
                return ex.Message;
            }
            return "";
        }

        public static string CopyFileToDir(string pathFileFrom, string pathDirTo, string folderFrom = "")
        {
            if (!System.IO.File.Exists(pathFileFrom))
                return "File Doesn't Exist: " + pathFileFrom;

            // create directory DIR if not exists
            try
            {
                if (pathDirTo == null) return "pathDirTo == null";
                if (!System.IO.Directory.Exists(pathDirTo)) System.IO.Directory.CreateDirectory(pathDirTo);

                string fileName = System.IO.Path.GetFileName(pathFileFrom);
                if (fileName == null) return "fileName == null";
                string pathFileTo = FileDirPath.Combine(pathDirTo, fileName);
                // With folderFrom set, the target keeps the path relative to folderFrom's parent.
                // For example, file C:\src\a\b.txt with folderFrom C:\src\a and pathDirTo D:\out
                // gives dFrom C:\src and pathRel \a\b.txt, so the target is D:\out\a\b.txt.
                if (!string.IsNullOrEmpty(folderFrom))
                {
                    string dFrom = FileDirPath.GetParent(folderFrom);
                    string pathRel = pathFileFrom.Replace(dFrom, "");
                    pathFileTo = pathDirTo + pathRel;

                }
                // Create sub DIR if not exists
                string dirTo = FileDirPath.GetParent(pathFileTo);
                if (!System.IO.Directory.Exists(dirTo)) System.IO.Directory.CreateDirectory(dirTo);

                // does file exists?
                if (ExtMet.FileExists(pathFileTo))
                {
                    string errDel = FileDel.DeleteFile(pathFileTo);
                    if (errDel.IsNullOrEmptyFalse()) return errDel;
                }

                return PathFromTo(pathFileFrom, pathFileTo, true);
            }
            catch (System.Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
