/*
 * Compares the index definitions of a source database and a target database, and produces
 * SqlGenRes entries that bring the target in line. GetListSqlGenRes creates missing single-column
 * nonclustered indexes. It then groups primary-key columns per table and either adds a key where
 * the target has none or emits drops for a differing one. GetListSqlGenResDel drops target indexes
 * that are absent from the source. Schema names come from the target's table list, and
 * TableColumnKey and IsPrimaryKeyEquivalent serve only the primary-key step.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace refSql.SqlGenCls
{
    class SqlGenIndex
    {
        public static List<SqlGenRes> GetListSqlGenRes(DbData dbDataFrom, DbData dbDataTo)
        {
            List<SqlGenRes> listSqlGenRes = new List<SqlGenRes>();
            string initialCatalog = dbDataTo.InitialCatalog;

            foreach (var item in dbDataFrom.ListIndexDef)
            {
                // Matching is per table name and column name and is case-sensitive, so a
                // differently named index on the same column counts as present. A source index
                // over several columns yields one single-column CREATE for each of its columns
                // missing in the target.
                IndexDef indDbTo = dbDataTo.ListIndexDef.
                    FirstOrDefault(x => x.TableName == item.TableName 
                    && x.ColumnName == item.ColumnName);
                if (indDbTo == null)
                {
                    SqlGenRes res = new SqlGenRes();
                    res.ListInfo.Add("NewIndex [" + item.TableName + "] >> "
                        + item.IndexName + " >> " + item.ColumnName);

                    // The schema is taken from the target table. If the target lacks the table,
                    // the entry keeps only its info line and a warning, with no command.
                    SysObj tableTo = dbDataTo.ListTableSysObj.FirstOrDefault(x => x.name == item.TableName);
                    if (tableTo != null)
                    {
                        string schema = tableTo.schema_name;
                        // A four-character slice of a new GUID is appended to the name, e.g.
                        // IX_Name becomes IX_Name_3f9a, so the generated name differs on every
                        // run.
                        string sid = Guid.NewGuid().ToString().Substring(0, 4);
                        string newName = item.IndexName + "_" + sid;
                        string createString = "CREATE NONCLUSTERED INDEX";
                        if (item.is_unique)
                        {
                            createString = "CREATE UNIQUE NONCLUSTERED INDEX";
                        }
                        string strCmd = string.Format("{0} [{1}] ON [{2}].[{3}].[{4}] ({5})",
                            createString, newName, initialCatalog, schema, item.TableName, item.ColumnName);
                        res.ListCmd.Add(strCmd);
                    }
                    else
                    {
                        res.ListWarning.Add("fdSchema != null");
                    }
                    listSqlGenRes.Add(res);
                }
            }

            // Primary-key rows are grouped per table using IsEqualIgnoreCase on the table name, so
            // a composite key becomes one TableColumnKey holding all its columns.
            var listPrimaryKeyFrom = dbDataFrom.ListIndexDefAll.Where(x => x.is_primary_key).ToList();
            List<TableColumnKey> listTableColumnKey = new List<TableColumnKey>();
            foreach (var item in listPrimaryKeyFrom)
            {
                TableColumnKey tableColumnKey = listTableColumnKey.
                    FirstOrDefault(x => x.TableName.IsEqualIgnoreCase( item.TableName));
                if (tableColumnKey == null)
                {
                    listTableColumnKey.Add(new TableColumnKey()
                    {
                        TableName = item.TableName,
                        ListIndexDef = new List<IndexDef>() { item }
                    });
                }
                else
                {
                    tableColumnKey.ListIndexDef.Add(item);
                }
            }

            foreach (var item in listTableColumnKey)
            {
                var listWhere = dbDataTo.ListIndexDefAll.
                    Where(x => x.TableName.IsEqualIgnoreCase(item.TableName)
                    && x.is_primary_key).ToList();

                // When the target has no key at all for the table, the whole key is created from
                // the grouped columns; if the target table is missing, nothing is emitted.
                if (listWhere.Count == 0)
                {
                    SysObj tableTo = dbDataTo.ListTableSysObj.FirstOrDefault(x => x.name == item.TableName);
                    if (tableTo != null)
                    {
                        var listCmd = SqlGenCmd.GetListPrimaryKeyCmd(initialCatalog, tableTo.schema_name, item);
                        string info = string.Format("Primary key(s) for table: {0}, column(s): {1}",
                            item.TableName,
                            string.Join(", ", item.ListIndexDef.Select(x=>x.ColumnName))
                            );
                        listSqlGenRes.Add(new SqlGenRes() { ListCmd = listCmd, ListInfo = new List<string>() { info } });
                    }
                }
                else
                {
                    // When a key exists but differs in its column set, only drop commands are
                    // emitted here, covering every distinct key index name found for that table.
                    bool isEq = IsPrimaryKeyEquivalent(listWhere, item);
                    if (!isEq)
                    {
                        SysObj tableTo = dbDataTo.ListTableSysObj.FirstOrDefault(x => x.name == item.TableName);
                        if (tableTo != null)
                        {
                            List<string> listIndexName = listWhere
                                .Select(x => x.IndexName)
                                .Distinct().ToList();

                            var cmds = SqlGenCmd.GetListDropPrimaryKeyCmd(initialCatalog,
                                tableTo.schema_name, item, listIndexName);
                            string info = string.Format("Delete Primary key for table: {0}", item.TableName);
                            listSqlGenRes.Add(new SqlGenRes() { ListCmd = cmds, ListInfo = new List<string>() { info } });
                        }
                    }


                }


            }

            return listSqlGenRes;
        }

        /// <summary>
        /// Keys count as equal when both have the same number of columns and every target column
        /// name appears in the source group, in any order, compared with IsEqualIgnoreCase.
        /// Example: target (Id, Code) against source (Code, Id) gives equal counts and n = 2, so
        /// true; target (Id) against source (Id, Code) fails at the count check.
        /// </summary>
        private static bool IsPrimaryKeyEquivalent(List<IndexDef> listWhere, TableColumnKey t)
        {
            if (listWhere.Count != t.ListIndexDef.Count) return false;
            int n = 0;

            foreach (var item in  listWhere)
            {
                if (t.ListIndexDef.Any(x => x.ColumnName.IsEqualIgnoreCase(item.ColumnName)))
                    n++;
            }
            return n == t.ListIndexDef.Count;
        }

        public static List<SqlGenRes> GetListSqlGenResDel(DbData dbDataFrom, DbData dbDataTo)
        {
            List<SqlGenRes> listSqlGenRes = new List<SqlGenRes>();
            string initialCatalog = dbDataTo.InitialCatalog;

            // An index of several columns is dropped once, at its first column missing in the source.
            HashSet<string> setDropped = new HashSet<string>();
            foreach (var item in dbDataTo.ListIndexDef)
            {
                IndexDef indDbFrom = dbDataFrom.ListIndexDef.
                    FirstOrDefault(x => x.TableName == item.TableName
                    && x.ColumnName == item.ColumnName);
                // setDropped.Add is reached only for missing rows, and it returns false for a
                // table.index pair already seen, which stops a second DROP for the same index.
                if (indDbFrom == null && setDropped.Add(item.TableName + "." + item.IndexName))
                {
                    SqlGenRes res = new SqlGenRes();
                    res.ListInfo.Add("Del Index [" + item.TableName + "] >> "
                        + item.IndexName + " >> " + item.ColumnName);
                    // Without a target table, the entry still appears but carries only its info
                    // line.
                    SysObj tableTo = dbDataTo.ListTableSysObj.FirstOrDefault(x => x.name == item.TableName);
                    if (tableTo != null)
                    {
                        string schema = tableTo.schema_name;
                        string strCmd = string.Format("DROP INDEX \"{0}\" ON [{1}].[{2}].[{3}]",
                            item.IndexName, initialCatalog, schema, item.TableName);
                        res.ListCmd.Add(strCmd);
                    }
                    listSqlGenRes.Add(res);
                }
            }

            return listSqlGenRes;
        }
    }



    class TableColumnKey
    {
        public string TableName = "";
        public List<IndexDef> ListIndexDef = new List<IndexDef>();
    }
}
