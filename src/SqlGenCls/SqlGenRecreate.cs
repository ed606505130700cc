/*
 * Decides how a source table reaches the target: by renaming a target table found through its
 * object_id, by renaming a table queued for removal whose columns largely match, or by creating
 * the table. The removal list comes from SqlGenMod.GetListToRemoveSqlGenRes, and IsRename marks
 * both rename outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace refSql.SqlGenCls
{
    class SqlGenRecreate
    {
        public static SqlGenRes GetSqlGenRes(DbData dbDataFrom, DbData dbDataTo, SysObj sysObj, long id, List<SqlGenResSyS> listTabToRemove)
        {
            string tableName = sysObj.name;
            // A target table with the given object_id is renamed to the source name with
            // sp_rename, whatever its current name.
            SysObj dbSysObjTo = dbDataTo.ListTableSysObj.FirstOrDefault(x => x.object_id == id);
            if (dbSysObjTo == null)
            {
                string info = SqlGenMod.GetTableTitle(sysObj, "NEW");
                List<string> listCmd = new List<string>();
                var renamed = false;
                // The new table's columns come from the source database, and column names are
                // compared against this list case-sensitively.
                var listColumns = dbDataFrom.ListCOLUMNS.Where(x => x.TABLE_NAME == sysObj.name).ToList();
                List<TableProbability> listTableProbability = new List<TableProbability>();

                // Every table queued for removal is scored by how many of its target columns share
                // a name with the new table.
                foreach (var item in listTabToRemove)
                {
                    SysObj sysObjToRemove = item.SysObj;
                    string nameToRemove = sysObjToRemove.name;
                    var dbColumnTabToRemove = dbDataTo.ListCOLUMNS.Where(x => x.TABLE_NAME == nameToRemove).ToList();
                    int columnCount = dbColumnTabToRemove.Count;
                    int matchCount = 0;
                    foreach (var column in dbColumnTabToRemove)
                    {
                        string n = column.COLUMN_NAME;
                        var columnFrom = listColumns.FirstOrDefault(x => x.COLUMN_NAME == n);
                        if (columnFrom != null)
                        {
                            matchCount++;
                        }
                    }
                    // Share of the removed table's columns that also exist in the new table.
                    // Example: 3 of 4 gives 0.75 and 75%. Division by zero when columnCount is 0 gives NaN,
                    // which fails the > 0.5 test.
                    double share = (double)matchCount / columnCount;
                    // Only a share above one half qualifies: 2 of 4 gives 0.5 and is skipped,
                    // while 2 of 3 gives 0.667, which rounds to 67.
                    if (share > 0.5)
                    {
                        int probabilityPerCent = Convert.ToInt32(share * 100);
                        listTableProbability.Add(new TableProbability() {
                            ProbabilityPerCent = probabilityPerCent,
                            Name = nameToRemove,
                            SysObj = sysObjToRemove
                        });
                    }
                }
                if (listTableProbability.Count > 0)
                {
                    // The highest percentage wins. Because OrderBy is stable and Reverse flips its
                    // result, a tie goes to the candidate that comes later in the removal list.
                    var tableProbability = listTableProbability.OrderBy(x=>x.ProbabilityPerCent).Reverse().FirstOrDefault();
                    if (tableProbability != null)
                    {
                        // The "NEW" title set above is replaced in both branches, so it never
                        // reaches the result.
                        info = string.Format("Renamed From {0} To {1} With ProbabilityPerCent {2}%",
                            tableName, tableProbability.Name, tableProbability.ProbabilityPerCent);
                        listCmd.Add(SqlGenCmd.GetCmdRenameTable(tableProbability.SysObj, sysObj));
                        renamed = true;
                    }
                }
                else
                {
                    info = "Create New Table " + tableName;
                    // The create uses the target catalog together with the source schema, name and
                    // columns.
                    listCmd = SqlGenCmd.GetListCmdCreateTable(dbDataTo.InitialCatalog, sysObj.schema_name, sysObj.name, listColumns);
                }

                return new SqlGenRes() { ListCmd = listCmd, 
                    ListInfo = new List<string>() { info }, 
                    IsRename = renamed };
            }
            var infoRename = "Tabl Renamed Form [" + dbSysObjTo.name + "] To [" + tableName + "]";
            var cmdRename = string.Format("sp_rename '{0}', '{1}'",
                dbSysObjTo.name, tableName);
            return new SqlGenRes() { ListCmd = new List<string>() { cmdRename },
                ListInfo = new List<string>() { infoRename }, IsRename = true };

        }
    }
}
