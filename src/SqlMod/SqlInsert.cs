/*
 * Turns objects and expression-captured values into SQL Server INSERT statements, then either runs
 * them or queues them. Column metadata for the target table is read from sys.columns into
 * sqlSelect._listColumn. It is used to match property names and to drop identity columns. Each
 * object's values become ColumnNameData entries in sqlSelect.ListInsert, tagged with a Guid per
 * object. InsertIntoTableCmdExe flushes the pending object lists into ListInsert, regroups the
 * entries into rows, checks that every row has the same column count, and executes them in batches
 * of up to 400 rows. InsertIntoTableCmd instead slices ListInsert by column count and appends the
 * statements to sqlSelect.ListCmd without executing them.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace refSql.SqlMod
{
    /// <summary>
    /// Holds only static helpers; all state lives on the SqlSelect passed in, so calls on the same
    /// SqlSelect share its column cache, ListInsert, ListCmd and ErrorStr.
    /// </summary>
    internal sealed class SqlInsert
    {
        /// <summary>
        /// Adds one row per element of listt to sqlSelect.ListInsert. Column metadata is loaded
        /// from tableName only when none is cached yet, so a cache already filled for another table
        /// is reused as it is. Properties are read by reflection on each element's runtime type,
        /// not on T.
        /// </summary>
        public static void AddCmdInsert<T>(List<T> listt, SqlSelect sqlSelect, string tableName)
        {
            if (sqlSelect._listColumn.Count == 0)
            {
                // Without a table name the metadata cannot be fetched, so the call logs and adds
                // nothing.
                if (string.IsNullOrEmpty(tableName))
                {
                    sqlSelect.CreateLog(new System.Exception("string.IsNullOrEmpty(tableName)"), new StackFrame());
                    return;
                }
                SetColumnsData(tableName, sqlSelect);
            }
            // SetColumnsData may have failed, or the table may not exist and return no rows;
            // either way no property could be matched, so the call logs and stops.
            if (sqlSelect._listColumn.Count == 0)
            {
                sqlSelect.CreateLog(new System.Exception("sqlSelect._listColumn.Count == 0"), new StackFrame());
                return;
            }
            foreach (var t in listt)
            {
                var type = t.GetType();
                var listProperty = new List<PropertyInfo>(type.GetProperties());
                // A single Guid per object ties its values together so GetListRowData can rebuild
                // the rows later.
                var rowGuid = System.Guid.NewGuid();

                foreach (var item in listProperty)
                {
                    string columnName = item.Name;
                    var val = item.GetValue(t, null);
                    // The match ignores case; the stored column name is trimmed but the property
                    // name is not.
                    var sqlColumnItem = sqlSelect._listColumn.FirstOrDefault(x => x.name.Trim().ToLower() == columnName.ToLower());
                    if (sqlColumnItem == null)
                    {
                        continue;
                    }
                    // Identity columns are filled by the server, so their values are never put
                    // into the insert.
                    if (sqlColumnItem.is_identity == true)
                        continue;

                    // The entry carries the property's spelling of the name, not the column's
                    // stored spelling.
                    SqlSelectSetList.SetCommon(columnName, val, "=", sqlSelect.ListInsert, rowGuid);
                }
            };
        }

        /// <summary>
        /// The overloads for two to nine expressions split their arguments into pairs for the
        /// two-expression form and send an odd last one to the single form. Values therefore reach
        /// ListInsert in argument order.
        /// </summary>
        public static void AddCmdInsert<T, T2, T3, T4, T5, T6, T7, T8, T9>(
            System.Linq.Expressions.Expression<System.Func<T>> expr,
            System.Linq.Expressions.Expression<System.Func<T2>> expr2,
            System.Linq.Expressions.Expression<System.Func<T3>> expr3,
            System.Linq.Expressions.Expression<System.Func<T4>> expr4,
            System.Linq.Expressions.Expression<System.Func<T5>> expr5,
            System.Linq.Expressions.Expression<System.Func<T6>> expr6,
            System.Linq.Expressions.Expression<System.Func<T7>> expr7,
            System.Linq.Expressions.Expression<System.Func<T8>> expr8,
            System.Linq.Expressions.Expression<System.Func<T9>> expr9,
            SqlSelect sqlSelect)
        {
            AddCmdInsert<T, T2>(expr, expr2, sqlSelect);
            AddCmdInsert<T3, T4>(expr3, expr4, sqlSelect);
            AddCmdInsert<T5, T6>(expr5, expr6, sqlSelect);
            AddCmdInsert<T7, T8>(expr7, expr8, sqlSelect);
            AddCmdInsert<T9>(expr9, sqlSelect);
        }

        public static void AddCmdInsert<T, T2, T3, T4, T5, T6, T7, T8>(
            System.Linq.Expressions.Expression<System.Func<T>> expr,
            System.Linq.Expressions.Expression<System.Func<T2>> expr2,
            System.Linq.Expressions.Expression<System.Func<T3>> expr3,
            System.Linq.Expressions.Expression<System.Func<T4>> expr4,
            System.Linq.Expressions.Expression<System.Func<T5>> expr5,
            System.Linq.Expressions.Expression<System.Func<T6>> expr6,
            System.Linq.Expressions.Expression<System.Func<T7>> expr7,
            System.Linq.Expressions.Expression<System.Func<T8>> expr8,
            SqlSelect sqlSelect)
        {
            AddCmdInsert<T, T2>(expr, expr2, sqlSelect);
            AddCmdInsert<T3, T4>(expr3, expr4, sqlSelect);
            AddCmdInsert<T5, T6>(expr5, expr6, sqlSelect);
            AddCmdInsert<T7, T8>(expr7, expr8, sqlSelect);
        }

        public static void AddCmdInsert<T, T2, T3, T4, T5, T6, T7>(
            System.Linq.Expressions.Expression<System.Func<T>> expr,
            System.Linq.Expressions.Expression<System.Func<T2>> expr2,
            System.Linq.Expressions.Expression<System.Func<T3>> expr3,
            System.Linq.Expressions.Expression<System.Func<T4>> expr4,
            System.Linq.Expressions.Expression<System.Func<T5>> expr5,
            System.Linq.Expressions.Expression<System.Func<T6>> expr6,
            System.Linq.Expressions.Expression<System.Func<T7>> expr7,
            SqlSelect sqlSelect)
        {
            AddCmdInsert<T, T2>(expr, expr2, sqlSelect);
            AddCmdInsert<T3, T4>(expr3, expr4, sqlSelect);
            AddCmdInsert<T5, T6>(expr5, expr6, sqlSelect);
            AddCmdInsert<T7>(expr7, sqlSelect);
        }

        public static void AddCmdInsert<T, T2, T3, T4, T5, T6>(
            System.Linq.Expressions.Expression<System.Func<T>> expr,
            System.Linq.Expressions.Expression<System.Func<T2>> expr2,
            System.Linq.Expressions.Expression<System.Func<T3>> expr3,
            System.Linq.Expressions.Expression<System.Func<T4>> expr4,
            System.Linq.Expressions.Expression<System.Func<T5>> expr5,
            System.Linq.Expressions.Expression<System.Func<T6>> expr6,
            SqlSelect sqlSelect)
        {
            AddCmdInsert<T, T2>(expr, expr2, sqlSelect);
            AddCmdInsert<T3, T4>(expr3, expr4, sqlSelect);
            AddCmdInsert<T5, T6>(expr5, expr6, sqlSelect);
        }

        public static void AddCmdInsert<T, T2, T3, T4, T5>(
            System.Linq.Expressions.Expression<System.Func<T>> expr,
            System.Linq.Expressions.Expression<System.Func<T2>> expr2,
            System.Linq.Expressions.Expression<System.Func<T3>> expr3,
            System.Linq.Expressions.Expression<System.Func<T4>> expr4,
            System.Linq.Expressions.Expression<System.Func<T5>> expr5,
            SqlSelect sqlSelect)
        {
            AddCmdInsert<T, T2>(expr, expr2, sqlSelect);
            AddCmdInsert<T3, T4>(expr3, expr4, sqlSelect);
            AddCmdInsert<T5>(expr5, sqlSelect);
        }

        public static void AddCmdInsert<T, T2, T3, T4>(
            System.Linq.Expressions.Expression<System.Func<T>> expr,
            System.Linq.Expressions.Expression<System.Func<T2>> expr2,
            System.Linq.Expressions.Expression<System.Func<T3>> expr3,
            System.Linq.Expressions.Expression<System.Func<T4>> expr4,
            SqlSelect sqlSelect)
        {
            AddCmdInsert<T, T2>(expr, expr2, sqlSelect);
            AddCmdInsert<T3, T4>(expr3, expr4, sqlSelect);
        }

        public static void AddCmdInsert<T, T2, T3>(
            System.Linq.Expressions.Expression<System.Func<T>> expr,
            System.Linq.Expressions.Expression<System.Func<T2>> expr2,
            System.Linq.Expressions.Expression<System.Func<T3>> expr3,
            SqlSelect sqlSelect)
        {
            AddCmdInsert<T, T2>(expr, expr2, sqlSelect);
            AddCmdInsert<T3>(expr3, sqlSelect);
        }

        public static void AddCmdInsert<T, T2>(
            System.Linq.Expressions.Expression<System.Func<T>> expr,
            System.Linq.Expressions.Expression<System.Func<T2>> expr2,
            SqlSelect sqlSelect)
        {
            AddCmdInsert<T>(expr, sqlSelect);
            AddCmdInsert<T2>(expr2, sqlSelect);
        }

        /// <summary>
        /// Turns the values captured by one expression into ListInsert entries. Unlike the list
        /// form, it passes no row Guid and does not consult the column metadata, so identity
        /// columns are not filtered here.
        /// </summary>
        public static void AddCmdInsert<T>(
            System.Linq.Expressions.Expression<System.Func<T>> expr,
            SqlSelect sqlSelect)
        {
            var listParamValue = SqlSelectParamValue.GetListParamValue<T>(expr);

            foreach (ParamVal item in listParamValue)
            {
                // Param names shorter than two characters never reach ListInsert.
                if (item.Param.Length < 2)
                {
                    continue;
                }
                SqlSelectSetList.SetCommon(item.Param, item.Value, "=", sqlSelect.ListInsert);
            }
        }


        /// <summary>
        /// Groups the flat list into one RowData for each distinct RowGuid. Each Where pass rescans
        /// the whole list, so the work grows with rows times entries. Example: entries tagged A, A,
        /// B, B give two RowData of two entries each, in their original order.
        /// </summary>
        public static List<RowData> GetListRowData(List<ColumnNameData> list)
        {
            List<RowData> result = new List<RowData>();

            List<System.Guid> listGuid = list.Select(x => x.RowGuid).Distinct().ToList();

            foreach (var item in listGuid)
            {
                List<ColumnNameData> listRow = list.Where(x => x.RowGuid == item).ToList();
                result.Add(new RowData() { RowGuid = item, ListColumn = listRow });
            }
            return result;
        }

        /// <summary>
        /// Returns "ListRowData err" as soon as a row's column count differs from the row before
        /// it, and otherwise returns an empty string. An empty or single-row list always passes.
        /// Example: counts 3, 3, 2 fail at the third row.
        /// </summary>
        public static string GetErrCountListRowData(List<RowData> list)
        {
            int previousCount = -1;

            foreach (var item in list)
            {
                int count = item.ListColumn.Count;
                if (previousCount != -1 && previousCount != count)
                {
                    return "ListRowData err";
                }
                previousCount = count;
            }
            return "";
        }

        /// <summary>
        /// Builds the INSERT for one batch into sqlSelect.Cmd and executes it. It returns
        /// sqlSelect.ErrorStr when that is set after either step. An empty batch returns an empty
        /// string without touching the database.
        /// </summary>
        private static string InsertIntoExe(SqlSelect sqlSelect, List<ColumnNameData> list, string tableName)
        {
            if (list.Count == 0)
                return "";
            SqlValidColumn.ValidList(sqlSelect, list);

            InsertIntoTableCmd(tableName, list, sqlSelect);
            if (!string.IsNullOrEmpty(sqlSelect.ErrorStr))
                return sqlSelect.ErrorStr;

            SqlUsing.Exe(sqlSelect, sqlSelect.Cmd, true);
            if (!string.IsNullOrEmpty(sqlSelect.ErrorStr))
                return sqlSelect.ErrorStr;
            return "";
        }

        /// <summary>
        /// Flushes both pending object lists into ListInsert and executes the inserts directly. The
        /// row-count check runs before anything is sent, so a mismatch inserts nothing. A failing
        /// batch stops the batches after it, but batches already executed stay in the table.
        /// </summary>
        public static void InsertIntoTableCmdExe(string tableName, SqlSelect sqlSelect)
        {
            if (string.IsNullOrEmpty(tableName))
                return;

            // _listAddCmdInsert is replaced with a new empty list even when the call logged an
            // error, so its objects are not flushed a second time.
            AddCmdInsert(sqlSelect._listAddCmdInsert, sqlSelect, tableName);
            sqlSelect._listAddCmdInsert = new List<object>();
            if (!string.IsNullOrEmpty(sqlSelect.ErrorStr))
                return;

            if (sqlSelect.ListObjectInsertTemp.Count > 0)
            {
                AddCmdInsert(sqlSelect.ListObjectInsertTemp, sqlSelect, tableName);
                sqlSelect.ListObjectInsertTemp = new List<object>();
            }

            List<RowData> listRowData = GetListRowData(sqlSelect.ListInsert);
            string errRowData = GetErrCountListRowData(listRowData);
            if (!string.IsNullOrEmpty(errRowData))
            {
                sqlSelect.CreateLog(new System.Exception(errRowData), new StackFrame());
                return;
            }

            int rowCount = listRowData.Count;
            const int rowsPerBatch = 400;
            // Up to 400 rows go out as a single statement.
            if (rowCount <= rowsPerBatch)
            {
                var allColumns = new List<ColumnNameData>();
                foreach (var item in listRowData)
                {
                    allColumns.AddRange(item.ListColumn);
                }
                var err = InsertIntoExe(sqlSelect, allColumns, tableName);
                if (!string.IsNullOrEmpty(err))
                    return;
                return;
            }

            // Example: 1000 rows give two full batches (rows 0-399 and 400-799) and a remainder of
            // 200 rows (800-999).
            int batchCount = rowCount / rowsPerBatch;
            int remainder = rowCount % rowsPerBatch;
            string errs = "";

            var batch = new List<ColumnNameData>();
            for (int i = 0; i < batchCount; i++)
            {
                int start = i * rowsPerBatch;
                int end = start + rowsPerBatch;
                batch = new List<ColumnNameData>();
                for (int j = start; j < end; j++)
                {
                    batch.AddRange(listRowData[j].ListColumn);
                }
                errs = InsertIntoExe(sqlSelect, batch, tableName);
                if (!string.IsNullOrEmpty(errs))
                    return;
            }

            // When rowCount is an exact multiple of 400, this remainder batch is empty and
            // InsertIntoExe returns at once.
            batch = new List<ColumnNameData>();
            for (int i = batchCount * rowsPerBatch; i < batchCount * rowsPerBatch + remainder; i++)
            {
                batch.AddRange(listRowData[i].ListColumn);
            }
            errs = InsertIntoExe(sqlSelect, batch, tableName);
            if (!string.IsNullOrEmpty(errs))
                return;
        }

        /// <summary>
        /// Queues INSERT statements in sqlSelect.ListCmd instead of executing them. When ListInsert
        /// is empty, it first loads the metadata and flushes _listAddCmdInsert; that list is not
        /// cleared here.
        /// </summary>
        public static void InsertIntoTableCmd(string tableName, SqlSelect sqlSelect)
        {
            if (string.IsNullOrEmpty(tableName)) return;
            if (sqlSelect.ListInsert.Count == 0)
            {
                SetColumnsData(tableName, sqlSelect);
                AddCmdInsert(sqlSelect._listAddCmdInsert, sqlSelect, tableName);
            }
            List<string> listColumnName = new List<string>();
            // Column names are taken from the first row. The scan stops at the first name seen
            // twice, which marks the start of the second row, so every row must list its columns
            // in the same order. Identity columns are left out of the count.
            foreach (var columnNameData in sqlSelect.ListInsert)
            {
                if (listColumnName.All(x => x != columnNameData.ColumnName))
                {
                    if (sqlSelect._listColumn.Count == 0)
                    {
                        SetColumnsData(tableName, sqlSelect);
                    }
                    bool isIdentity = IsIdentityColumn(columnNameData.ColumnName, sqlSelect);
                    if (!isIdentity)
                        listColumnName.Add(columnNameData.ColumnName);
                }
                else
                {
                    break;
                }
            }

            if (listColumnName.Count == 0)
                return;

            int columnCount = listColumnName.Count;
            int rowCount = sqlSelect.ListInsert.Count / columnCount;

            // Up to 30 rows go into one statement; above that, each statement holds 1000 rows.
            // Example: 2500 rows give cmdCount 3, and the third slice is clipped to 500 rows'
            // worth of entries.
            int rowsPerCmd = rowCount;
            if (rowCount > 30)
                rowsPerCmd = 1000;

            int cmdCount = rowCount / rowsPerCmd;
            if ((rowCount % rowsPerCmd) != 0)
            {
                cmdCount++;
            }

            for (int i = 0; i < cmdCount; i++)
            {
                // Offsets count entries, not rows, hence the multiplication by columnCount.
                int start = i * rowsPerCmd * columnCount;
                int length = rowsPerCmd * columnCount;
                
                if (start + length > sqlSelect.ListInsert.Count)
                    length = sqlSelect.ListInsert.Count - start;
                List<ColumnNameData> listInsertPart = sqlSelect.ListInsert.GetRange(start, length);
                InsertIntoTableCmdList(tableName, listInsertPart, sqlSelect);
            }
        }

        /// <summary>
        /// Appends one INSERT INTO statement built from listInsert to sqlSelect.ListCmd, creating
        /// the list on first use. Nothing is added when the table name is empty or GetCmdInsertInto
        /// returns nothing.
        /// </summary>
        public static void InsertIntoTableCmdList(string tableName, List<ColumnNameData> listInsert, SqlSelect sqlSelect)
        {
            string strCmdInsertInto = "";
            if (string.IsNullOrEmpty(tableName)) return;

            string cmdInsertInto = SqlSelectCmd.GetCmdInsertInto(listInsert);
            if (string.IsNullOrEmpty(cmdInsertInto))
                return;

            strCmdInsertInto = string.Format("INSERT INTO  {0} {1}", tableName, cmdInsertInto);
            if (!string.IsNullOrEmpty(strCmdInsertInto))
            {
                if (sqlSelect.ListCmd == null)
                    sqlSelect.ListCmd = new List<string>();
                sqlSelect.ListCmd.Add(strCmdInsertInto);
            }
        }

        /// <summary>
        /// Builds the same statement shape as InsertIntoTableCmdList but stores it in sqlSelect.Cmd
        /// for InsertIntoExe. Cmd is cleared first so an early return leaves no statement from the
        /// previous batch.
        /// </summary>
        public static void InsertIntoTableCmd(string tableName, List<ColumnNameData> listInsert, SqlSelect sqlSelect)
        {
            sqlSelect.Cmd = "";
            if (string.IsNullOrEmpty(tableName)) return;
            string cmdInsertInto = SqlSelectCmd.GetCmdInsertInto(listInsert);
            if (string.IsNullOrEmpty(cmdInsertInto))
                return;
            sqlSelect.Cmd = string.Format("INSERT INTO  {0} {1}", tableName, cmdInsertInto);
        }

        /// <summary>
        /// Uses the type's simple name, with no namespace or schema, as the table name.
        /// </summary>
        public static void SetColumnsData<T>(SqlSelect sqlSelect)
        {
            string tableName = typeof(T).Name;
            SetColumnsData(tableName, sqlSelect);
        }

        /// <summary>
        /// Replaces _listColumn with the table's rows from sys.columns; an unknown table makes
        /// OBJECT_ID return NULL and yields no rows. Single quotes are doubled so the name stays
        /// inside the string literal, and null is treated as an empty name. On failure the message
        /// is appended to ErrorStr in brackets and logged, and _listColumn keeps its earlier
        /// contents.
        /// </summary>
        public static void SetColumnsData(string tableName, SqlSelect sqlSelect)
        {
            string cmd = string.Format("SELECT * FROM sys.columns WHERE [object_id] = OBJECT_ID('{0}')", (tableName ?? "").Replace("'", "''"));
            try
            {
                sqlSelect._listColumn = sqlSelect.GetListFromCmd<SysColumn>(cmd);
            }
            catch (System.Exception ex)
            {
                sqlSelect.ErrorStr += string.Format("[{0}]", ex.Message);
                LogException.AddLog(ex.Message, new StackFrame());
            }
        }

        /// <summary>
        /// Uses the same name match as AddCmdInsert. A name with no matching column counts as not
        /// identity, so it stays in the column list.
        /// </summary>
        private static bool IsIdentityColumn(string columnName, SqlSelect sqlSelect)
        {
            var sqlColumnItem = sqlSelect._listColumn.FirstOrDefault(x => x.name.Trim().ToLower() == columnName.ToLower());

            if (sqlColumnItem == null)
            {
                return false;
            }

            if (sqlColumnItem.is_identity == true)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Holds one rebuilt row: the ListInsert entries that share RowGuid, in the order they
    /// appeared.
    /// </summary>
    public class RowData
    {
        public List<ColumnNameData> ListColumn
        {
            get;
            set;
        }

        public System.Guid RowGuid
        {
            get;
            set;
        }

        public RowData()
        {
            Reflecting.ConstructorInitValWeb(this);
        }
    }
}
