/*
 * Builds T-SQL command text for schema changes: creating and dropping tables, adding, altering,
 * dropping and renaming columns, primary keys, dropping procedures, and copying one column into
 * another by primary key. Names come from COLUMNS metadata, are mostly wrapped in square brackets,
 * and are inserted by string formatting. Some command lists contain "GO" entries, which SqlGen's
 * batch runner uses as separators. Adding a NOT NULL column is done in stages: add it as nullable,
 * fill every row, then alter it to NOT NULL.
 */
using System;
using System.Linq;

namespace refSql.SqlGenCls
{
    internal class SqlGenCmd
    {
        /// <summary>
        /// The table name is matched case-insensitively through ToLower. The result is empty when
        /// ListIndexDefAll has no primary-key entry for the table.
        /// </summary>
        public static System.Collections.Generic.List<string> GetListColumnPrimaryKey(DbData dbData, string tableName)
        {
            System.Collections.Generic.List<IndexDef> listPrimaryKey = dbData.ListIndexDefAll.Where(x => x.is_primary_key).ToList();
            return listPrimaryKey.Where(x => x.TableName.ToLower() == tableName.ToLower()).Select(x => x.ColumnName).ToList();
        }

        /// <summary>
        /// Update [Root_ImportSubTypeProd].[Code] = [Code];
        /// </summary>
        public static string GetCmdUpdateRename(COLUMNS cf, COLUMNS ct, DbData dbDataTo)
        {
            // Fills column ct from column cf of the same table by matching each row to itself on
            // every primary-key column. For example, table [Db].[dbo].[T] with key Id, cf Old and
            // ct New gives UPDATE [Db].[dbo].[T] SET [New] = (SELECT TOP 1 [Old] FROM
            // [Db].[dbo].[T] AS tbl where [Db].[dbo].[T].[Id] = tbl.Id).
            string s1 = string.Format("UPDATE {0}", GetFullTable(ct));
            System.Collections.Generic.List<string> listColumnPrimaryKey = GetListColumnPrimaryKey(dbDataTo, ct.TABLE_NAME);
            // Without a primary key the rows cannot be matched, so the text "Err: no PK!" is
            // returned in place of a command.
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
            var listCmd = new System.Collections.Generic.List<string>();

            // procName is inserted exactly as given, without brackets.
            string cmd = string.Format("DROP PROCEDURE {0}", procName);
            listCmd.Add(cmd);
            return listCmd;
        }

        public static System.Collections.Generic.List<string> GetListDropTable(string catalog, string schema, string tableName)
        {
            return new System.Collections.Generic.List<string>() { GetCmdDropTable(catalog, schema, tableName) };
        }


