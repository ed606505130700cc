/*
 * Holds a column name with a flag choosing between its largest and smallest value; the class only
 * stores the two values and does no checking of either.
 */
using System.Linq.Expressions;
using System.Data.SqlClient;

namespace refSql.SqlMod
{
    /// <summary>
    /// ColumnMaxMin
    /// </summary>
    public class ColumnMaxMin
    {
        private string _columnName;
        private bool _isMax;

        /// <summary>
        /// ColumnName
        /// </summary>
        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        /// <summary>
        /// IsMax
        /// </summary>
        public bool IsMax
        {
            get { return _isMax; }
            set { _isMax = value; }
        }
    }
}
