/*
 * Turns the lists kept on a SqlSelect into T-SQL text for SELECT, COUNT, UPDATE and DELETE
 * statements and for the columns-and-values part of an INSERT. GetWhereVal renders each condition
 * or assignment as a bracketed column, its sign and a value. GetSep quotes the value only for
 * Guid, DateTime and plain string values. GetWhere merges the AND list, the column-to-column AND
 * list and the OR list into one WHERE clause, which the select, count, update and delete builders
 * share. Update and delete return an empty string when there is no WHERE clause, while count and
 * select then cover the whole table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace refSql.SqlMod
{   
    public sealed class SqlSelectCmd
    {
        /// <summary>
        /// Builds a WHERE clause from ListWhereOr alone, joining every entry with OR inside one
        /// pair of parentheses. For entries a=1 and a=2 it yields "WHERE ( [a] = 1 OR  [a] = 2)",
        /// keeping the leading space GetWhereVal puts on each entry. An empty list gives an empty
        /// string.
        /// </summary>
        public static string GetCmdWhereOr(SqlSelect sqlSelect)
        {
            if (sqlSelect.ListWhereOr.Count == 0) return "";
            // ((a='A') OR (a='B'))
            string whereOr = GetWhereVal(sqlSelect.ListWhereOr[0]);
            if (sqlSelect.ListWhereOr.Count > 1)
            {
                for (int i = 1; i < sqlSelect.ListWhereOr.Count; i++)
                {
                    whereOr += " OR " + GetWhereVal(sqlSelect.ListWhereOr[i]);
                }
            }
            string where = string.Format("WHERE ({0})", whereOr);
            return where;
        }

        /// <summary>
        /// Builds the "(columns) VALUES (rows)" tail of a multi-row INSERT from a flat list in
        /// which each row repeats the same column order. Column names are listed once, in
        /// first-seen order, and a new row starts each time the first column's name comes round
        /// again. For example, entries A=1, B="x", A=2, B="y" give "([A], [B]) VALUES (1, 'x'), (2,
        /// 'y')". An empty list gives an empty string.
        /// </summary>
        public static string GetCmdInsertInto(List<ColumnNameData> ListInsert)
        {
            if (ListInsert.Count == 0) return "";
            string columnNames = "";
            StringBuilder columnData = new StringBuilder();
            List<string> listUsedName = new List<string>();
            string sep = ", ";
            string firstColumnName = "";
            foreach (ColumnNameData columnNameData in ListInsert)
            {
                // firstColumnName can only be set from the second entry on, so the very first
                // value never opens a row break.
                if (string.IsNullOrEmpty(firstColumnName) && listUsedName.Count > 0)
                {
                    firstColumnName = listUsedName[0];
                }
                if (!listUsedName.Any(x => x == columnNameData.ColumnName))
                {
                    listUsedName.Add(columnNameData.ColumnName);                   
                    if (!string.IsNullOrEmpty(columnNames)) columnNames += ", ";
                    columnNames += string.Format("[{0}]", columnNameData.ColumnName.Replace("[", "").Replace("]", ""));
                }
                sep = ", ";
                if (!string.IsNullOrEmpty(firstColumnName) && listUsedName.Count > 0)
                {
                    // The match is exact and case-sensitive on the raw name, so every row must
                    // spell its first column the same way.
                    if (firstColumnName == columnNameData.ColumnName)
                    {
                        sep = "), (";
                    }
                }

                // No separator goes before the first value; the outer "(" and ")" come from the
                // format applied after the loop.
                if (columnData.Length > 0)
                {
                    columnData.Append(sep);
                }
                // DateTime values are written with milliseconds and wrapped in the quote GetSep
                // gives for DateTime. Other values use their default text, quoted only for strings
                // and Guids, except strings holding a CONVERT(datetime expression.
                if (columnNameData.ColumnData is DateTime)
                {
                    var value = ((DateTime)columnNameData.ColumnData);
                    columnData.Append(string.Format("{0}{1}{0}", GetSep(columnNameData.ColumnData), value.ToString("yyyy-MM-dd HH:mm:ss.fff")));
                }
                else
                {
                    columnData.Append(string.Format("{0}{1}{0}", GetSep(columnNameData.ColumnData), columnNameData.ColumnData));
                }
            }
            string insert = string.Format("({0}) VALUES ({1})", columnNames, columnData.ToString());
            return insert;
        }
        /// <summary>
        /// Builds "UPDATE table SET ... WHERE ..." from ListUpdate and the where lists.
        /// SqlInsert.SetColumnsData runs before GetCmdUpdate, which reads sqlSelect._listColumn to
        /// find identity columns. An empty table name, SET part or WHERE part gives an empty
        /// string, so no statement is built that would update every row.
        /// </summary>
        public static string GetUpadate(string tableName, SqlSelect sqlSelect)
        {
            if (string.IsNullOrEmpty(tableName)) return "";
            // generate list of columns properties data table            
            SqlInsert.SetColumnsData(tableName, sqlSelect);

            // values of set

            string set = GetCmdUpdate(sqlSelect);
            if(string.IsNullOrEmpty(set)) return "";
            // where
            string where = GetWhere(sqlSelect);
            if (string.IsNullOrEmpty(where)) return "";
            string update = string.Format("UPDATE  {0} {1} {2}", tableName, set, where);
            return update;
        }

        /// <summary>
        /// Renders each ListUpdate entry through GetWhereVal, so an entry with sign "=" becomes "
        /// [Name] = 'value'", and joins the entries with commas after "SET ". Identity columns are
        /// skipped, matched case-insensitively against the is_identity flags in _listColumn,
        /// because SQL Server does not allow assigning them. If every entry is skipped, the result
        /// is empty.
        /// </summary>
        private static string GetCmdUpdate(SqlSelect sqlSelect)
        {
            if (sqlSelect.ListUpdate.Count == 0) return "";
            string columnNameData = "";
            var listIdentityColumn = sqlSelect._listColumn.Where(x => x.is_identity).Select(z => z.name.ToLower()).ToList();
            foreach (ColumnNameData c in sqlSelect.ListUpdate)
            {                
                var inListCol = listIdentityColumn.Any(x => x == c.ColumnName.ToLower());
                if (inListCol)
                { }
                else
                {
                    if (!string.IsNullOrEmpty(columnNameData)) columnNameData += ", ";

                    // check length of string, datatype
                    SqlValidColumn.ValidColumnNameData(sqlSelect, c);

                    columnNameData += GetWhereVal(c);
                }
            }

            // update 
            if (string.IsNullOrEmpty(columnNameData)) return "";

            var set = string.Format("SET {0}", columnNameData);

            return set;
        }
       
        /// <summary>
        /// Builds "DELETE FROM table WHERE ...". When every where list is empty, GetWhere returns
        /// nothing and so does this method, so a delete never covers the whole table.
        /// </summary>
        public static string GetDelete(string tableName, SqlSelect sqlSelect)
        {
            if (string.IsNullOrEmpty(tableName)) return "";

            // where

            string where = GetWhere(sqlSelect);
            if (string.IsNullOrEmpty(where)) return "";
            string del = string.Format("DELETE FROM {0} {1}", tableName, where);
            return del;
        }

        /// <summary>
        /// Unlike update and delete, an empty WHERE is allowed here, and the statement then counts
        /// every row of the table.
        /// </summary>
        public static string GetCount(string tableName, SqlSelect sqlSelect)
        {
            if (string.IsNullOrEmpty(tableName)) return "";

            // where
            string where = GetWhere(sqlSelect);

            string count = string.Format("SELECT COUNT(*) FROM {0} {1}", tableName, where);
            return count;
        }
        /// <summary>
        /// Builds the SELECT text for reading rows, in one of three shapes. When ListGroupBy is
        /// set, the given columnName is replaced by the group-by columns, which are both selected
        /// and grouped on. Otherwise a max/min list replaces columnName; without one, a DISTINCT
        /// list replaces it if any is defined. A _topVal of 0 or less adds no TOP clause.
        /// </summary>
        public static string GetCommandListValue(string tableName, string columnName, SqlSelect sqlSelect)
        {
            if (string.IsNullOrEmpty(tableName)) return "";

            // top

            string top = "";
            if (sqlSelect._topVal > 0) top = string.Format("TOP {0}", sqlSelect._topVal);

            string maxMinSql = GetMaxMin(sqlSelect);

            // group by

            if (sqlSelect.ListGroupBy.Count > 0)
            {
                // Group-by names are joined as given, without brackets, and this shape has no slot
                // for _leftOuterJoin.
                columnName = string.Join(",", sqlSelect.ListGroupBy);
                string formatGroupBy = "SELECT {0} {1} FROM {2} {4} GROUP BY {1} {3}";
                string sql = string.Format(formatGroupBy, top, columnName, tableName, sqlSelect._orderBy, GetWhere(sqlSelect));
                return sql;
            }
            else
            {

                // where
                string where = GetWhere(sqlSelect);

                // hvis man bruger distinct, og er max min.. så kan man ikkk vise distinct

                if (!string.IsNullOrEmpty(maxMinSql)) columnName = "";

                // DISTINCT is built only when there is no max/min list. Format slot {1} gets
                // "DISTINCT" ahead of slot {0}, the TOP part, giving text like "SELECT DISTINCT
                // TOP 10 [a], [b] FROM t ...".
                if (string.IsNullOrEmpty(maxMinSql))
                {
                    // get distinct colum name
                    string distinct = GetDistinctColumnNames(sqlSelect); // hvis man defineret distinct
                    if (!string.IsNullOrEmpty(distinct))
                    {
                        columnName = distinct;
                        string formatDistinct = "SELECT {1} {0} {2} FROM {3} {4} {5} {6}";
                        string sqlDistinct = string.Format(formatDistinct, top, "DISTINCT", columnName, tableName, sqlSelect._leftOuterJoin, where, sqlSelect._orderBy);
                        // Empty parts leave runs of spaces. A single Replace pass halves each run,
                        // so three spaces become two, which SQL Server ignores.
                        return sqlDistinct.Replace("  ", " ");
                    }
                }
                string formatSelect = "SELECT {1} {0} {2} FROM {3} {4} {5} {6}";
                // Here slot {0} is the max/min list and slot {1} is TOP. This gives "SELECT TOP n
                // max([p]) [p] FROM ..." or, without aggregates, "SELECT TOP n * FROM ..." for the
                // default columnName.
                string sqlSelectText = string.Format(formatSelect, maxMinSql, top, columnName, tableName, sqlSelect._leftOuterJoin, where, sqlSelect._orderBy);
                return sqlSelectText.Replace("  ", " ");
            }
        }

        /// <summary>
        /// Lists the ListDistinct names as bracketed, comma-separated columns, so "[a]" and "b'"
        /// give "[a], [b]". Entries that are empty before or after stripping are skipped, so the
        /// result can be empty even when the list is not.
        /// </summary>
        private static string GetDistinctColumnNames(SqlSelect sqlSelect)
        {
            if (sqlSelect.ListDistinct.Count == 0) return "";
            string columnName = "";
            foreach (ColumnNameData c in sqlSelect.ListDistinct)
            {
                if (string.IsNullOrEmpty(c.ColumnName)) continue;
                // remove unvilled signs : []'
                string dColumnName = GetColumnNameFormatted(c.ColumnName);
                if (string.IsNullOrEmpty(dColumnName)) continue;
                if (!string.IsNullOrEmpty(columnName)) columnName += ", ";
                columnName += string.Format("[{0}]", dColumnName);
            }
            return columnName;
        }




        /// <summary>
        /// Turns each ListMaxMin entry into an aggregate aliased to its own column name and joins
        /// them with commas. IsMax on Price gives "max([Price]) [Price]". Entries with empty names
        /// are skipped.
        /// </summary>
        private static string GetMaxMin(SqlSelect sqlSelect)
        {
            if (sqlSelect.ListMaxMin.Count == 0) return "";
            string maxMin = "";
            foreach (ColumnMaxMin c in sqlSelect.ListMaxMin)
            {
                if (string.IsNullOrEmpty(c.ColumnName)) continue;

                // remove unvilled signs : []'
                string dColumnName = GetColumnNameFormatted(c.ColumnName);
                if (string.IsNullOrEmpty(dColumnName)) continue;

                bool isMax = c.IsMax;

                if (!string.IsNullOrEmpty(maxMin)) maxMin += ", ";

                string maxMinText = isMax ? "max" : "min";
                maxMin += string.Format("{0}([{1}]) [{1}]", maxMinText, dColumnName);
            }
            return maxMin;
        }

        /// <summary>
        /// Strips square brackets and apostrophes so the caller can wrap the name in a single pair
        /// of brackets.
        /// </summary>
        private static string GetColumnNameFormatted(string columnName)
        {
            string name = columnName.Replace("[", "").Replace("]", "").Replace("'", "").Replace("'", "");
            return name;
        }


        /// <summary>
        /// ListWhereAndField entries compare one column with another. SetCommonField stores the
        /// second column as the string "[b]", which GetSep quotes, so removing every apostrophe
        /// turns " [a] = '[b]'" back into " [a] = [b]". The plain AND part keeps its quotes, and
        /// the two parts are joined with AND.
        /// </summary>
        private static string GetCmdAnd(SqlSelect sqlSelect)
        {
            string cmdAnd = GetCmd(sqlSelect.ListWhereAnd, "AND");
            string cmdAndField = GetCmd(sqlSelect.ListWhereAndField, "AND");
            // and field
            if (!string.IsNullOrEmpty(cmdAndField))
            {
                if (string.IsNullOrEmpty(cmdAnd)) cmdAnd = cmdAndField.Replace("'", "");
                else cmdAnd = cmdAnd + " AND " + cmdAndField.Replace("'", "");
            }
            return cmdAnd;
        }

        private static string GetCmdOr(SqlSelect sqlSelect)
        {
            return GetCmd(sqlSelect.ListWhereOr, "OR"); 
        }

        /// <summary>
        /// Joins the rendered entries with the given word: a=1 and b='x' with "AND" yield " [a] = 1
        /// AND  [b] = 'x'". The double space comes from the leading space of each GetWhereVal
        /// result. An empty list gives an empty string.
        /// </summary>
        private static string GetCmd(List<ColumnNameData> list, string sep)
        {
            if (list.Count == 0) return "";

            string whereData = GetWhereVal(list[0]);
            if (list.Count > 1)
            {
                for (int i = 1; i < list.Count; i++)
                {
                    whereData += string.Format(" {0} {1}", sep, GetWhereVal(list[i]));
                }
            }
            return whereData;
        }
        /// <summary>
        /// Renders one entry as " [column] sign value", stripping brackets from the name before
        /// bracketing it again. A null value whose sign contains NULL, such as "IS NOT NULL",
        /// yields " [a] IS NOT NULL ". A null value with any other sign, such as the "IS" stored by
        /// SetCommonNull, gets a literal NULL appended, as in " [a] IS NULL".
        /// </summary>
        private static string GetWhereVal(ColumnNameData columnNameData)
        {
            if (columnNameData.ColumnData == null)
            {
                if (columnNameData.Sign.Contains("NULL"))
                {
                    string format = " [{0}] {1} {2}{3}{2}";
                    return string.Format(format, columnNameData.ColumnName.Replace("[", "").Replace("]", ""), columnNameData.Sign, GetSep(columnNameData.ColumnData), "");
                }
                else
                {
                    string format = " [{0}] {1} {2}{3}{2}";
                    return string.Format(format, columnNameData.ColumnName.Replace("[", "").Replace("]", ""), columnNameData.Sign, GetSep(columnNameData.ColumnData), "NULL");
                }
            }
            else
            {
                string format = " [{0}] {1} {2}{3}{2}";
                // The value's own text is wrapped in the quote from GetSep, so the string O''Brien
                // with "=" gives " [n] = 'O''Brien'".
                return string.Format(format, columnNameData.ColumnName.Replace("[", "").Replace("]", ""), columnNameData.Sign, GetSep(columnNameData.ColumnData), columnNameData.ColumnData);
            }
        }
        /// <summary>
        /// Returns the quote to wrap a value in: an apostrophe for Guid, DateTime and string
        /// values, and nothing for numbers, null and other types. Strings containing
        /// "CONVERT(datetime", as SqlSelectSetList builds for dates, stay unquoted because they are
        /// SQL expressions, not literals.
        /// </summary>
        private static string GetSep(object o)
        {
            if (o is string)
            {
                string val = (string)o;
                if (val.Contains("CONVERT(datetime")) return "";
            }

            if (o is Guid || o is string || o is DateTime) return "'";
            return "";
        }
        /// <summary>
        /// Combines the AND conditions (plain and column-to-column) with the OR conditions. Both
        /// present give "(and) AND (or)", only one gives it in parentheses, and none gives an empty
        /// string. For AND a=1 and OR b=2, b=3, the text "( [a] = 1) AND ( [b] = 2 OR  [b] = 3)"
        /// becomes "WHERE ([a] = 1) AND ( [b] = 2 OR [b] = 3)" after the two clean-up steps below.
        /// </summary>
        private static string GetWhere(SqlSelect sqlSelect)
        {
            // WHERE (A=B OR B=C)
            // OR (A=B AND B=C) OR A=B

            string whereValueColumnNameCmdOr = GetCmdOr(sqlSelect);

            // (A=B AND C=SS);
            string whereValueColumnNameCmdAnd = "";

            string cmdAnd = GetCmdAnd(sqlSelect);

            if (!string.IsNullOrEmpty(cmdAnd))
            {
                whereValueColumnNameCmdAnd = string.Format("({0})", cmdAnd);
            }

            string whereValueColumnName = "";
            if (!string.IsNullOrEmpty(whereValueColumnNameCmdOr))
            {
                if (!string.IsNullOrEmpty(whereValueColumnNameCmdAnd))
                {
                    whereValueColumnName = string.Format("{0} AND ({1})", whereValueColumnNameCmdAnd, whereValueColumnNameCmdOr);
                }
                else
                {

                    whereValueColumnName = string.Format("({0})", whereValueColumnNameCmdOr);
                }
            }
            else whereValueColumnName = whereValueColumnNameCmdAnd;

            // where

            if (string.IsNullOrEmpty(whereValueColumnName)) return "";
            // remove already have
            if (whereValueColumnName.Length > 2)
            {
                // Only the opening "( " is tightened; inner ones, such as the one opening the OR
                // group, stay.
                if (whereValueColumnName.Substring(0, 2) == "( ")
                {
                    whereValueColumnName = "(" + whereValueColumnName.Substring(2, whereValueColumnName.Length - 2);
                }
            }

            whereValueColumnName = whereValueColumnName.Replace("  ", " ");

            string where = string.Format("WHERE {0}", whereValueColumnName);
            return where;
        }
    }
}