        /// <summary>
        /// Builds comma-separated column definitions. For example, a non-nullable identity int Id
        /// and a nullable nvarchar(50) Name give "[Id]  int IDENTITY(1,1) NOT NULL, [Name]
        /// nvarchar (50) NULL".
        /// </summary>
        private static string GetColumnTypeCmd(System.Collections.Generic.List<COLUMNS> listColumns)
        {
            string s1 = "";


            foreach (COLUMNS c in listColumns)
            {
                if (s1.IsNullOrEmptyFalse()) s1 += ", ";

                string columnName = c.COLUMN_NAME;
                string type = GetType(c);

                if (c.IsIdentity)
                {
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

            // Returns a one-element list holding the CREATE TABLE command, with no GO entry after
            // it.
            string s2 = string.Format("CREATE TABLE [{0}].[{1}].[{2}] ({3}) ", catalog, schema, tableName, s1);

            return new System.Collections.Generic.List<string>() { s2 };
        }

        private static string GetCmdDropTable(string catalog, string schema, string tableName)
        {
            string commandText = string.Format("DROP TABLE [{0}].[{1}].[{2}] ", catalog, schema, tableName);
            return commandText;
        }


        public static string GetCmdAlterTableAlterColumn(COLUMNS c, string catalog)
        {
            // SetColumnDataType adds the type and the nullability. For example, a non-nullable
            // nvarchar(50) Name gives "ALTER TABLE [Db].[dbo].[T] ALTER COLUMN [Name]  nvarchar
            // (50) NOT  NULL".
            string commandText = GetCmdAlterTable(c, catalog, "ALTER COLUMN");
            SetColumnDataType(ref commandText, c, false);
            return commandText;
        }

        public static System.Collections.Generic.List<string> GetListDropPrimaryKeyCmd(string catalog, string schema, TableColumnKey t,
            System.Collections.Generic.List<string> listName)
        {
            // Emits one DROP CONSTRAINT per name, with the names inserted unbracketed. An empty
            // listName gives an empty list.
            if (listName.Count == 0) return new System.Collections.Generic.List<string>();

            var listCmd = new System.Collections.Generic.List<string>();
            foreach (string s in listName)
            {
                string tableName = string.Format("[{0}].[{1}].[{2}]", catalog, schema, t.TableName);
                string cmd = string.Format("ALTER TABLE {0} DROP CONSTRAINT {1};", tableName, s);
                listCmd.Add(cmd);
            }

            return listCmd;
        }

        public static System.Collections.Generic.List<string> GetListPrimaryKeyCmd(string catalog, string schema, TableColumnKey t)
        {
            var listCmd = new System.Collections.Generic.List<string>();
            if (t.ListIndexDef.Count == 0) return new System.Collections.Generic.List<string>();

            // Key columns follow the order of ListIndexDef, and the constraint takes its name from
            // the first entry. For example, entries Id and Code named PK_T give "ALTER TABLE
            // [Db].[dbo].[T] ADD CONSTRAINT [PK_T] PRIMARY KEY ([Id], [Code]);".
            string indKey = string.Join(", ", t.ListIndexDef.Select(x => "[" + x.ColumnName + "]").ToList());
            string name = t.ListIndexDef[0].name;
            string tableName = string.Format("[{0}].[{1}].[{2}]", catalog, schema, t.TableName);
            string cmd = string.Format("ALTER TABLE {0} ADD CONSTRAINT [{1}] PRIMARY KEY ({2});", tableName, name, indKey);
            listCmd.Add(cmd);
            return listCmd;
        }




        public static System.Collections.Generic.List<string> GetCmdAlterTableAddColumn(COLUMNS c, string catalog, bool isNotNull = false)
        {
            string cmdAdd = GetCmdAlterTable(c, catalog, "ADD");
            var listCmd = GetListColumnDataType(cmdAdd, c, isNotNull, catalog);
            // The trailing "GO" makes any command that follows in the same change set start a new
            // batch.
            listCmd.Add("GO");
            return listCmd;
        }

        private static string GetNvarCharType(COLUMNS c)
        {
            // A length of -1 is written as MAX. For example, 50 gives " nvarchar (50)" and -1
            // gives " nvarchar (MAX)".
            int maxLength = c.CHARACTER_MAXIMUM_LENGTH;
            string sMaxLength = maxLength == -1 ? "MAX" : maxLength.ToString();

            return string.Format(" {0} ({1})", c.DATA_TYPE, sMaxLength);
        }

        /// <summary>
        /// Only nvarchar and int get a leading space. Other types are appended bare, so the text
        /// before them must end in a space, as GetCmdAlterTable's text does.
        /// </summary>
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
                s1 += c.DATA_TYPE;
            }
            return s1;
        }


