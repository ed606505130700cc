using System;
using System.Linq;

namespace refSql.SqlGenCls
{
    internal class SqlGenCmd
    {
        /// <summary>
        /// Table names are matched case-insensitively; one entry is returned for each primary-key
        /// column.
        /// </summary>
        public static System.Collections.Generic.List<string> GetListColumnPrimaryKey(DbData dbData, string tableName)
        {
            System.Collections.Generic.List<IndexDef> z1 = dbData.ListIndexDefAll.Where(x => x.is_primary_key).ToList();
            System.Collections.Generic.List<string> z2 = z1.Where(x => x.TableName.ToLower() == tableName.ToLower()).Select(x => x.ColumnName).ToList();
            return z2;
        }

        /// <summary>
        /// Update [Root_ImportSubTypeProd].[Code] = [Code];
        /// </summary>
        public static string GetCmdUpdateRename(COLUMNS cf, COLUMNS ct, DbData dbDataTo)
        {
            string s1 = string.Format("UPDATE {0}", GetFullTable(ct));
            System.Collections.Generic.List<string> listColumnPrimaryKey = GetListColumnPrimaryKey(dbDataTo, ct.TABLE_NAME);
            if (listColumnPrimaryKey.Count == 0) return "Err: no PK!";
            string sWhere = "";
            foreach (string pk in listColumnPrimaryKey)
            {
                if (!string.IsNullOrEmpty(sWhere)) sWhere += " AND ";
                sWhere += string.Format("{0}.[{1}] = tbl.{1}", GetFullTable(ct), pk);
            }

            s1 += string.Format(" SET [{0}] = (SELECT TOP 1 [{1}] FROM {2} AS tbl where {3})",
                ct.COLUMN_NAME,
                cf.COLUMN_NAME,
                GetFullTable(ct),
                sWhere);

            return s1;
        }

        static string GetFullTable(COLUMNS c)
        {
            return string.Format("[{0}].[{1}].[{2}]", c.TABLE_CATALOG, c.TABLE_SCHEMA, c.TABLE_NAME);
        }

        public static string GetColumn(COLUMNS c)
        {
            return string.Format("[{0}]", c.COLUMN_NAME);
        }

        public static string GetFullColumn(COLUMNS c)
        {
            return string.Format("[{0}].[{1}].[{2}].[{3}]", c.TABLE_CATALOG, c.TABLE_SCHEMA, c.TABLE_NAME, c.COLUMN_NAME);
        }

        public static System.Collections.Generic.List<string> GetListDropProcedure(string catalog, string procName)
        {
            var a1 = new System.Collections.Generic.List<string>();

            string s1 = string.Format("DROP PROCEDURE {0}", procName);
            a1.Add(s1);
            return a1;
        }

        public static System.Collections.Generic.List<string> GetListDropTable(string catalog, string schema, string tableName)
        {
            return new System.Collections.Generic.List<string>() { GetCmdDropTable(catalog, schema, tableName) };
        }


        private static string GetColumnTypeCmd(System.Collections.Generic.List<COLUMNS> listCoumns)
        {
            string s1 = "";


            foreach (COLUMNS c in listCoumns)
            {
                if (s1.IsNullOrEmptyFalse()) s1 += ", ";

                string columnName = c.COLUMN_NAME;
                string type = GetType(c);

                if (c.IsIdentity)
                {
                    // IDENTITY always starts at 1 with a step of 1, whatever the source column
                    // uses.
                    type += " IDENTITY(1,1)";
                }

                if (!c.IS_NULLABLE) type += " NOT";
                type += " NULL";

                s1 += string.Format("[{0}] {1}", columnName, type);
            }





            return s1;
        }

        public static System.Collections.Generic.List<string> GetListCmdCreateTable(string catalog, string schema, string tableName,
            System.Collections.Generic.List<COLUMNS> listColumns)
        {
            string s1 = GetColumnTypeCmd(listColumns);

            string s2 = string.Format("CREATE TABLE [{0}].[{1}].[{2}] ({3}) ", catalog, schema, tableName, s1);

            return new System.Collections.Generic.List<string>() { s2 };
        }

        private static string GetCmdDropTable(string catalog, string schema, string tableName)
        {
            string gCommandText = string.Format("DROP TABLE [{0}].[{1}].[{2}] ", catalog, schema, tableName);
            return gCommandText;
        }


        public static string GetCmdAlterTableAlterColumn(COLUMNS c, string catalog)
        {
            string gCommandText = GetCmdAlterTable(c, catalog, "ALTER COLUMN");
            SetColumnDataType(ref gCommandText, c, false);
            return gCommandText;
        }

