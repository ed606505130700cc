using System;
using System.Linq;

namespace refSql.SqlGenCls
{
    public class SqlGenBak
    {

        /// <summary>
        /// The backup file name is built from the connection string; its size is added to Info for
        /// display.
        /// </summary>
        public static SqlGenBakRes BackUp(string connStr)
        {
            var sqlSelect = new SqlMod.SqlSelect(connStr);

            PathErr re1 = GetPathFileBackUp(connStr, "bak");
            if (re1.Err.IsNullOrEmptyFalse()) return new SqlGenBakRes { Err = re1.Err };
            string pathFileBackup = re1.Path;

            sqlSelect.BackupDb(pathFileBackup);
            if (!string.IsNullOrEmpty(sqlSelect.ErrorStr))
            {
                return new SqlGenBakRes { Err = sqlSelect.ErrorStr };
            }

            string len1 = ExtMet.GetFileLength(sqlSelect.PathFileTo).ToSize();
            return new SqlGenBakRes
                   {
                       Info = sqlSelect.PathFileTo + " | Size: " + len1
                   };
        }

        /// <summary>
        /// Expects the server part first with an instance after a backslash, and the database as
        /// the second key=value pair; any other layout throws and is returned as Err.
        /// </summary>
        public static PathErr GetPathFileBackUp(string connStr, string ext)
        {
            string sdbname = "";
            string sFilename = "";
            System.Collections.Generic.List<string> listZ;

            try
            {
                listZ = connStr.Split(';').ToList();
                // Takes everything after the first "=" of the second segment.
                sdbname = listZ[1].Substring(listZ[1].AllIndexesOf("=").ToList()[0] + 1,
                    listZ[1].Length - listZ[1].AllIndexesOf("=").ToList()[0] - 1);
                sdbname = sdbname.Replace("\\", "");
                sFilename = listZ[0].Substring(listZ[0].AllIndexesOf(@"\").ToList()[0] + 1,
                    listZ[0].Length - listZ[0].AllIndexesOf(@"\").ToList()[0] - 1);
                sFilename = sFilename.Replace("\\", "");
            }
            catch (Exception ex)
            {
                return new PathErr { Err = ex.Message };
            }

            // Yields "instance_database.ext", then a date is added to the name; GetFullPath makes
            // it relative to the process current directory.
            string fileName = $@"{sFilename}_{sdbname}.{ext}";
            string z1 = fileName.ToFileNameDate();
            string pathDirFile = System.IO.Path.GetFullPath(z1);
            return new PathErr { Path = pathDirFile };
        }


    }

    public class SqlGenBakRes
    {
        public string Err = "";
        public string Info = "";
    }

    public class PathErr
    {
        public string Path = "";
        public string Err = "";
    }
}
