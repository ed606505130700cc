using System;
using System.Collections.Generic;
using System.Linq;

namespace refSql.SqlGenCls
{
    class SqlGenRecreate
    {
        /// <summary>
        /// A source table with no target object of the same id is either matched to a table pending
        /// removal and renamed from it, or created new. When the id is found, a plain sp_rename
        /// from the target name is issued.
        /// </summary>
        public static SqlGenRes GetSqlGenRes(DbData dbDataFrom, DbData dbDataTo, SysObj sysObj, long id, List<SqlGenResSyS> listTabToRemove)
        {
            string nameTb = sysObj.name;
            SysObj dbSysObjTo = dbDataTo.ListTableSysObj.FirstOrDefault(x => x.object_id == id);
            if (dbSysObjTo == null)
            {
                string info = SqlGenMod.GetTableTile(sysObj, "NEW");
                List<string> listCmd = new List<string>();
                var renamed = false;
                var _listCOLUMNS = dbDataFrom.ListCOLUMNS.Where(x => x.TABLE_NAME == sysObj.name).ToList();
                List<TableProbability> listTableProbability = new List<TableProbability>();

                foreach (var item in listTabToRemove)
                {
                    SysObj sysTabTe = item.SysObj;
                    string nameTbTe = sysTabTe.name;
                    var dbColumnTabToRemove = dbDataTo.ListCOLUMNS.Where(x => x.TABLE_NAME == nameTbTe).ToList();
                    int n1 = dbColumnTabToRemove.Count;
                    int n2 = 0;
                    foreach (var item1 in dbColumnTabToRemove)
                    {
                        string n = item1.COLUMN_NAME;
                        var cOLUMNS = _listCOLUMNS.FirstOrDefault(x => x.COLUMN_NAME == n);
                        if (cOLUMNS != null)
                        {
                            n2++;
                        }
                    }
                    // Share of the removed table's columns that also exist in the new table.
                    // Example: 3 of 4 gives 0.75 and 75%. Division by zero when n1 is 0 gives NaN,
                    // which fails the > 0.5 test.
                    double rIACij = (double)n2 / n1;
                    if (rIACij > 0.5)
                    {
                        int probabilityPerCent = Convert.ToInt32(rIACij * 100);
                        listTableProbability.Add(new TableProbability() {
                            ProbabilityPerCent = probabilityPerCent,
                            Name = nameTbTe,
                            SysObj = sysTabTe
                        });
                    }
                }
                if (listTableProbability.Count > 0)
                {
                    // Highest share wins; among equal shares the sort is stable, so Reverse picks
                    // the last one listed.
                    var tableProbability = listTableProbability.OrderBy(x=>x.ProbabilityPerCent).Reverse().FirstOrDefault();
                    if (tableProbability != null)
                    {
                        info = string.Format("Renamed From {0} To {1} With ProbabilityPerCent {2}%",
                            nameTb, tableProbability.Name, tableProbability.ProbabilityPerCent);
                        listCmd.Add(SqlGenCmd.GetCmdRenameTable(tableProbability.SysObj, sysObj));
                        renamed = true;
                    }
                }
                else
                {
                    info = "Create New Table " + nameTb;
                    // Columns come from the source, but the catalog is the target's.
                    listCmd = SqlGenCmd.GetListCmdCreateTable(dbDataTo.InitialCatalog, sysObj.schema_name, sysObj.name, _listCOLUMNS);
                }

                return new SqlGenRes() { ListCmd = listCmd, 
                    ListInfo = new List<string>() { info }, 
                    IsRename = renamed };
            }
            var sname = "Tabl Renamed Form [" + dbSysObjTo.name + "] To [" + nameTb + "]";
            var sQLText = string.Format("sp_rename '{0}', '{1}'",
                dbSysObjTo.name, nameTb);
            return new SqlGenRes() { ListCmd = new List<string>() { sQLText },
                ListInfo = new List<string>() { sname }, IsRename = true };

        }
    }
}
