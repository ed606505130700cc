/*
 * Carries one column's name, its value, a row Guid and a comparison sign, with no logic beyond
 * storage; callers fill the parts they need, and SqlSelectDistinct sets only the column name.
 */
using System;

namespace refSql.SqlMod
{
    /// <summary>
    /// ColumnNameData
    /// </summary>
    public class ColumnNameData
    {
        private string _columnName;
        private object _columnData;
        private Guid _rowGuid;

        /// <summary>
        /// ColumnName
        /// </summary>
        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        /// <summary>
        /// ColumnData
        /// </summary>
        public object ColumnData
        {
            get { return _columnData; }
            set { _columnData = value; }
        }

        /// <summary>
        /// RowGuid
        /// </summary>
        public Guid RowGuid
        {
            get { return _rowGuid; }
            set { _rowGuid = value; }
        }

        /// <summary>
        /// Sign
        /// </summary>
        public string Sign
        {
            get { return _sign; }
            set { _sign = value; }
        }
        /// <summary>
        /// Defaults to "=", so an instance built without a Sign is compared by equality.
        /// </summary>
        private string _sign = "=";
    }
}
