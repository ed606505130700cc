/*
 * Backs up a database to a file named after the SQL Server instance and the database, both taken
 * from the connection string. GetPathFileBackUp builds an absolute file path from those names, and
 * BackUp passes that path to BackupDb. BackUp then reports the path that SqlSelect wrote to,
 * together with the file's size.
 */
using System;
using System.Linq;

namespace refSql.SqlGenCls
{
    public class SqlGenBak
    {

        public static SqlGenBakRes BackUp(string connStr)
        {
            var sqlSelect = new SqlMod.SqlSelect(connStr);

            PathErr pathErr = GetPathFileBackUp(connStr, "bak");
            if (pathErr.Err.IsNullOrEmptyFalse()) return new SqlGenBakRes { Err = pathErr.Err };
            string pathFileBackup = pathErr.Path;

            sqlSelect.BackupDb(pathFileBackup);
            if (!string.IsNullOrEmpty(sqlSelect.ErrorStr))
            {
                return new SqlGenBakRes { Err = sqlSelect.ErrorStr };
            }

            // Info reports SqlSelect's PathFileTo, not the path computed above.
            string size = ExtMet.GetFileLength(sqlSelect.PathFileTo).ToSize();
            return new SqlGenBakRes
                   {
                       Info = sqlSelect.PathFileTo + " | Size: " + size
                   };
        }

        public static PathErr GetPathFileBackUp(string connStr, string ext)
        {
            string dbName = "";
            string instanceName = "";
            System.Collections.Generic.List<string> listPart;

            try
            {
                // Parsing goes by position: the first part must name the server with a backslash
                // before the instance, and the second part the database. For example, "Data
                // Source=PC\SQL1;Initial Catalog=Shop" gives instance SQL1 and database Shop. A
                // part without "=" or without a backslash throws, and the exception's message is
                // returned in Err.
                listPart = connStr.Split(';').ToList();
                dbName = listPart[1].Substring(listPart[1].AllIndexesOf("=").ToList()[0] + 1,
                    listPart[1].Length - listPart[1].AllIndexesOf("=").ToList()[0] - 1);
                dbName = dbName.Replace("\\", "");
                instanceName = listPart[0].Substring(listPart[0].AllIndexesOf(@"\").ToList()[0] + 1,
                    listPart[0].Length - listPart[0].AllIndexesOf(@"\").ToList()[0] - 1);
                instanceName = instanceName.Replace("\\", "");
            }
            catch (Exception ex)
            {
                return new PathErr { Err = ex.Message };
            }

            string fileName = $@"{instanceName}_{dbName}.{ext}";
            // GetFullPath resolves the relative name against the process's current directory.
            string pathDirFile = System.IO.Path.GetFullPath(fileName.ToFileNameDate());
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
