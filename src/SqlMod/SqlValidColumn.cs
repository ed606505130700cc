using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.SqlClient;

namespace refSql.SqlMod
{
    /// <summary>
    /// SqlValidColumn
    /// </summary>
    class SqlValidColumn
    {
        /// <summary>
        /// Valida ColumnNameData na tabela selecionada.
        /// </summary>
        /// <param name="sqlSelect"></param>
        /// <param name="columnNameData"></param>
        public static void ValidColumnNameData(SqlSelect sqlSelect, ColumnNameData columnNameData)
        {
            // Names are matched case-insensitively and brackets are stripped, so "[Name]" and
            // "name" find the same column.
            SysColumn col = sqlSelect._listColumn.FirstOrDefault(x => x.name.ToLower() == columnNameData.ColumnName.ToLower().Replace("[", "").Replace("]", ""));

            if (col != null)
            {
                // ifType nvarchar
                if (col.user_type_id == 231)
                {
                    // max_length is in bytes and nvarchar uses two bytes per character, so 100
                    // bytes allows 50 characters. A value of -1 (max) halves to 0 and skips
                    // truncation.
                    int maxLength = col.max_length / 2;
                    if (maxLength > 0 && columnNameData.ColumnData != null)
                    {
                        // Text longer than the column is cut to fit, not rejected; a null value
                        // passes as it is. The text is measured and cut with its quotes single,
                        // so a cut never splits a doubled quote.
                        string str = columnNameData.ColumnData.ToString().Replace("''", "'");
                        if (str.Length > maxLength)
                            columnNameData.ColumnData = str.Substring(0, maxLength).Replace("'", "''");
                    }
                }
                // ifType decimal
                else if (col.user_type_id == 106)
                {
                    // A null decimal becomes "NULL" when the column allows nulls, otherwise "0",
                    // each formatted to the column's precision and scale.
                    if (columnNameData.ColumnData == null)
                    {
                        if (col.is_nullable)
                        {
                            columnNameData.ColumnData = StringMod.GetStrWithPrecisionScale("NULL", col.precision, col.scale);
                        }
                        else
                        {
                            columnNameData.ColumnData = StringMod.GetStrWithPrecisionScale("0", col.precision, col.scale);
                        }
                    }
                    else
                    {
                        columnNameData.ColumnData = StringMod.GetStrWithPrecisionScale(columnNameData.ColumnData.ToString(), col.precision, col.scale);
                    }
                }
                // ifType int
                else if (col.user_type_id == 56 && columnNameData.ColumnData != null)
                {
                    string str = columnNameData.ColumnData.ToString();

                    // -1 is the parse-failure marker, so a real "-1" is checked separately to tell
                    // it apart from bad input.
                    int num = Parsing.GetIntFromString(str, -1);

                    if (num == -1 && str.Trim() != "-1")
                    {
                        // On failure only ErrorStr is set and ColumnData stays unchanged; callers
                        // must check ErrorStr.
                        sqlSelect.ErrorStr = "Column [" + columnNameData.ColumnName + "] Is Type 'int', value is: '" + str + "'";
                    }
                    else
                    {
                        columnNameData.ColumnData = num.ToString();
                    }
                }
            }
            else
            {
                sqlSelect.ErrorStr = "Column [" + columnNameData.ColumnName + "] Does Not Exist";
            }
        }

        /// <summary>
        /// List<ColumnNameData>, validaçĂo em todas as colunas
        /// </summary>
        /// <param name="sqlSelect"></param>
        /// <param name="list"></param>
        public static void ValidList(SqlSelect sqlSelect, List<ColumnNameData> list)
        {
            // Each column overwrites ErrorStr, so only the last error in the list remains.
            foreach (ColumnNameData columnNameData in list)
            {
                ValidColumnNameData(sqlSelect, columnNameData);
            }
        }
    }
}
