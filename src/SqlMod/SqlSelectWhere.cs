/*
 * Turns lambda property selectors and values into WHERE conditions stored on a SqlSelect. Each
 * method takes the member name from a lambda whose body is a plain member access, returns without
 * change otherwise, converts the Sign to an SQL operator with GetSignStr, and hands name, value
 * and operator to SqlSelectSetList. AddCmdWhereAnd methods append to ListWhereAnd, AddCmdWhereOr
 * methods append to ListWhereOr, and AddCmdWhere appends to a list chosen by the caller. List
 * overloads add one entry per element, and the overloads that parse strings check every element
 * first and add none if any fails.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace refSql.SqlMod
{
    public sealed class SqlSelectWhere
	{
		/// <summary>
		/// The selector must be a direct member access. For an int property Count, x =&gt; x.Count
		/// typed as Func&lt;T, double&gt; compiles with a conversion node around the member, so the
		/// body is not a MemberExpression and the call adds nothing.
		/// </summary>
		public static void AddCmdWhereAnd<T>(SqlSelect sqlSelect, Expression<Func<T, double>> expression, double value, Sign sign = Sign.Equal)
		{
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;
			
			string signStr = GetSignStr(sign);
			SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereAnd);
		}
        /// <summary>
        /// Same as the double overload, for long selectors and values.
        /// </summary>
        public static void AddCmdWhereAnd<T>(SqlSelect sqlSelect, Expression<Func<T, long>> expression, long value, Sign sign = Sign.Equal)
        {
            string propName = "";
            if (expression.Body is MemberExpression)
            {
                propName = (expression.Body as MemberExpression).Member.Name;
            }
            if (string.IsNullOrEmpty(propName)) return;

            string signStr = GetSignStr(sign);
            SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereAnd);
        }
		/// <summary>
		/// Same pattern for int; there is no null branch because the value cannot be null.
		/// </summary>
		public static void AddCmdWhereAnd<T>(SqlSelect sqlSelect, Expression<Func<T, int>> expression, int value, Sign sign = Sign.Equal)
		{
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;

			string signStr = GetSignStr(sign);
			SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereAnd);
		}
		/// <summary>
		/// The member name is read twice into propName and column by identical code, so the two are
		/// always equal.
		/// </summary>
		public static void AddCmdWhereAnd<T>(SqlSelect sqlSelect, Expression<Func<T, int?>> expression, int? value, Sign sign = Sign.Equal)
		{
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			string column = "";
			if (expression.Body is MemberExpression)
			{
				column = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(column)) return;

			string strSign = GetSignStr(sign);
			// A null value with Equal is stored through SetCommonNull, which takes no operator; a
			// null value with any other sign still goes to SetCommon, carrying the null.
			if (!value.HasValue && sign == Sign.Equal)
			{
				SqlSelectSetList.SetCommonNull(column, sqlSelect.ListWhereAnd);
			}
			else
			{
				SqlSelectSetList.SetCommon(propName, value, strSign, sqlSelect.ListWhereAnd);
			}
		}
		/// <summary>
		/// Nullable DateTime selector, with the same null rule as the int? overload.
		/// </summary>
		public static void AddCmdWhereAnd<T>(SqlSelect sqlSelect, Expression<Func<T, DateTime?>> expression, DateTime? value, Sign sign = Sign.Equal)
		{
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;
			
			string signStr = GetSignStr(sign);
			if (!value.HasValue && sign == Sign.Equal)
			{
                SqlSelectSetList.SetCommonNull(propName, sqlSelect.ListWhereAnd);
            }
			else
			{
				SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereAnd);
			}
		}
        /// <summary>
        /// Lets a nullable value be compared against a non-nullable DateTime property; null with
        /// Equal stores a null test instead of a comparison.
        /// </summary>
        public static void AddCmdWhereAnd<T>(SqlSelect sqlSelect, Expression<Func<T, DateTime>> expression, DateTime? value, Sign sign = Sign.Equal)
        {
            string propName = "";
            if (expression.Body is MemberExpression)
            {
                propName = (expression.Body as MemberExpression).Member.Name;
            }
            if (string.IsNullOrEmpty(propName)) return;

            string signStr = GetSignStr(sign);
            if (!value.HasValue && sign == Sign.Equal)
            {
                SqlSelectSetList.SetCommonNull(propName, sqlSelect.ListWhereAnd);
            }
            else
            {
                SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereAnd);
            }
        }
        /// <summary>
        /// Non-nullable DateTime value, so there is no null branch.
        /// </summary>
        public static void AddCmdWhereAnd<T>(SqlSelect sqlSelect, Expression<Func<T, DateTime>> expression, DateTime value, Sign sign = Sign.Equal)
        {
            string propName = "";
            if (expression.Body is MemberExpression)
            {
                propName = (expression.Body as MemberExpression).Member.Name;
            }
            if (string.IsNullOrEmpty(propName)) return;

            string signStr = GetSignStr(sign);
            SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereAnd);
        }
        //=================== GetSignStr
        public static string GetSignStr(Sign sign)
		{
			// Maps each Sign to its operator text, for example Less to "<" and NotEqual to "<>";
			// IsNotNull gives " IS NOT NULL" with a leading space, and a Sign not matched below
			// returns this empty starting value.
			string signStr = "";
			if (sign == Sign.Equal)
			{
				signStr = "=";
			}
			else if (sign == Sign.NotEqual)
			{
				signStr = "<>";
			}
			else if (sign == Sign.GreaterOrEqual)
			{
				signStr = ">=";
			}
			else if (sign == Sign.Greater)
			{
				signStr = ">";
			}
			else if (sign == Sign.LessOrEqual)
			{
				signStr = "<=";
			}
			else if (sign == Sign.Less)
			{
				signStr = "<";
			}
			else if (sign == Sign.IsNotNull)
			{
				signStr = " IS NOT NULL";
			}
			return signStr;
		}
		public static void AddCmdWhereAnd<T>(SqlSelect sqlSelect, Expression<Func<T, string>> expression, string value, Sign sign = Sign.Equal)
		{
			// A null string is passed on to SetCommon as it is; unlike the nullable overloads,
			// nothing here routes null to SetCommonNull.
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;

			string signStr = GetSignStr(sign);
			SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereAnd);
		}
		public static void AddCmdWhereOr<T>(SqlSelect sqlSelect, Expression<Func<T, bool>> expression, object value, Sign sign = Sign.Equal)
		{
			// Although the selector is bool, the value is typed object, so no check ties it to a
			// boolean.
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;

			string signStr = GetSignStr(sign);
			SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereOr);
		}
        //=========================AddCmdWhereOr==========================
        public static void AddCmdWhereOr<T>(SqlSelect sqlSelect, Expression<Func<T, string>> expression, object value, Sign sign = Sign.Equal)
        {
            // String selector with an object value added to the Or list; the value's type is not
            // checked.
            string propName = "";
            if (expression.Body is MemberExpression)
            {
                propName = (expression.Body as MemberExpression).Member.Name;
            }
            if (string.IsNullOrEmpty(propName)) return;

            string signStr = GetSignStr(sign);
            SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereOr);
        }
        public static void AddCmdWhereOr<T>(SqlSelect sqlSelect, Expression<Func<T, long>> expression, long value, Sign sign = Sign.Equal)
        {
            // Long selector with its value added to the Or list.
            string propName = "";
            if (expression.Body is MemberExpression)
            {
                propName = (expression.Body as MemberExpression).Member.Name;
            }
            if (string.IsNullOrEmpty(propName)) return;

            string signStr = GetSignStr(sign);
            SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereOr);
        }
		public static void AddCmdWhereOr<T>(SqlSelect sqlSelect, Expression<Func<T, int>> expression, int value, Sign sign = Sign.Equal)
		{
			// Int selector with its value added to the Or list.
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;

			string signStr = GetSignStr(sign);
			SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereOr);
		}
		//=========================AddCmdWhereAnd==========================
		public static void AddCmdWhereAnd<T>(SqlSelect sqlSelect, Expression<Func<T, int>> expression, List<int> value, Sign sign = Sign.Equal)
		{
			// Adds one And entry per element, so [1, 2] with Equal gives two entries comparing the
			// column to 1 and to 2; an empty list adds nothing, and a null list throws in the
			// foreach.
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;

			string signStr = GetSignStr(sign);
			foreach(int x in value)
			{
				SqlSelectSetList.SetCommon(propName, x, signStr, sqlSelect.ListWhereAnd);
			}
		}
		//=========================AddCmdWhereOr==========================
		public static void AddCmdWhereOr<T>(SqlSelect sqlSelect, Expression<Func<T, int?>> expression, List<int> value, Sign sign = Sign.Equal)
		{
			// The selector is int? but the values are plain ints, so this overload cannot add a
			// null test.
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;

			string signStr = GetSignStr(sign);
			foreach (int x in value)
			{
				SqlSelectSetList.SetCommon(propName, x, signStr, sqlSelect.ListWhereOr);
			}
		}
		//=========================AddCmdWhereOr==========================
		public static void AddCmdWhereOr<T>(SqlSelect sqlSelect, Expression<Func<T, int>> expression, List<int> value, Sign sign = Sign.Equal)
		{
			// One Or entry per element; repeated values produce repeated entries.
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;

			string signStr = GetSignStr(sign);
			foreach (int x in value)
			{
				SqlSelectSetList.SetCommon(propName, x, signStr, sqlSelect.ListWhereOr);
			}
		}
		//=========================AddCmdWhereOr==========================
		public static void AddCmdWhereOr<T>(SqlSelect sqlSelect, Expression<Func<T, int>> expression, List<string> value, Sign sign = Sign.Equal)
		{
			// Parses every string to int before adding anything to the Or list.
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;

			string signStr = GetSignStr(sign);
			List<int> listInt = new List<int>();
            int x;
			foreach (string i in value)
			{
				x = Parsing.GetIntFromString(i, -1);
				// A result of -1 counts as a failed parse unless the text is exactly "-1": "12"
				// gives 12 and is kept, "-1" gives -1 and is kept, "abc" gives -1 and is skipped.
				if(x==-1 && i != x.ToString())
				{
					continue;
				}
				listInt.Add(x);
            }
			// All or nothing: if any element was skipped, no entries are added and ErrorStr is set
			// instead; an empty input list gives 0 == 0 and adds nothing without an error.
			if(listInt.Count == value.Count)
			{
                foreach (int i in listInt)
                {
					x = i;
                    SqlSelectSetList.SetCommon(propName, x, signStr, sqlSelect.ListWhereOr);
                }
            }
			else
			{
                sqlSelect.ErrorStr = "listInt.Count != value.Count";
            }
			
		}
        //=========================AddCmdWhereOr==========================
        public static void AddCmdWhereOr<T>(SqlSelect sqlSelect, Expression<Func<T, Guid>> expression, List<string> value, Sign sign = Sign.Equal)
        {
            // Parses every string to a Guid before adding anything to the Or list, with the same
            // all-or-nothing rule as the int version.
            string propName = "";
            if (expression.Body is MemberExpression)
            {
                propName = (expression.Body as MemberExpression).Member.Name;
            }
            if (string.IsNullOrEmpty(propName)) return;

            string signStr = GetSignStr(sign);
            List<Guid> listGuids = new List<Guid>();
            Guid x;
            foreach (string i in value)
            {
                x = Parsing.GetGuid(i);
                // A default Guid result counts as a failed parse unless the text equals that
                // default Guid's ToString form.
                if (x == default(Guid) && i != x.ToString())
                {
                    continue;
                }
                listGuids.Add(x);
            }
            if (listGuids.Count == value.Count)
            {
                foreach (Guid i in listGuids)
                {
                    SqlSelectSetList.SetCommon(propName, i, signStr, sqlSelect.ListWhereOr);
                }
            }
            else
            {
                sqlSelect.ErrorStr = "listGuid.Count != value.Count";
            }

        }
        //=========================AddCmdWhereOr==========================
        public static void AddCmdWhereOr<T>(SqlSelect sqlSelect, Expression<Func<T, Guid>> expression, List<Guid> value, Sign sign = Sign.Equal)
        {
            // Guids need no parsing, so each element is added directly as its own Or entry.
            string propName = "";
            if (expression.Body is MemberExpression)
            {
                propName = (expression.Body as MemberExpression).Member.Name;
            }
            if (string.IsNullOrEmpty(propName)) return;

            string signStr = GetSignStr(sign);
            foreach (Guid x in value)
            {
                SqlSelectSetList.SetCommon(propName, x, signStr, sqlSelect.ListWhereOr);
            }
        }
        //=========================AddCmdWhere==========================
        public static void AddCmdWhere<T>(SqlSelect sqlSelect, Expression<Func<T, DateTime>> expression, DateTime value, Sign sign, List<ColumnNameData> listWhereAndOr)
		{
			// The target list comes from the listWhereAndOr argument, so the same call can build
			// an And or an Or condition; sqlSelect does not choose the list.
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;

			string signStr = GetSignStr(sign);
			SqlSelectSetList.SetCommon(propName, value, signStr, listWhereAndOr);
		}
		//=========================AddCmdWhereOr==========================
		public static void AddCmdWhereOr<T>(SqlSelect sqlSelect, Expression<Func<T, double>> expression, double value, Sign sign = Sign.Equal)
		{
			// Double selector with its value added to the Or list; the selector must be a direct
			// member access, as in the And overload.
			string propName = "";
			if (expression.Body is MemberExpression)
			{
				propName = (expression.Body as MemberExpression).Member.Name;
			}
			if (string.IsNullOrEmpty(propName)) return;

			string signStr = GetSignStr(sign);
			SqlSelectSetList.SetCommon(propName, value, signStr, sqlSelect.ListWhereOr);
		}
	}
}