        private static System.Collections.Generic.List<string> GetListColumnDataType(string s, COLUMNS c, bool isNotNull, string catalog)
        {
            var listCmd = new System.Collections.Generic.List<string>();

            s += GetType(c);
            // A non-nullable column is added in three GO-separated steps: add it as NULL, set
            // every row to a fill value, then alter it to NOT NULL. This gives existing rows a
            // value before the constraint applies. Passing isNotNull as true skips these steps,
            // and the column is added as NULL.
            if (!c.IS_NULLABLE && !isNotNull)
            {
                if (c.DATA_TYPE == "nvarchar")
                {
                    string cmdAdd = s + " NULL";
                    listCmd.Add(cmdAdd);
                    listCmd.Add("GO");
                    string cmdUpdate = GetCmdUpdateTable(c, catalog, "SET", "");
                    listCmd.Add(cmdUpdate);
                    listCmd.Add("GO");
                    string cmdAlter = GetCmdAlterTable(c, catalog, "ALTER COLUMN");
                    // The final ALTER restates the full type. For example, it gives "ALTER TABLE
                    // [Db].[dbo].[T] ALTER COLUMN [Name]  nvarchar (50) NOT NULL" after the rows
                    // were set to ''.
                    cmdAlter += GetNvarCharType(c);
                    cmdAlter += " NOT NULL";
                    listCmd.Add(cmdAlter);
                    return listCmd;
                }
                else if (c.DATA_TYPE == "int")
                {
                    if (c.IsIdentity)
                    {
                        // An identity int is added NOT NULL in one step, because SQL Server
                        // generates the values for rows that already exist.
                        string cmdAddIdentity = s + " IDENTITY(1,1) NOT NULL";
                        listCmd.Add(cmdAddIdentity);
                        return listCmd;
                    }

                    string cmdAdd = s + " NULL";
                    listCmd.Add(cmdAdd);
                    listCmd.Add("GO");
                    // int and bit are filled with '0', and uniqueidentifier with the text of
                    // Guid.Empty. SQL Server converts the quoted text to the column type.
                    string cmdUpdate = GetCmdUpdateTable(c, catalog, "SET", "0");
                    listCmd.Add(cmdUpdate);
                    listCmd.Add("GO");
                    string cmdAlter = GetCmdAlterTable(c, catalog, "ALTER COLUMN");
                    cmdAlter += " int";
                    cmdAlter += " NOT NULL";
                    listCmd.Add(cmdAlter);
                    return listCmd;
                }
                else if (c.DATA_TYPE == "bit")
                {
                    string cmdAdd = s + " NULL";
                    listCmd.Add(cmdAdd);
                    listCmd.Add("GO");
                    string cmdUpdate = GetCmdUpdateTable(c, catalog, "SET", "0");
                    listCmd.Add(cmdUpdate);
                    listCmd.Add("GO");
                    string cmdAlter = GetCmdAlterTable(c, catalog, "ALTER COLUMN");
                    cmdAlter += " " + c.DATA_TYPE;
                    cmdAlter += " NOT NULL";
                    listCmd.Add(cmdAlter);
                    return listCmd;
                }
                else if (c.DATA_TYPE == "uniqueidentifier")
                {
                    string cmdAdd = s + " NULL";
                    listCmd.Add(cmdAdd);
                    listCmd.Add("GO");
                    string cmdUpdate = GetCmdUpdateTable(c, catalog, "SET", Guid.Empty.ToString());
                    listCmd.Add(cmdUpdate);
                    listCmd.Add("GO");
                    string cmdAlter = GetCmdAlterTable(c, catalog, "ALTER COLUMN");
                    cmdAlter += " " + c.DATA_TYPE;
                    cmdAlter += " NOT NULL";
                    listCmd.Add(cmdAlter);
                    return listCmd;
                }
                // Other NOT NULL types are filled the same way: '' reads as the zero of dates,
                // times and text, '0' as that of numbers.
                string zero = c.DATA_TYPE.Contains("date") || c.DATA_TYPE.Contains("time") || c.DATA_TYPE.Contains("char") || c.DATA_TYPE.Contains("text") ? "" : "0";
                listCmd.Add(s + " NULL");
                listCmd.Add("GO");
                listCmd.Add(GetCmdUpdateTable(c, catalog, "SET", zero));
                listCmd.Add("GO");
                listCmd.Add(GetCmdAlterTable(c, catalog, "ALTER COLUMN") + GetType(c) + " NOT NULL");
                return listCmd;
            }
            // Nullable columns get a single ADD command with no GO steps.
            s += "  NULL";
            listCmd.Add(s);
            return listCmd;
        }

        /// <summary>
        /// Writes the same type text as GetType, then NOT NULL unless the column is nullable or
        /// isNotNull is true. The result is appended to s in place.
        /// </summary>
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
            // The old name is qualified by schema and the new name is bare. For example, this
            // gives "sp_rename '[dbo].[Old]', 'New'".
            string commandText = string.Format("sp_rename '[{0}].[{1}]', '{2}'", from.schema_name, from.name, to.name);
            return commandText;
        }

        public static string GetCmdUpdateTable(COLUMNS c, string catalog, string action, string val)
        {
            // val is always quoted. For example, this gives "UPDATE [Db].[dbo].[T] SET [Flag]
            // ='0'".
            string commandText = string.Format("UPDATE [{0}].[{1}].[{2}] {3} [{4}] ='{5}'", catalog, c.TABLE_SCHEMA, c.TABLE_NAME, action, c.COLUMN_NAME, val);
            return commandText;
        }

        public static string GetCmdAlterTable(COLUMNS c, string catalog, string action)
        {
            // The text ends in a space, so a type name or ";" can be appended directly.
            string commandText = string.Format("ALTER TABLE [{0}].[{1}].[{2}] {3} [{4}] ", catalog, c.TABLE_SCHEMA, c.TABLE_NAME, action, c.COLUMN_NAME);
            return commandText;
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
            var listCommentStart = s1.AllIndexesOf("/*").ToList();
            var listCommentEnd = s1.AllIndexesOf("*/\r\n").ToList();

            if (listCommentStart.Count > 0 && listCommentEnd.Count > 0)
            {
                if (listCommentStart[0] == 0 && listCommentStart[0] < listCommentEnd[0])
                {
                    return s1.Substring(listCommentEnd[0] + 4, s1.Length - listCommentEnd[0] - 4);
                }
            }
            return s1;
        }
    }
}
