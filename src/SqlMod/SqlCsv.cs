/*
 * Moves tabular data between SQL Server and CSV files. Export takes either a stored procedure,
 * when ProcedureName is set, or the SelectValue query, turns the result into a header-plus-rows
 * string grid and passes it to FileExport. Import copies a CSV without its header line to a
 * temporary file, creates an all-nvarchar table from the header if the table is missing,
 * optionally truncates an existing table, and bulk loads the temporary file. The SqlStorageProc is
 * created lazily and then reused, so parameters added through AddParamValue are the ones used by a
 * later export.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using refSql.FileCls;
using System.Linq;
using System.Data.SqlClient;
using System.Text;

namespace refSql.SqlMod
{
    /// <summary>
    /// Pairs a result column's ordinal with the property it fills, so GetList resolves names once
    /// per table and then reads cells by index.
    /// </summary>
    public class PropIndex
    {
        int _index;
        PropertyInfo _propInfo;
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }
        public PropertyInfo PropInfo
        {
            get { return _propInfo; }
            set { _propInfo = value; }
        }
    }
    public class SqlCsv
    {
        /// <summary>
        /// Built with the ProcedureName current at its first use and reused afterwards, so later
        /// changes to ProcedureName do not reach it.
        /// </summary>
        public SqlStorageProc SqlStoreProc;
        public string ConnectionStr = "";
        public string ProcedureName = "";
        public string SelectValue = "";
        public List<string> ListError = new List<string>();
        public string Error = "";
        public SqlCsv(string connectionStr)
        {
            ConnectionStr = connectionStr;
        }
        //==========================================
        public void AddParamValue(string param, string value)
        {
            // ProcedureName has to be set before the first call, because that call fixes the
            // procedure the stored object will run.
            if (SqlStoreProc == null)
                SqlStoreProc = new SqlStorageProc(ConnectionStr, ProcedureName);

            SqlStoreProc.AddParamValue(param, value);
        }
        public void ExportToCsv()
        {
            ExportToCsv("", "", "");
        }
        public void ExportToCsv(string pathFolder, string fileName, string decimalSeparator)
        {
            string[,] arr = new string[0,0];
            // A non-empty ProcedureName takes precedence, and SelectValue is then ignored.
            if(!string.IsNullOrEmpty(ProcedureName))
            {
                if (SqlStoreProc == null)
                    SqlStoreProc = new SqlStorageProc(ConnectionStr, ProcedureName);

                arr = SqlStoreProc.GetArrStr();
            }
            else
            {
                SqlSelect sqlSel = new SqlSelect(ConnectionStr);
                arr = sqlSel.GetArrStr(SelectValue);
            }
            FileExport fileExport = new FileExport();
            fileExport.ExportToCsv(arr, pathFolder, fileName, decimalSeparator);
        }
        public void InsertToTableNoFirstRow (string pathFileFrom, string tableName, bool isTrucate)
        {
            if (!System.IO.File.Exists(pathFileFrom))
            {
                LogException.AddLog(() => pathFileFrom, new System.Diagnostics.StackFrame());
                return;
            }
            // ReadLines streams the file just to count it; an empty or header-only file stops here
            // with Error set, while a missing file above is only logged and leaves Error
            // unchanged.
            int lineCount = System.IO.File.ReadLines(pathFileFrom).Count();
            if (lineCount <= 1)
            {
                Error = "lineCount <= 1";
                LogException.AddLog("lineCount <= 1", new System.Diagnostics.StackFrame());
                return;
            }
            string outFileName = @"tempOut.txt";
            // The header line is dropped because the bulk load has no header option; the same
            // encoding is used for reading and writing.
            string[] lines = System.IO.File.ReadAllLines(pathFileFrom, System.Text.Encoding.Default).Skip(1).ToArray();
            // Written into the base directory, where the bulk load reads it from.
            string pathFolder = AppDomain.CurrentDomain.BaseDirectory;
            string pathOut = (pathFolder + outFileName);
            System.IO.File.WriteAllLines(pathOut, lines, System.Text.Encoding.Default);
            
            // The original file is passed because the column names come from its header; this must
            // run before the insert so the bulk load has a target table.
            CreateTable(tableName, pathFileFrom);

            InsertIntoTable(pathOut, tableName, isTrucate);
        }
        void InsertIntoTable(string pathFileFrom, string tableName, bool isTrucate)
        {
            // Only a null check result stops the load; a false result still goes on to the bulk
            // insert.
            bool? isTableExists = SqlCommon.IsTableExists(tableName, ConnectionStr);
            if (isTableExists == null) return;
            SqlSelect sqlSel = new SqlSelect(ConnectionStr);
            // Truncation happens only for a table that already existed, so a table just created
            // from the header is not touched.
            if (isTrucate == true && isTableExists == true)
            {
                string exp = string.Format("truncate table {0}", QuoteName(tableName));
                sqlSel.Exe(exp);
            }
            // The path is read by the SQL Server process, so it must be reachable from the server.
            // Fields are split on commas only, so quoted fields containing commas split apart; rows
            // end with the line break the temp file was written with.
            string exp2 = "BULK INSERT " + QuoteName(tableName) + " FROM '" + (pathFileFrom ?? "").Replace("'", "''") + "' WITH (FIELDTERMINATOR = ',', ROWTERMINATOR = '" + Environment.NewLine + "', CODEPAGE = 'ACP')";
            sqlSel.Exe(exp2);
        }
        private static string QuoteName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        void CreateTable(string tableName, string pathFileFrom)
        {
            bool? isTableExists = SqlCommon.IsTableExists(tableName, ConnectionStr);
            if(isTableExists != null && isTableExists == false)
            {
                List<List<string>> listWords = FileImport.GetListWordsFromCsv(pathFileFrom, true);
                // A header plus at least one data row is required; otherwise no table is created.
                if (listWords.Count <= 1) return;
                List<string> listHead = listWords[0];
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("CREATE TABLE [dbo].{0}(", QuoteName(tableName)));
                foreach (string s in listHead)
                {
                    // Every header becomes a nullable nvarchar(500) column, so all imported values
                    // are stored as text whatever they look like.
                    sb.Append(string.Format("[{0}] [nvarchar](500) NULL, ", (s ?? "").Replace("]", "]]")));
                }
                sb.Append(")");
                string sql = sb.ToString();
                SqlSelect sqlSel = new SqlSelect(ConnectionStr);
                sqlSel.Exe(sql);
            }
        }
        //=========================
    }
}
