/*
 * Holds the result of one comparison step: commands to run, info and warning texts, and the
 * IsRename, IsDel and IsMaster flags.
 */
using System.Collections.Generic;

namespace refSql.SqlGenCls
{
    public class SqlGenRes
    {
        public List<string> ListCmd = new List<string>();
        public List<string> ListInfo = new List<string>();
        public bool IsRename = false;
        public bool IsDel = false;
        public bool IsMaster = false;
        public List<string> ListWarning = new List<string>();
    }
}
