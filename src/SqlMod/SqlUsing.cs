/*
 * Runs SQL against the connection string held by a SqlSelect, which is the shared state: Cmd,
 * ListCmd, TimeOutSec and ErrorStr steer each call, and ErrorStr carries a failure back. Each
 * public method times its work with the SqlSelect stopwatch and opens its own SqlConnection.
 * Exceptions from opening or running a command are logged through CreateLog and not rethrown. Each
 * public method also reaches ClearSettings, either directly or through Exe.
 */
using refSql.FileCls;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq.Expressions;

namespace refSql.SqlMod
{
    class SqlUsing
    {
        /// <summary>
        /// If ErrorStr is already set before the call, it is logged and no SQL runs. ListCmd takes
        /// priority over Cmd, so when ListCmd has items Cmd is not executed.
        /// </summary>
        public static void Exe(SqlSelect sqlSelect)
        {
            if (!string.IsNullOrEmpty(sqlSelect.ErrorStr))
            {
                sqlSelect.CreateLog(
                    new Exception(sqlSelect.ErrorStr),
                    new StackFrame());
                sqlSelect.ClearSettings();
                return;
            }
            else if (string.IsNullOrEmpty(sqlSelect.Cmd) && sqlSelect.ListCmd.Count == 0)
            {
                sqlSelect.ClearSettings();
                return;
            }
            else if (sqlSelect.ListCmd.Count > 0)
            {
                // The inner Exe resets ErrorStr and sets it on failure, so the batch stops at the
                // first failing command. For example, if the second of three commands fails, the
                // third never runs. No transaction spans the batch.
                foreach (var cmdVal in sqlSelect.ListCmd)
                {
                    if (!string.IsNullOrEmpty(sqlSelect.ErrorStr))
                    {
                        return;
                    }
                    Exe(sqlSelect, cmdVal, true);
                }
            }
            else
            {
                Exe(sqlSelect, sqlSelect.Cmd, true);
            }
        }
        /// <summary>
        /// ErrorStr ends empty on success and holds the exception message on failure; the batch
        /// loop in the other overload reads it.
        /// </summary>
        public static void Exe(SqlSelect sqlSelect, string cmdVal, bool isClearSettings)
        {
            sqlSelect.ErrorStr = "";
            sqlSelect.StopWatchStart();
            using (SqlConnection con = new SqlConnection(sqlSelect._strConnection))
            {
                SqlCommand cmd = new SqlCommand(cmdVal, con);
                cmd.CommandTimeout = sqlSelect.TimeOutSec;
                try
                {
                    con.Open();
                    cmd.ExecuteNonQuery();
                    sqlSelect.StopWatchStop();
                    SaveCmd(sqlSelect);
                    if (isClearSettings)
                    {
                        sqlSelect.ClearSettings();
                    }
                }
                catch (Exception ex)
                {
                    sqlSelect.ErrorStr = ex.Message;
                    sqlSelect.StopWatchStop();
                    sqlSelect.CreateLog(ex, new StackFrame());
                    if (isClearSettings)
                    {
                        sqlSelect.ClearSettings();
                    }
                    // The failure is also logged here, together with a lambda that returns the
                    // failed command text.
                    LogException.AddLog(ex.Message, () => cmdVal, new StackFrame());
                }
            }
        }
        /// <summary>
        /// On any exception the failure is logged and an empty list, not null, is returned.
        /// </summary>
        public static List<T> GetListFromTable<T>(SqlSelect sqlSelect, bool isSetNull)
        {
            sqlSelect.StopWatchStart();
            try
            {
                using (SqlConnection con = new SqlConnection(sqlSelect._strConnection))
                {
                    SqlDataAdapter da = new SqlDataAdapter();
                    da.SelectCommand = new SqlCommand(sqlSelect.Cmd, con);
                    da.SelectCommand.CommandTimeout = sqlSelect.TimeOutSec;

                    // Settings are cleared before the query runs in GetList; MiliSecDb includes the fetch.
                    sqlSelect.ClearSettings();
                    var list = SqlCommon.GetList<T>(da, isSetNull);
                    sqlSelect.StopWatchStop();
                    SaveCmd(sqlSelect);
                    return list;
                }
            }
            catch (Exception ex)
            {
                sqlSelect.StopWatchStop();
                sqlSelect.CreateLog(
                    ex,
                    new StackFrame());
                return new List<T>();
            }
        }
        /// <summary>
        /// Returns the scalar as an int. The result is 0 when no row comes back (null), and -1 when
        /// opening, running or the int cast throws, for example on a DBNull, decimal or bigint
        /// value.
        /// </summary>
        public static int GetInt(SqlSelect sqlSelect, string cmdStr)
        {
            sqlSelect.Cmd = cmdStr;
            sqlSelect.StopWatchStart();
            using (SqlConnection con = new SqlConnection(sqlSelect._strConnection))
            {
                SqlCommand cmd = new SqlCommand(sqlSelect.Cmd, con);
                // The timeout here is fixed at 600 seconds; TimeOutSec is not used.
                cmd.CommandTimeout = 600;
                sqlSelect.ClearSettings();
                try
                {
                    con.Open();
                    object value = cmd.ExecuteScalar();
                    sqlSelect.StopWatchStop();
                    SaveCmd(sqlSelect);
                    if (value == null)
                    {
                        return 0;
                    }
                    sqlSelect.StopWatchStop();
                    return (int)value;
                }
                catch (Exception ex)
                {
                    sqlSelect.StopWatchStop();
                    sqlSelect.CreateLog(
                        ex,
                       new StackFrame());
                    return -1;
                }
            }
        }
        /// <summary>
        /// Runs only when the static IsSaveCmd is on and Cmd is non-empty. It writes Cmd, the
        /// elapsed milliseconds and MethodName to a new GUID-named file in a fixed log folder, one
        /// file per call.
        /// </summary>
        static void SaveCmd(SqlSelect sqlSelect)
        {
            if (SqlSelect.IsSaveCmd && !string.IsNullOrEmpty(sqlSelect.Cmd))
            {
                Guid guid = Guid.NewGuid();
                FileTxt.SaveNotSafe(@"c:\logs\cmdSql\" + guid + ".txt", sqlSelect.Cmd + "[" + sqlSelect.MiliSecDb + " milSec]  [" + sqlSelect.MethodName + "]");
            }
        }
    }
}
