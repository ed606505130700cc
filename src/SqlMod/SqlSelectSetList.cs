/*
 * Converts a column, a comparison sign and a value into ColumnNameData entries appended to a where
 * list, in the forms SqlSelectCmd.GetWhereVal and GetSep expect. Strings get their apostrophes
 * doubled, dates become CONVERT(datetime, ..., 121) expressions and floating values get a dot as
 * decimal separator. Booleans become 1 or 0, and lists expand into one entry per element. Nothing
 * is added when the column name is empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace refSql.SqlMod
{   
    public sealed class SqlSelectSetList
    {
        /// <summary>
        /// Adds an entry with no value and the sign "IS", which GetWhereVal renders as " [a] IS
        /// NULL".
        /// </summary>
        public static void SetCommonNull(string columnName, List<ColumnNameData> listWhere)
        {
            if (string.IsNullOrEmpty(columnName)) return;

            listWhere.Add(new ColumnNameData
            {
                ColumnName = columnName,
                ColumnData = null,
                Sign = "IS"
            });
        }

        /// <summary>
        /// Adds the entry only when columnData is null; any non-null value adds nothing.
        /// </summary>
        public static void SetCommonNull(string columnName, object columnData, string sign, List<ColumnNameData> listWhere)
        {
            if (string.IsNullOrEmpty(columnName)) return;
            if (columnData == null)
            {
                listWhere.Add(new ColumnNameData
                {
                    ColumnName = columnName,
                    ColumnData = null,
                    Sign = sign
                });                
            }
           
        }
        /// <summary>
        /// Stores a column-to-column comparison. The second name has its apostrophes doubled and
        /// its brackets removed, then is re-bracketed, so "[b]" and "b" both become "[b]". It is
        /// kept as a string, which GetSep quotes, so it reads as a column only after GetCmdAnd
        /// strips apostrophes from the ListWhereAndField part.
        /// </summary>
        public static void SetCommonField(string columnName, string columnName2, string sign, List<ColumnNameData> listWhere)
        {
            if (string.IsNullOrEmpty(columnName) || string.IsNullOrEmpty(columnName2)) return;
            string columnName2New = columnName2.Replace("'", "''");

            columnName2New = columnName2New.Replace("[", "").Replace("]", "");
            columnName2New = "[" + columnName2New + "]";
            listWhere.Add(new ColumnNameData
            {
                ColumnName = columnName,
                ColumnData = columnName2New,
                Sign = sign
            });
        }
        /// <summary>
        /// An empty sign or column adds nothing, and rowGuid is copied onto every entry made. A
        /// value matching none of the branches below adds nothing: for example a uint, a char, or a
        /// null with a sign other than IS NULL or IS NOT NULL.
        /// </summary>
        public static void SetCommon(string columnName, object columnData, string sign, List<ColumnNameData> listWhere, Guid rowGuid = default(Guid))
        {          
            if (string.IsNullOrEmpty(sign)) return;
            if (string.IsNullOrEmpty(columnName)) return;

            // isnull

            if (columnData == null)
            {
                // Trim lets padded signs such as " IS NULL " match, but the sign is stored
                // untrimmed.
                if (sign.Trim() == "IS NOT NULL" || sign.Trim() == "IS NULL")
                {
                    listWhere.Add(new ColumnNameData
                    {
                        ColumnName = columnName,
                        ColumnData = null,
                        Sign = sign,
                        RowGuid = rowGuid
                    });
                    return;
                }
            }

            if (columnData is DateTime)
            {
                // DateTime.MinValue falls before 1753, where SQL Server's datetime range starts,
                // so it is replaced by 1 January 1901 before formatting.
                if ((DateTime)columnData == default(DateTime)) columnData = new DateTime(1901, 1, 1);
            }



            // list
            
            if (columnData is List<int>)
            {
                // Each element becomes its own entry with the same sign, so {1, 2} with "=" in
                // ListWhereOr renders as " [a] = 1 OR  [a] = 2" before clean-up.
                List<int> listData = (List<int>)columnData;
                foreach (int i in listData)
                {
                    listWhere.Add(new ColumnNameData
                    {
                        ColumnName = columnName,
                        ColumnData = i,
                        Sign = sign,
                        RowGuid = rowGuid
                    });
                }
            }
            else if (columnData is List<string>)
            {
                List<string> listData = (List<string>)columnData;
                foreach (string i in listData)
                {
                    // Null elements stay null and render as a literal NULL through GetWhereVal.
                    listWhere.Add(new ColumnNameData
                    {
                        ColumnName = columnName,
                        ColumnData = i?.Replace("'", "''"),
                        Sign = sign,
                        RowGuid = rowGuid
                    });
                }
            }
            else if (columnData is List<Guid>)
            {
                List<Guid> listData = (List<Guid>)columnData;
                foreach (Guid i in listData)
                {
                    listWhere.Add(new ColumnNameData
                    {
                        ColumnName = columnName,
                        ColumnData = i,
                        Sign = sign,
                        RowGuid = rowGuid
                    });
                }
            }
            else if (columnData is List<DateTime>)
            {
                List<DateTime> listData = (List<DateTime>)columnData;
                foreach (DateTime i in listData)
                {
                    SetColumnDataDateTime(columnName, i, sign, listWhere, rowGuid);                   
                }
            }

            // id

            else if (columnData is Enum)
            {
                // Enums are stored by name, not number, and being strings they are quoted when
                // rendered.
                var columnDataConvert = columnData.ToString().Replace("'", "''");
                listWhere.Add(new ColumnNameData
                {
                    ColumnName = columnName,
                    ColumnData = columnDataConvert,
                    Sign = sign,
                    RowGuid = rowGuid
                });
            }
            else if (columnData is int || columnData is long || columnData is short || columnData is byte || columnData is Guid || columnData is string)
            {
                // Doubling apostrophes keeps a value like O'Brien inside its quotes as O''Brien.
                if (columnData is string)
                {
                    var columnDataConvert = ((String)columnData).Replace("'", "''");

                    listWhere.Add(new ColumnNameData
                    {
                        ColumnName = columnName,
                        ColumnData = columnDataConvert,
                        Sign = sign,
                        RowGuid = rowGuid
                    });
                }
                else listWhere.Add(new ColumnNameData
                {
                    ColumnName = columnName,
                    ColumnData = columnData,
                    Sign = sign,
                    RowGuid = rowGuid
                });
            }

            // date time

            else if (columnData is DateTime)
            {

                // 2014-01-13 00:00:00.000

                SetColumnDataDateTime(columnName, columnData, sign, listWhere, rowGuid);
            }

            else if (columnData is Double || columnData is decimal || columnData is float)
            {
                // The value's current-culture text has its commas turned into dots, so 3,5 under a
                // comma-decimal culture becomes "3.5". It is stored as a string and therefore
                // rendered quoted.
                var columnDataConvert = columnData.ToString().Replace(",", ".");
                listWhere.Add(new ColumnNameData
                {
                    ColumnName = columnName,
                    ColumnData = columnDataConvert,
                    Sign = sign,
                    RowGuid = rowGuid
                });
            }
            else if (columnData is bool)
            {
                // Booleans become the integers 1 or 0 and so are rendered unquoted.
                int val = 0;
                bool val2 = (bool)columnData;
                if (val2) val = 1;
                listWhere.Add(new ColumnNameData
                {
                    ColumnName = columnName,
                    ColumnData = val,
                    Sign = sign,
                    RowGuid = rowGuid
                });
            }
            else if (columnData is Byte[])
            {
                listWhere.Add(new ColumnNameData
                {
                    ColumnName = columnName,
                    ColumnData = columnData,
                    Sign = sign,
                    RowGuid = rowGuid
                });
            }
        }

        /// <summary>
        /// Formats the date in invariant culture as yyyy-MM-dd HH:mm:ss.fff and stores it inside
        /// CONVERT(datetime,'...',121). Style 121 reads that form with milliseconds, and GetSep
        /// leaves the expression unquoted.
        /// </summary>
        private static void SetColumnDataDateTime(string columnName, object columnData, string sign, List<ColumnNameData> listWhere, Guid rowGuid)
        {
            var columnDataConvert = (DateTime)columnData;
            var columnDataConvertString = columnDataConvert.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

            var set = string.Format("CONVERT(datetime,'{0}',121)", columnDataConvertString);
            listWhere.Add(new ColumnNameData
            {
                ColumnName = columnName,
                ColumnData = set,
                Sign = sign,
                RowGuid = rowGuid
            });

        }
    }
}
