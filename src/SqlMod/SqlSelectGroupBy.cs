/*
 * Appends a column name, taken from a lambda's member access, to the select's group-by list; the
 * two overloads differ only in accepting int or string members and share the same steps.
 */
using System;
using System.Linq.Expressions;
using System.Data.SqlClient;

namespace refSql.SqlMod
{
    /// <summary>
    /// SqlSelectGroupBy
    /// </summary>
    public sealed class SqlSelectGroupBy
    {
        /// <summary>
        /// Using int
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sqlSelect"></param>
        /// <param name="expression"></param>
        public static void AddCmGroupBy<T>(SqlSelect sqlSelect, Expression<Func<T, int>> expression)
        {
            string str = "";
            var member = expression.Body as MemberExpression;
            if (member != null) str = member.Member.Name;

            // Non-member bodies are skipped without notice; names are added in call order, and a
            // name passed twice is listed twice.
            if (String.IsNullOrEmpty(str)) return;

            sqlSelect.ListGroupBy.Add(str);
        }

        /// <summary>
        /// Using string
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sqlSelect"></param>
        /// <param name="expression"></param>
        public static void AddCmGroupBy<T>(SqlSelect sqlSelect, Expression<Func<T, string>> expression)
        {
            string str = "";
            var member = expression.Body as MemberExpression;
            if (member != null) str = member.Member.Name;

            if (String.IsNullOrEmpty(str)) return;

            // Same steps as the int overload: x => x.Name adds "Name".
            sqlSelect.ListGroupBy.Add(str);
        }
    }
}
