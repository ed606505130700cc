/*
 * Builds the ordered list of change scripts that turn the target database's tables into the
 * source's. Each source table found in the target yields an add-columns result and a separate
 * drop-columns result flagged IsDel; a table missing from the target yields a recreate result.
 * After the table pass, added and dropped columns of the same type in the same table are paired
 * into rename results, and the removal results from SqlGenMod come last.
 */
using System.Collections.Generic;
using System.Linq;

namespace refSql.SqlGenCls
{
    class SqlGenColumn
    {
        public static List<SqlGenRes> GetListSqlGenRes(DbData dbDataFrom, DbData dbDataTo)
        {
            // Computed before the loop because the recreate step for missing tables receives it
            // too.
            var listToRemove = SqlGenMod.GetListToRemoveSqlGenRes(dbDataFrom, dbDataTo);
            var initCatalog = dbDataTo.InitialCatalog;
            var listColumnToAdd = new List<COLUMNS>();
            var listColumnToRemove = new List<COLUMNS>();
            var listRes = new List<SqlGenRes>();
            foreach (var t in dbDataFrom.ListTableSysObj)
            {
                var resSql = new SqlGenRes();
                var tableName = t.name;
                var objectId = t.object_id;
                // Tables are matched by name only; a differing object_id is just noted.
                var tableTo = dbDataTo.ListTableSysObj.FirstOrDefault(x => x.name == tableName);
                if (tableTo != null)
                {
                    if (tableTo.object_id != objectId)
                    {
                        // This note reaches the output only if the same result is later added for
                        // column changes.
                        resSql.ListInfo.Add("New object_id for  [" + tableName + "]");
                    }
                    // Columns are selected by table name alone, so same-named tables in different
                    // schemas share one column set.
                    var clFrom = dbDataFrom.ListCOLUMNS.Where(x => x.TABLE_NAME == tableName).ToList();
                    var clTo = dbDataTo.ListCOLUMNS.Where(x => x.TABLE_NAME == tableName).ToList();
                    var str = "";
                    var listSql = new List<string>();
                    foreach (var c in clFrom)
                    {
                        var resExists = clTo.FirstOrDefault(x => x.COLUMN_NAME == c.COLUMN_NAME);
                        if (resExists == null)
                        {
                            str += "[" + c.COLUMN_NAME + "]";
                            listColumnToAdd.Add(c);
                            //select cmd
                            var listCmdAddColumn = SqlGenCmd.GetCmdAlterTableAddColumn(c, initCatalog, false);
                            listSql.AddRange(listCmdAddColumn);
                        }
                        else
                        {
                            // A type change only adds text to the info line; no command is
                            // generated for it.
                            if (resExists.DATA_TYPE != c.DATA_TYPE)
                            {
                                str += "[" + c.COLUMN_NAME + "](DATA_TYPE_" + c.DATA_TYPE + ")"
                                       ;
                            }
                        }
                    }
                    // Example: the source has [Id] and [Name], the target has [Id]; str becomes
                    // "[Name]" and one add result is emitted.
                    if (!string.IsNullOrEmpty(str))
                    {
                        resSql.ListInfo.Add("Table: [" + tableName + "]>>" + "add/change type column " + str);
                        resSql.ListCmd.AddRange(listSql);
                        listRes.Add(resSql);
                    }

                    str = "";
                    var listSqlToRemove = new List<string>();
                    foreach (var c in clTo)
                    {
                        var resExists = clFrom.FirstOrDefault(x => x.COLUMN_NAME == c.COLUMN_NAME);
                        if (resExists == null)
                        {
                            listColumnToRemove.Add(c);
                            str += "[" + c.COLUMN_NAME + "]";
                            //select cmd
                            var select = SqlGenCmd.GetCmdAlterTableDropColumn(c, initCatalog);
                            listSqlToRemove.Add(select);
                        }
                    }
                    if (!string.IsNullOrEmpty(str))
                    {
                        // A fresh result keeps the drops apart from the adds and marks them with
                        // IsDel.
                        resSql = new SqlGenRes();
                        resSql.ListInfo.Add("Table: [" + tableName + "]>>" + "remove column " + str);
                        resSql.ListCmd.AddRange(listSqlToRemove);
                        resSql.IsDel = true;
                        listRes.Add(resSql);
                    }
                }
                else
                {
                    var resSqlRecreate = SqlGenRecreate.GetSqlGenRes(dbDataFrom, dbDataTo, t, objectId, listToRemove);
                    listRes.Add(resSqlRecreate);
                }
            }

            // Pairs each added column with the first dropped column of the same catalog, table and
            // DATA_TYPE. Example: source [NewName] int and target [OldName] int in table T give an
            // add, a drop, then this rename result. Dropped columns stay in the list, so two added
            // int columns in T would both pair with [OldName].
            foreach (var column in listColumnToAdd)
            {
                var columnTo = listColumnToRemove.FirstOrDefault(x =>
                    x.TABLE_CATALOG == column.TABLE_CATALOG && x.TABLE_NAME == column.TABLE_NAME &&
                    x.DATA_TYPE == column.DATA_TYPE);
                if (columnTo != null)
                {
                    // The rename result comes after the plain add and drop entries above.
                    var resSql = new SqlGenRes();
                    resSql.IsRename = true;
                    resSql.ListInfo.Add("Rename Column " + SqlGenCmd.GetColumn(columnTo) + " >> " +
                                        SqlGenCmd.GetColumn(column) + " >> " + SqlGenCmd.GetFullColumn(column));
                    // The new column must exist before the update copies values into it, and the
                    // old column is dropped only after that copy.
                    var listCmdAddColumn = SqlGenCmd.GetCmdAlterTableAddColumn(column, initCatalog, true);
                    resSql.ListCmd.AddRange(listCmdAddColumn);
                    var strUpdateInto = SqlGenCmd.GetCmdUpdateRename(columnTo, column, dbDataTo);
                    resSql.ListCmd.Add(strUpdateInto);
                    // A GO batch separator follows each command only when its text is non-empty.
                    if (strUpdateInto.Length > 0) resSql.ListCmd.Add("GO");
                    var strAlter = SqlGenCmd.GetCmdAlterTableAlterColumn(column, initCatalog);
                    resSql.ListCmd.Add(strAlter);
                    if (strAlter.Length > 0) resSql.ListCmd.Add("GO");
                    var strRemove = SqlGenCmd.GetCmdAlterTableDropColumn(columnTo, initCatalog);
                    resSql.ListCmd.Add(strRemove);
                    if (strRemove.Length > 0) resSql.ListCmd.Add("GO");
                    listRes.Add(resSql);
                }
            }
            listRes.AddRange(listToRemove.Select(x => x.SqlGenRes));
            return listRes;
        }
    }
}
