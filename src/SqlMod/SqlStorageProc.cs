/*
 * Calls one SQL Server stored procedure by name with parameters gathered beforehand. The
 * AddParamValue and AddParamValueObj overloads put parameters into two lists, one of text values
 * and one of object values. Each run adds the text list first, then the object list, sending null
 * objects as DBNull. Exe runs the procedure for its effect or, with IsScalar set, stores the first
 * result value in ScalarValue. GetList maps rows to T and GetArrStr maps them to a string grid,
 * both reporting failure through ErrorStr and an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq.Expressions;

namespace refSql.SqlMod
{   
    public class SqlStorageProc
    {
        private string _storageProcName = "";
        /// <summary>
        /// Text-valued parameters from the AddParamValue overloads; each name already carries its
        /// "@" prefix.
        /// </summary>
        private List<ParamValue> _listParamValue = new List<ParamValue>();
        /// <summary>
        /// Object-valued parameters; null values are kept here and replaced by DBNull.Value when
        /// commands are built.
        /// </summary>
        private List<ParamValueObj> _listParamValueObj = new List<ParamValueObj>();

        /// <summary>
        /// When true, Exe runs ExecuteScalar and fills ScalarValue instead of running
        /// ExecuteNonQuery.
        /// </summary>
        public bool IsScalar = false;
        public string ScalarValue = "";
        /// <summary>
        /// Set by GetList and GetArrStr: empty after success, and after a failure the exception
        /// message with connection and procedure details.
        /// </summary>
        public string ErrorStr = "";

        /// <summary>
        /// Kept so the connection string can be rebuilt through SqlConnectionOp whenever
        /// _strConnection is empty.
        /// </summary>
        private readonly string _dataSource = "";
        private readonly string _initCatalog = "";

        private string _strConnection = "";

        public SqlStorageProc(string strConnection, string storageProcName)
        {
            _storageProcName = storageProcName;
            _strConnection = strConnection;
        }

        public SqlStorageProc(string dataSource, string initCatalog, string storageProcName)
        {
            _dataSource = dataSource;
            _initCatalog = initCatalog;
            _storageProcName = storageProcName;
            _strConnection = SqlConnectionOp.GetConnectionStr(_dataSource, _initCatalog);
        }

        public SqlStorageProc(ConnStr connStr, string storageProcName)
        {
            _strConnection = connStr.GetConnStr();
            _initCatalog = connStr.InitialCatalog;
            _dataSource = connStr.DataSource;
            _storageProcName = storageProcName;
        }

        public void AddParamValue(string param, int value)
        {
            // Integers and booleans are passed as their text, so 42 becomes "42" and true becomes
            // "True".
            AddParamValue(param, value.ToString());
        }
        public void AddParamValue(string param, bool value)
        {
            AddParamValue(param, value.ToString());
        }

        public void AddParamValue(string param, DateTime value)
        {
            // Dates use the ISO 8601 form with a T and milliseconds in invariant culture, which
            // SQL Server reads the same under any language or DATEFORMAT setting.
            AddParamValue(param, value.ToString("yyyy-MM-ddTHH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The multi-expression overloads only split their arguments and forward them in order down
        /// to the single-expression overload, so parameters are added in argument order.
        /// </summary>
        public void AddParamValueObj<T, TE, TA, TB, TC, TD>(Expression<Func<T>> expr1, Expression<Func<TE>> expr2, Expression<Func<TA>> expr3, Expression<Func<TB>> expr4, Expression<Func<TC>> expr5, Expression<Func<TD>> expr6)
        {
            this.AddParamValueObj<T, TE, TA, TB, TC>(expr1, expr2, expr3, expr4, expr5);
            this.AddParamValueObj<TD>(expr6);
        }

        public void AddParamValueObj<T, TE, TA, TB, TC>(Expression<Func<T>> expr1, Expression<Func<TE>> expr2, Expression<Func<TA>> expr3, Expression<Func<TB>> expr4, Expression<Func<TC>> expr5)
        {
            this.AddParamValueObj<T, TE, TA, TB>(expr1, expr2, expr3, expr4);
            this.AddParamValueObj<TC>(expr5);
        }

        public void AddParamValueObj<T, TE, TA, TB>(Expression<Func<T>> expr1, Expression<Func<TE>> expr2, Expression<Func<TA>> expr3, Expression<Func<TB>> expr4)
        {
            this.AddParamValueObj<T, TE>(expr1, expr2);
            this.AddParamValueObj<TA, TB>(expr3, expr4);
        }



        public void AddParamValueObj<T, TE, TA>(Expression<Func<T>> expr1, Expression<Func<TE>> expr2, Expression<Func<TA>> expr3)
        {
            this.AddParamValueObj<T, TE>(expr1, expr2);
            this.AddParamValueObj<TA>(expr3);
        }

        public void AddParamValueObj<T, TE>(Expression<Func<T>> expr1, Expression<Func<TE>> expr2)
        {
            this.AddParamValueObj<T>(expr1);
            this.AddParamValueObj<TE>(expr2);
        }

        public void AddParamValueObj<T>(Expression<Func<T>> expr)
        {
            // SqlSelectParamValue.GetListParamValue supplies the name/value pairs from the
            // expression. Names shorter than two characters are dropped, and the rest are stored
            // as returned, without the "@" check the string-named overloads apply.
            List<ParamVal> listParamValue = SqlSelectParamValue.GetListParamValue<T>(expr);
            foreach (var paramVal in listParamValue)
            {
                if (paramVal.Param.Length < 2) continue;
                _listParamValueObj.Add(new ParamValueObj
                {
                    Param = paramVal.Param,
                    Value = paramVal.Value
                });
            }
        }





        public void AddParamValueObj(string param, object value)
        {
            if (string.IsNullOrEmpty(param) || string.IsNullOrWhiteSpace(param)) return;
            if (param.Length < 2) return;
            if (param.Substring(0, 1) != "@") param = "@" + param;
            var paramValue = new ParamValueObj();
            paramValue.Param = param;
            paramValue.Value = value;
            _listParamValueObj.Add(paramValue);
        }

        /// <summary>
        /// Uses the same name rules as the object overload, but the value stays text; the int, bool
        /// and DateTime overloads all feed into this one.
        /// </summary>
        public void AddParamValue(string param, string value)
        {
            if (string.IsNullOrEmpty(param) || string.IsNullOrWhiteSpace(param)) return;
            if (param.Length < 2) return;
            if (param.Substring(0, 1) != "@") param = "@" + param;
            var paramValue = new ParamValue();
            paramValue.Param = param;
            paramValue.Value = value;
            _listParamValue.Add(paramValue);
        }


        public string Exe()
        {
            if (_strConnection == "") _strConnection = SqlConnectionOp.GetConnectionStr(_dataSource, _initCatalog);

            using (var sqlConnection = new SqlConnection(_strConnection))
            {
                // Sets a 600-second timeout. CommandType.StoredProcedure makes the command text
                // the procedure name rather than SQL.
                SqlCommand sqlCommand = new SqlCommand(_storageProcName, sqlConnection)
                {
                    CommandTimeout = 600,
                    CommandType = CommandType.StoredProcedure
                };

                // Input att

                foreach (var pVal in _listParamValue)
                {
                    sqlCommand.Parameters.Add(new SqlParameter(pVal.Param, pVal.Value));
                }

                if (_listParamValueObj.Count > 0)
                {
                    foreach (var pVal in _listParamValueObj)
                    {
                        var value = pVal.Value;
                        if (value == null) value = DBNull.Value;

                        sqlCommand.Parameters.Add(new SqlParameter(pVal.Param, value));
                    }
                }

                // Open sits outside the try, so a failed connection throws to the caller instead
                // of returning a message.
                sqlConnection.Open();
                // ScalarValue is cleared before running, so it stays empty after a failure.
                // Convert.ToString gives an empty string for a null or DBNull result.
                ScalarValue = "";

                try
                {
                    if (IsScalar)
                    {
                        ScalarValue = Convert.ToString(sqlCommand.ExecuteScalar());
                    }
                    else
                    {
                        sqlCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogException.AddLog(ex.Message, new StackFrame());
                    string paramSql = "";
                    foreach (var pVal in _listParamValue)
                    {
                        paramSql += pVal.Param + ", " + pVal.Value + " // ";
                    }

                    foreach (var pVal in _listParamValueObj)
                    {
                        paramSql += pVal.Param + ", " + pVal.Value + " // ";
                    }

                    LogException.AddLog(ex.Message, new StackFrame());
                    LogException.AddLog(() => _storageProcName, new StackFrame());
                    LogException.AddLog(paramSql, new StackFrame());

                    return paramSql + " | " + ex.Message;
                }
            }
            return "";
        }

        /// <summary>
        /// Fills a list of T from the procedure's result through SqlCommon.GetList. On any
        /// exception it sets ErrorStr, logs the error and returns the empty list.
        /// </summary>
        public List<T> GetList<T>()
        {
            ErrorStr = "";
            if (string.IsNullOrEmpty(_strConnection)) _strConnection = SqlConnectionOp.GetConnectionStr(_dataSource, _initCatalog);
            var list = new List<T>() { };
            using (var sqlConnection = new SqlConnection(_strConnection))
            {
                try
                {
                    SqlDataAdapter da = new SqlDataAdapter();

                    da.SelectCommand = new SqlCommand(_storageProcName, sqlConnection)
                    {
                        CommandTimeout = 600
                    };

                    da.SelectCommand.CommandType = CommandType.StoredProcedure;

                    if (_listParamValue.Count > 0)
                    {
                        foreach (var pVal in _listParamValue) da.SelectCommand.Parameters.Add(new SqlParameter(pVal.Param, pVal.Value));
                    }
                    foreach (var pVal in _listParamValueObj)
                    {
                        da.SelectCommand.Parameters.Add(new SqlParameter(pVal.Param, pVal.Value ?? DBNull.Value));
                    }
                    return SqlCommon.GetList<T>(da, false);
                }
                catch (Exception ex)
                {
                    ErrorStr = ex.Message + string.Format("_strConnection: {0} || storageProcName: {1} || ", _strConnection, _storageProcName);
                    LogException.AddLog(ex.Message + string.Format("storageProcName: {0} || ", _storageProcName), new StackFrame());
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the result as a two-dimensional string array through SqlCommon.GetArrStr, or a 0
        /// by 0 array with ErrorStr set on failure. No CommandTimeout is set here, so SqlCommand's
        /// default of 30 seconds applies instead of the 600 used elsewhere.
        /// </summary>
        public string[,] GetArrStr()
        {
            ErrorStr = "";
            if (string.IsNullOrEmpty(_strConnection)) _strConnection = SqlConnectionOp.GetConnectionStr(_dataSource, _initCatalog);
            using (var sqlConnection = new SqlConnection(_strConnection))
            {
                try
                {
                    SqlDataAdapter da = new SqlDataAdapter();
                    da.SelectCommand = new SqlCommand(_storageProcName, sqlConnection);
                    da.SelectCommand.CommandType = CommandType.StoredProcedure;
                    foreach (var pVal in _listParamValue) da.SelectCommand.Parameters.Add(new SqlParameter(pVal.Param, pVal.Value));
                    foreach (var pVal in _listParamValueObj) da.SelectCommand.Parameters.Add(new SqlParameter(pVal.Param, pVal.Value ?? DBNull.Value));

                    return SqlCommon.GetArrStr(da);

                }
                catch (Exception ex)
                {
                    ErrorStr = string.Format("_strConnection: {0} || ", _strConnection) + ex.Message;
                    LogException.AddLog(ex.Message, new StackFrame());
                }
            }
            return new string[0, 0];
        }
    }
}
