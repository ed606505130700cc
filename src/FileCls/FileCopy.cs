namespace refSql.FileCls
{
    internal class FileCopy
    {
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
                // When the target already matches the source, the byte copy is skipped but
                // timestamps and attributes are still applied below.
                bool IsTheSame = false;
                if (to.FileExists())
                {
                    IsTheSame = from.IsFileTheSame(to);
                    if (!IsTheSame)
                    {
                        // An existing target that differs is deleted first, so the copy never
                        // lands on a stale or read-only file.
                        string r1 = FileDel.DeleteFile(to);
                        if (r1.IsNullOrEmptyFalse()) return r1;
                    }
                }

                // copy attributes of from file
                FileInfoExt f1 = FileExt.GetFileInfoExt(from);
                if (f1.IsErr) return f1.Err;
                if (!IsTheSame)
                {
                    string r2 = FileCopyPart.CopyFromTo(from, to, isOverWrite, f1.FileLength);
                    if (r2.IsNullOrEmptyFalse()) return r2;
                }

                FileInfoExt f2 = FileExt.GetFileInfoExt(to);
                // A read-only target would make the timestamp setters fail, so the flag is cleared
                // before them and restored from the source last.
                if (f2.IsReadOnly)
                {
                    FileExt.SetAttrTrue(to, false, false);
                }

                // Creation time is set before last-write time; both come from the source info read
                // before the copy.
                System.IO.File.SetCreationTime(to, f1.CreationTime);
                System.IO.File.SetLastWriteTime(to, f1.LastWriteTime);
                FileExt.SetAttrTrue(to, f1.IsReadOnly, f1.IsHidden);
            }
            catch (System.Exception ex)
            {
                // Every failure comes back as a message string; an empty string means success.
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
                // With folderFrom set, the part of the source path below the parent of folderFrom
                // is appended to pathDirTo, so the last folder of folderFrom and its subfolders
                // are recreated under the target.
                if (!string.IsNullOrEmpty(folderFrom))
                {
                    string dFrom = FileDirPath.GetParent(folderFrom);
                    // Replace removes every occurrence of the parent path, not only the leading
                    // one.
                    string pathTmp1 = pathFileFrom.Replace(dFrom, "");
                    pathFileTo = pathDirTo + pathTmp1;

                }
                // Create sub DIR if not exists
                string dirTo = FileDirPath.GetParent(pathFileTo);
                if (!System.IO.Directory.Exists(dirTo)) System.IO.Directory.CreateDirectory(dirTo);

                // does file exists?
                if (ExtMet.FileExists(pathFileTo))
                {
                    string r1 = FileDel.DeleteFile(pathFileTo);
                    if (r1.IsNullOrEmptyFalse()) return r1;
                }

                string r = PathFromTo(pathFileFrom, pathFileTo, true);
                return r;
            }
            catch (System.Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
