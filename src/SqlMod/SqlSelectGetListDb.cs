/*
 * Runs SELECT commands for a SqlSelect and maps the rows to a list of T through SqlCommon. It
 * stores the command text on sqlSelect.Cmd and times the call with the SqlSelect stopwatch. Table
 * reads first build their text with SqlSelectCmd.GetCommandListValue.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;

namespace refSql.SqlMod
{
	internal class SqlSelectGetListDb
	{
		/// <summary>
		/// Any failure stops the stopwatch, is logged through sqlSelect.CreateLog and yields an
		/// empty list, so the result alone cannot tell an error from a query with no rows.
		/// </summary>
		public static List<T> GetList<T>(string command, SqlSelect sqlSelect)
		{
			sqlSelect.Cmd = command;
			sqlSelect.StopWatchStart();
			try
			{
				using (var sqlConnection = new SqlConnection(sqlSelect._strConnection))
				{
					SqlDataAdapter da = new SqlDataAdapter
					{
						SelectCommand = new SqlCommand(command, sqlConnection)
						{
							CommandTimeout = sqlSelect.TimeOutSec
						}
					};
					var list = SqlCommon.GetList<T>(da, false);
					sqlSelect.StopWatchStop();
					return list;
				}
			}
			catch (Exception ex)
			{
				sqlSelect.StopWatchStop();
				sqlSelect.CreateLog(ex, new StackFrame());
				return new List<T>() { };
			}
		}
		/// <summary>
		/// Only stores the generated command on sqlSelect.Cmd; no query runs, and the returned list
		/// is always empty.
		/// </summary>
		public static List<T> GetListFromTableCmd<T>(string tableName, bool isSetNull, SqlSelect sqlSelect)
		{
			SetCmd(sqlSelect, tableName);
			return new List<T>() { };
		}
		public static List<T> GetListFromTable<T>(string tableName, bool isSetNull, SqlSelect sqlSelect)
		{
			SetCmd(sqlSelect, tableName);
			return SqlUsing.GetListFromTable<T>(sqlSelect, isSetNull);
		}
		/// <summary>
		/// The default "*" selects every column unless group-by, max/min or distinct lists replace
		/// it.
		/// </summary>
		private static void SetCmd(SqlSelect sqlSelect, string tableName, string columnName = "*")
		{
			sqlSelect.Cmd = SqlSelectCmd.GetCommandListValue(tableName, columnName, sqlSelect);
		}
	}
}
