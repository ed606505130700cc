/*
 * Runs small administrative statements against SQL Server and maps query results into typed lists
 * or string grids. Each helper builds a fresh SqlSelect from the connection string it is given, so
 * calls share no connection or state. The existence checks return the nullable bool read by
 * SqlSelect.GetBool, and CreateDb acts only on a definite false, so a null or true result leaves
 * the server untouched. The two GetList overloads share one algorithm: result columns are matched
 * to T's properties once, then each row becomes a new T filled through Reflecting.
 */
using System.Data.SqlClient;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System;
using System.Reflection;

namespace refSql.SqlMod
{
    public class SqlCommon
    {
        public static void TruncateTable(string tableName, string connectionStr)
        {
            SqlSelect sqlSel = new SqlSelect(connectionStr);
            // The name goes through QuoteName so that a closing bracket inside it cannot end the
            // bracketed identifier early.
            string exp = string.Format("truncate table {0}", QuoteName(tableName));
            sqlSel.Exe(exp);
        }
        private static string QuoteName(string name)
        {
            // Doubles each closing bracket and wraps the whole name in brackets, so a]b becomes
            // [a]]b]; a null name is treated as an empty one.
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }
        public static void CreateDb(string dbName, string connectionStr)
        {
            bool? isDbExists = IsDbExists(dbName, connectionStr);
            // Only a definite false creates the database; a null result is treated like true and
            // nothing runs.
            if (isDbExists != null && isDbExists == false)
            {
                string exp = string.Format("CREATE DATABASE {0};", QuoteName(dbName));
                SqlSelect sqlSel = new SqlSelect(connectionStr);
                sqlSel.Exe(exp);
            }
        }
        public static bool? IsDbExists(string dbName, string connectionStr)
        {
            SqlSelect sqlSel = new SqlSelect(connectionStr);
            // The name sits inside a string literal rather than an identifier, so single quotes
            // are doubled instead of brackets; db_id yields NULL for an unknown name, the CASE
            // turns that into 0, and the single bit comes back through GetBool.
            string exp = string.Format("DECLARE @val bit=case when db_id('{0}') is not null then 1 else 0 end; select @val", (dbName ?? "").Replace("'", "''"));
            bool? isDbExists = sqlSel.GetBool(exp);
            return isDbExists;
        }
        public static void CreateTable(string tableName, string connectionStr)
        {
            bool? isTableExist = IsTableExists(tableName, connectionStr);
            if (isTableExist != null && isTableExist == false)
            {
            }
        }
        public static bool? IsTableExists(string tableName, string connectionStr)
        {
            SqlSelect sqlSel = new SqlSelect(connectionStr);
            // Only the dbo schema is checked, so a table with the same name under another schema
            // reports false.
            string exp = string.Format(@"DECLARE @val bit=case when EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND  TABLE_NAME = '{0}') then 1 else 0 end; select @val", (tableName ?? "").Replace("'", "''"));
            bool? isTableExists = sqlSel.GetBool(exp);
            return isTableExists;
        }
        /// <summary>
        /// Fill runs the adapter's select command and loads the rows into a table named
        /// result_name, which is read back by that name. T needs a public parameterless
        /// constructor, because each row is created with Activator.CreateInstance.
        /// </summary>
        public static List<T> GetList<T> (SqlDataAdapter da, bool isNullSet = false)
        {
            DataSet ds = new DataSet();
            da.Fill(ds, "result_name");

            DataTable dt = ds.Tables["result_name"];

            // Column names are collected once so that matching to properties happens per table,
            // not per row.
            List<string> listColumn = dt.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToList();
            //====================================
            List<T> listCls = new List<T>();

            var props = Reflecting.GetProps<T>();
            List<PropIndex> propIndex = new List<PropIndex>();
            for (int i = 0; i < listColumn.Count; i++)
            {
                var prop = listColumn[i];
                // Matching ignores case, so a column ORDER_ID fills a property Order_Id. Columns
                // without a property are skipped, and properties without a column keep their
                // constructor values. If two columns match one property, both are kept in column
                // order, so the later column's value is the one that remains.
                var pr = props.FirstOrDefault(x => x.Name.ToLower() == prop.ToLower());
                if (pr != null)
                {
                    propIndex.Add(new PropIndex() { Index = i, PropInfo = pr });
                }
            }

            T cls;
            object val;
            PropertyInfo prop2;
            foreach(DataRow row in dt.Rows)
            {
                cls = (T)Activator.CreateInstance(typeof(T));
                foreach(var x in propIndex)
                {
                    val = row[x.Index];
                    prop2 = x.PropInfo;

                    // Conversion from the cell's value to the property type is left to
                    // Reflecting.SetPropValueParsingObj; the null handling below runs after it.
                    Reflecting.SetPropValueParsingObj<T>(cls, prop2.Name, val, prop2);
                    
                    // With isNullSet, a SQL NULL cell overwrites whatever the conversion step
                    // wrote with null.
                    if (isNullSet == true)
                    {
                        if (val != null)
                        {
                            // SQL NULL arrives from DataRow as DBNull.Value rather than null, so
                            // the type name is what identifies it.
                            string str = val.GetType().Name;
                            if(str == "DBNull")
                            {
                                prop2.SetValue(cls, null);
                            }
                        }
                    }
                }
                
                listCls.Add(cls);
            }
            //====================================
            return listCls;
        }
        /// <summary>
        /// Same mapping as the adapter overload, but over a table the caller has already loaded.
        /// </summary>
        public static List<T> GetList<T>(DataTable dt, bool isNullSet = false)
        {
            List<string> listColumn = dt.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToList();
            //====================================
            List<T> listCls = new List<T>();

            var props = Reflecting.GetProps<T>();
            List<PropIndex> propIndex = new List<PropIndex>();
            for (int i = 0; i < listColumn.Count; i++)
            {
                var prop = listColumn[i];
                var pr = props.FirstOrDefault(x => x.Name.ToLower() == prop.ToLower());
                if (pr != null)
                {
                    propIndex.Add(new PropIndex() { Index = i, PropInfo = pr });
                }
            }

            T cls;
            object val;
            PropertyInfo prop2;
            foreach (DataRow row in dt.Rows)
            {
                cls = (T)Activator.CreateInstance(typeof(T));
                foreach (var x in propIndex)
                {
                    val = row[x.Index];
                    prop2 = x.PropInfo;

                    Reflecting.SetPropValueParsingObj<T>(cls, prop2.Name, val, prop2);

                    if (isNullSet == true)
                    {
                        if (val != null)
                        {
                            string str = val.GetType().Name;
                            if (str == "DBNull")
                            {
                                prop2.SetValue(cls, null);
                            }
                        }
                    }
                }

                listCls.Add(cls);
            }
            //====================================
            return listCls;
        }
        /// <summary>
        /// Returns a grid whose row 0 holds the column names and whose rows 1 onward hold the data,
        /// so 3 result rows with 2 columns give a 4 by 2 array.
        /// </summary>
        public static string[,] GetArrStr (SqlDataAdapter da)
        {
            DataSet ds = new DataSet();
            da.Fill(ds, "result_name");

            DataTable dt = ds.Tables["result_name"];

            int rowCount = dt.Rows.Count;
            int columnCount = dt.Columns.Count;
            // One extra row is allocated for the header, which is why data row j is written to
            // index j + 1.
            string[,] arr = new string[rowCount+1, columnCount];
            int j = 0;
            while (j < dt.Columns.Count)
            {
                arr[0, j] = dt.Columns[j].ColumnName;
                j++;
            }
            //=====================================

            for (j = 0; j < rowCount; j++)
            {
                DataRow row = dt.Rows[j];
                for (int i = 0; i < columnCount; i++)
                {
                    object val = row[i];
                    // Binary cells are skipped and their slots stay null; every other value is
                    // turned into text with ToString.
                    if (val is byte[])
                        continue;

                    arr[j + 1, i] = val.ToString();
                }
            }
            return arr;
        }
    }
}
