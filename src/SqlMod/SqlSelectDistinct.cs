/*
 * Reads a property name from a lambda such as x => x.Id and adds it to the select's distinct list
 * as a ColumnNameData with no data.
 */
using System;
using System.Linq.Expressions;
using System.Data.SqlClient;

namespace refSql.SqlMod
{
    /// <summary>
    /// SqlSelectDistinct
    /// </summary>
    public class SqlSelectDistinct
    {
        /// <summary>
        /// Add Columm without data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sqlSelect"></param>
        /// <param name="expression"></param>
        public static void AddCmdDistinct<T>(SqlSelect sqlSelect, Expression<Func<T, int>> expression)
        {
            string str = "";
            var member = expression.Body as MemberExpression;
            if (member != null) str = member.Member.Name;

            // A body other than a plain member access, such as x => x.Id + 1, gives no name and
            // adds nothing.
            if (String.IsNullOrEmpty(str)) return;

            sqlSelect.ListDistinct.Add(new ColumnNameData { ColumnName = str });
        }
    }
}