        public static System.Collections.Generic.List<string> GetListDropPrimaryKeyCmd(string catalog, string schema, TableColumnKey t,
            System.Collections.Generic.List<string> listName)
        {
            if (listName.Count == 0) return new System.Collections.Generic.List<string>();

            var z1 = new System.Collections.Generic.List<string>();
            foreach (string s in listName)
            {
                string tableName = string.Format("[{0}].[{1}].[{2}]", catalog, schema, t.TableName);
                string z2 = string.Format("ALTER TABLE {0} DROP CONSTRAINT {1};", tableName, s);
                z1.Add(z2);
            }

            return z1;
        }

        public static System.Collections.Generic.List<string> GetListPrimaryKeyCmd(string catalog, string schema, TableColumnKey t)
        {
            var z1 = new System.Collections.Generic.List<string>();
            if (t.ListIndexDef.Count == 0) return new System.Collections.Generic.List<string>();

            string indKey = string.Join(", ", t.ListIndexDef.Select(x => "[" + x.ColumnName + "]").ToList());
            // The constraint name comes from the first index entry; all entries are assumed to
            // share it.
            string name = t.ListIndexDef[0].name;
            string tableName = string.Format("[{0}].[{1}].[{2}]", catalog, schema, t.TableName);
            string z2 = string.Format("ALTER TABLE {0} ADD CONSTRAINT [{1}] PRIMARY KEY ({2});", tableName, name, indKey);
            z1.Add(z2);
            return z1;
        }




        /// <summary>
        /// The trailing "GO" closes the last batch so it runs as its own batch.
        /// </summary>
        public static System.Collections.Generic.List<string> GetCmdAlterTableAddColumn(COLUMNS c, string catalog, bool isNotNull = false)
        {
            string s1 = GetCmdAlterTable(c, catalog, "ADD");
            var z2 = GetListColumnDataType(s1, c, isNotNull, catalog);
            z2.Add("GO");
            return z2;
        }

        private static string GetNvarCharType(COLUMNS c)
        {
            int maxLength = c.CHARACTER_MAXIMUM_LENGTH;
            // -1 is how the catalog reports a MAX length, so it becomes "(MAX)".
            string sMaxLength = maxLength == -1 ? "MAX" : maxLength.ToString();

            return string.Format(" {0} ({1})", c.DATA_TYPE, sMaxLength);
        }

        private static string GetType(COLUMNS c)
        {
            string s1 = "";

            if (c.DATA_TYPE == "nvarchar")
            {
                s1 += GetNvarCharType(c);
            }
            else if (c.DATA_TYPE == "int")
            {
                s1 += " int";
            }
            else
            {
                // Other types get no leading space here, unlike nvarchar and int.
                s1 += c.DATA_TYPE;
            }
            return s1;
        }


