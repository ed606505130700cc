/*
 * Carries a file's last write time, or an error text in Err.
 */
using System;

namespace refSql
{
    public class FileLastWrite
    {
        public string Err { get; set; }
        public DateTime LastWrite { get; set; }
    }
}
