/*
 * Finds target tables that have no source table of the same name, comparing lowercased names, and
 * packages drop commands for each one together with its SysObj. GetTableTitle formats the heading
 * text shared with SqlGenRecreate.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace refSql.SqlGenCls
{
    class SqlGenMod
    {
        public static string GetTableTitle(SysObj sysObj, string infoAction)
        {
            // The empty first argument leaves no prefix, so "to remove" gives, for example, "Table
            // to remove: [dbo].[Orders]".
            string info = string.Format("{0}Table {1}: [{2}].[{3}]",
                "",
                infoAction,
                sysObj.schema_name,
                sysObj.name);
            return info;
        }

        public static List<SqlGenResSyS> GetListToRemoveSqlGenRes(DbData dbDataFrom, DbData dbDataTo)
        {
            string initialCatalog = dbDataTo.InitialCatalog;
            List<SqlGenResSyS> listToRemove = new List<SqlGenResSyS>();

            foreach (var table in dbDataTo.ListTableSysObj)
            {
                var name = table.name;
                long objectId = table.object_id;
                SysObj first = dbDataFrom.ListTableSysObj.FirstOrDefault(x => x.name.ToLower() == name.ToLower());
                if (first == null)
                {
                    string info = GetTableTitle(table, "to remove");
                    var sqlGenRes = new SqlGenRes();
                    sqlGenRes.ListInfo.Add(info);
                    List<string> listDropTable = SqlGenCmd.GetListDropTable(initialCatalog, table.schema_name, table.name);
                    sqlGenRes.ListCmd.AddRange(listDropTable);
                    // IsDel marks the entry as a drop, and the SqlGenResSyS wrapper keeps the
                    // target SysObj so that SqlGenRecreate can score the table as a rename
                    // candidate.
                    sqlGenRes.IsDel = true;
                    listToRemove.Add(new SqlGenResSyS() { SqlGenRes = sqlGenRes, SysObj = table });
                }
            }

            return listToRemove;
        }
    }
    class SqlGenResSyS
    {
        private SysObj _sysObj;

        public SysObj SysObj { get => _sysObj; set => _sysObj = value; }
        public SqlGenRes SqlGenRes = new SqlGenRes();
    }

    class SqlGenProb
    {

    }
    /// <summary>
    /// Describes one removed table as a rename candidate, together with the percentage of its
    /// columns found in the new table.
    /// </summary>
    class TableProbability
    {
        public string Name = "";
        public int ProbabilityPerCent = 0;
        public SysObj SysObj = new SysObj();
    }
}