        private static System.Collections.Generic.List<string> GetListColumnDataType(string s, COLUMNS c, bool isNotNull, string catalog)
        {
            var z1 = new System.Collections.Generic.List<string>();

            s += GetType(c);
            // A NOT NULL column cannot be added to a table with rows, so for these types it is
            // added as NULL, filled with a default, then altered to NOT NULL, each step in its own
            // batch.
            if (!c.IS_NULLABLE && !isNotNull)
            {
                if (c.DATA_TYPE == "nvarchar")
                {
                    string z2 = s + " NULL";
                    z1.Add(z2);
                    z1.Add("GO");
                    string z3 = GetCmdUpdateTable(c, catalog, "SET", "");
                    z1.Add(z3);
                    z1.Add("GO");
                    string z4 = GetCmdAlterTable(c, catalog, "ALTER COLUMN");
                    z4 += GetNvarCharType(c);
                    z4 += " NOT NULL";
                    z1.Add(z4);
                    return z1;
                }
                else if (c.DATA_TYPE == "int")
                {
                    if (c.IsIdentity)
                    {
                        // An identity column fills itself, so it can be added as NOT NULL in one
                        // step.
                        string z2 = s + " IDENTITY(1,1) NOT NULL";
                        z1.Add(z2);
                        return z1;
                    }

                    string z2_2 = s + " NULL";
                    z1.Add(z2_2);
                    z1.Add("GO");
                    // The value goes in quotes; SQL Server converts '0' to int or bit implicitly.
                    string z3 = GetCmdUpdateTable(c, catalog, "SET", "0");
                    z1.Add(z3);
                    z1.Add("GO");
                    string z4 = GetCmdAlterTable(c, catalog, "ALTER COLUMN");
                    z4 += " int";
                    z4 += " NOT NULL";
                    z1.Add(z4);
                    return z1;
                }
                else if (c.DATA_TYPE == "bit")
                {
                    string z2 = s + " NULL";
                    z1.Add(z2);
                    z1.Add("GO");
                    string z3 = GetCmdUpdateTable(c, catalog, "SET", "0");
                    z1.Add(z3);
                    z1.Add("GO");
                    string z4 = GetCmdAlterTable(c, catalog, "ALTER COLUMN");
                    z4 += " " + c.DATA_TYPE;
                    z4 += " NOT NULL";
                    z1.Add(z4);
                    return z1;
                }
                else if (c.DATA_TYPE == "uniqueidentifier")
                {
                    string z2 = s + " NULL";
                    z1.Add(z2);
                    z1.Add("GO");
                    string z3 = GetCmdUpdateTable(c, catalog, "SET", Guid.Empty.ToString());
                    z1.Add(z3);
                    z1.Add("GO");
                    string z4 = GetCmdAlterTable(c, catalog, "ALTER COLUMN");
                    z4 += " " + c.DATA_TYPE;
                    z4 += " NOT NULL";
                    z1.Add(z4);
                    return z1;
                }
                // Other NOT NULL types are filled the same way: '' reads as the zero of dates,
                // times and text, '0' as that of numbers.
                string zero = c.DATA_TYPE.Contains("date") || c.DATA_TYPE.Contains("time") || c.DATA_TYPE.Contains("char") || c.DATA_TYPE.Contains("text") ? "" : "0";
                z1.Add(s + " NULL");
                z1.Add("GO");
                z1.Add(GetCmdUpdateTable(c, catalog, "SET", zero));
                z1.Add("GO");
                z1.Add(GetCmdAlterTable(c, catalog, "ALTER COLUMN") + GetType(c) + " NOT NULL");
                return z1;
            }
            s += "  NULL";
            z1.Add(s);
            return z1;
        }

        private static void SetColumnDataType(ref string s, COLUMNS c, bool isNotNull)
        {
            if (c.DATA_TYPE == "nvarchar")
            {
                int maxLength = c.CHARACTER_MAXIMUM_LENGTH;
                string sMaxLength = maxLength == -1 ? "MAX" : maxLength.ToString();

                s += string.Format(" {0} ({1})", c.DATA_TYPE, sMaxLength);
            }
            else if (c.DATA_TYPE == "int")
            {
                s += " int";
            }
            else
            {
                s = s + c.DATA_TYPE;
            }
            if (!c.IS_NULLABLE && !isNotNull)
            {
                s = s + " NOT";
            }
            s = s + "  NULL";
        }

        public static string GetCmdRenameTable(SysObj from, SysObj to)
        {
            string gCommandText = string.Format("sp_rename '[{0}].[{1}]', '{2}'", from.schema_name, from.name, to.name);
            return gCommandText;
        }

        public static string GetCmdUpdateTable(COLUMNS c, string catalog, string action, string val)
        {
            string gCommandText = string.Format("UPDATE [{0}].[{1}].[{2}] {3} [{4}] ='{5}'", catalog, c.TABLE_SCHEMA, c.TABLE_NAME, action, c.COLUMN_NAME, val);
            return gCommandText;
        }

        public static string GetCmdAlterTable(COLUMNS c, string catalog, string action)
        {
            string gCommandText = string.Format("ALTER TABLE [{0}].[{1}].[{2}] {3} [{4}] ", catalog, c.TABLE_SCHEMA, c.TABLE_NAME, action, c.COLUMN_NAME);
            return gCommandText;
        }

        public static string GetCmdAlterTableDropColumn(COLUMNS c, string catalog)
        {
            return GetCmdAlterTable(c, catalog, "DROP COLUMN");
        }




        public static string GetTableDef(SysObj sysObj)
        {
            return "abc";
        }

        public static string GetCmdNormalized(string s1)
        {
            var ai = s1.AllIndexesOf("/*").ToList();
            var ai2 = s1.AllIndexesOf("*/\r\n").ToList();

            if (ai.Count > 0 && ai2.Count > 0)
            {
                if (ai[0] == 0 && ai[0] < ai2[0])
                {
                    return s1.Substring(ai2[0] + 4, s1.Length - ai2[0] - 4);
                }
            }
            return s1;
        }
    }
}
