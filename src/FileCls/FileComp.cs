/*
 * Holds one file's path, name, content hash and last write time, used when comparing files.
 */
using System;

namespace refSql.FileCls
{
    public class FileComp
    {
        public string PathFile { get; set; }
        public string FileName { get; set; }
        public string Hash { get; set; }
        public DateTime DateModified { get; set; }
    }
}
