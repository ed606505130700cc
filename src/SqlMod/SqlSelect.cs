using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Diagnostics;
using System.Reflection;

namespace refSql.SqlMod
{
    public class SqlSelect
    {
        /// <summary>
        /// Created fresh by StopWatchStart and read by StopWatchStop, so a stop must always follow
        /// a start on the same instance.
        /// </summary>
        private Stopwatch _sw;
        /// <summary>
        /// Set only when the instance is built from a ConnStr, or when SetInitialCatalog runs on
        /// such an instance. While it is null, SetInitialCatalog edits the raw connection string
        /// text instead.
        /// </summary>
        private ConnStr _connStr;
        /// <summary>
        /// Backing field for MiliSecDb. StopWatchStart sets it to 0 and StopWatchStop sets it to
        /// the measured milliseconds.
        /// </summary>
        private long _miliSecDb;

        /// <summary>
        /// Full path of the backup file chosen by the most recent BackupDb call.
        /// </summary>
        private string _pathFileTo;
        /// <summary>
        /// Class and method name taken from a caller's StackFrame. CreateLog puts it in square
        /// brackets in front of every error message.
        /// </summary>
        private string _methodName;

        /// <summary>
        /// Full text of the last error, connection string included. While it is non-empty,
        /// GetCountFromTable returns -1 without querying the database.
        /// </summary>
        public string ErrorStr = "";
        /// <summary>
        /// CreateLog writes this filtered form to the log, never ErrorStr itself.
        /// </summary>
        public string ErrorStrUser { get { return StringMod.GetStrWithoutIdAndPass(ErrorStr); } }
        /// <summary>
        /// The same message as ErrorStr, but with only the command appended and no connection
        /// string.
        /// </summary>
        public string ErrorStrCmd = "";
        
        /// <summary>
        /// wartość w sekundach
        /// </summary>
        public int TimeOutSec = 60;
        /// <summary>
        /// Backing field for Cmd, which holds the last command text built or run through this
        /// instance.
        /// </summary>
        private string _cmd = "";
        public List<string> ListCmd = new List<string>();

        /// <summary>
        /// These lists hold the pending clauses and values. The helper classes read them while
        /// building commands, and ClearSettings replaces each one with a new empty list.
        /// </summary>
        internal List<ColumnNameData> ListWhereOr = new List<ColumnNameData>();
        /// <summary>
        /// Filled by every AddCmdUpdate overload, through AddCmdUpdate(string, object).
        /// </summary>
        internal List<ColumnNameData> ListUpdate = new List<ColumnNameData>();
        /// <summary>
        /// Filled by AddCmdInsert(columnName, columnData) and by the DateTime expression overload,
        /// always with the "=" sign.
        /// </summary>
        internal List<ColumnNameData> ListInsert = new List<ColumnNameData>();
        internal List<ColumnNameData> ListWhereAnd = new List<ColumnNameData>();
        /// <summary>
        /// Conditions that compare one column with another column rather than with a value, added
        /// through AddCmdWhereAndField.
        /// </summary>
        internal List<ColumnNameData> ListWhereAndField = new List<ColumnNameData>();
        /// <summary>
        /// One entry per SetCmdMaxMin call, so several MAX/MIN columns can build up until
        /// ClearSettings runs.
        /// </summary>
        internal List<ColumnMaxMin> ListMaxMin = new List<ColumnMaxMin>();
        internal List<ColumnNameData> ListDistinct = new List<ColumnNameData>();
        internal List<string> ListGroupBy = new List<string>();

        /// <summary>
        /// Set only by SetDataSource, by the ConnStr constructor and by the (dataSource,
        /// initCatalog) constructor. The string constructors leave it empty.
        /// </summary>
        private string _dataSource = "";
        /// <summary>
        /// Kept in step with _strConnection. SetInitialCatalog uses the old value to find the text
        /// it replaces, so the two must agree.
        /// </summary>
        internal string _initCatalog = "";
        /// <summary>
        /// Connection string used by every connection this class opens. It is rebuilt whenever the
        /// data source or catalog is changed.
        /// </summary>
        internal string _strConnection = "";

        /// <summary>
        /// Jesli ma wartość true, metoda CreateLog() nie będzie tworzyć logu.
        /// </summary>
        public bool IsLogDisabled = false;
        /// <summary>
        /// left outer join
        /// </summary>
        internal string _leftOuterJoin = "";
        /// <summary>
        /// użwane do select, wybiera "TOP 10" x-lub-y
        /// </summary>
        internal int _topVal = 0;
        /// <summary>
        /// ORDER BY
        /// </summary>
        internal string _orderBy = "";
        /// <summary>
        /// jest używane w metodzie AddCmdInsert, ostatni wstawiony obiekt
        /// </summary>
        public List<object> ListObjectInsertTemp = new List<object>();
        /// <summary>
        /// Objects queued one at a time by AddCmdInsert&lt;T&gt;(T). This list is separate from
        /// ListObjectInsertTemp, and ClearSettings does not reset it.
        /// </summary>
        internal List<object> _listAddCmdInsert = new List<object>();

        internal List<SysColumn> _listColumn = new List<SysColumn>();

        /// <summary>
        /// Message of the last failed InsertToTable. The list overload resets it and then stops at
        /// the first item that sets it.
        /// </summary>
        private string _errorInsert = "";
        /// <summary>
        /// Static, so it is shared by every SqlSelect in the process. Switching it on through one
        /// instance's ConnStr affects all of them.
        /// </summary>
        private static bool _isSaveCmd = false;

        #region constructor

        /// <summary>
        /// The connection string is first normalised by SqlSelectConn.GetConnectionValid, and the
        /// catalog is then read from the result.
        /// </summary>
        public SqlSelect(string strConnection)
        {
            SetStrConnection(strConnection);
        }

        /// <summary>
        /// When a stack frame is given, MethodName is set from it for error messages. A null frame
        /// leaves MethodName null, and errors then carry no prefix.
        /// </summary>
        public SqlSelect(string strConnection, StackFrame sf) {
            SetStrConnection(strConnection);
            if (sf != null) {
                MethodName = Reflecting.GetClassMethodValue(sf);
            }
        }

        /// <summary>
        /// The order matters: GetInitCatalog parses _strConnection, so the string must be assigned
        /// before the catalog is read.
        /// </summary>
        private void SetStrConnection(string strConnection)
        {
            _strConnection = SqlSelectConn.GetConnectionValid(strConnection);
            _initCatalog = GetInitCatalog();
        }

        /// <summary>
        /// Zwraca Initial Catalog z _strConnection
        /// </summary>
        public string GetInitCatalog()
        {
            // Parses the current connection string each time rather than returning the cached
            // _initCatalog.
            return SqlSelectConn.GetProp("Initial Catalog", _strConnection);
        }

        public string GetDataSource()
        {
            // Read from the connection string. It can differ from _dataSource, which the string
            // constructors never set.
            return SqlSelectConn.GetProp("Data Source", _strConnection);
        }

        public void SetDataSource(string dataSource)
        {
            // The new string is built only from the data source and the cached catalog, so other
            // settings from the previous string are not passed along. _connStr is left unchanged.
            _dataSource = dataSource;
            _strConnection = SqlConnectionOp.GetConnectionStr(_dataSource, _initCatalog);
        }

        public void SetInitialCatalog(string initCatalog)
        {
            // A null or empty catalog leaves everything as it was.
            if (string.IsNullOrEmpty(initCatalog))
                return;

            if (_connStr == null)
            {
                // Without a ConnStr the string is edited as text. With no cached catalog, "Data
                // Source=x;" becomes "Data Source=x;Initial Catalog=Db1;". With cached catalog
                // "Old", the exact text "Initial Catalog=Old" is replaced by "Initial
                // Catalog=Db1".
                _strConnection = string.IsNullOrEmpty(_initCatalog) ? _strConnection.TrimEnd(';') + ";Initial Catalog=" + initCatalog + ";" : _strConnection.Replace("Initial Catalog=" + _initCatalog, "Initial Catalog=" + initCatalog);
                _initCatalog = initCatalog;
            }
            else
            {
                // The catalog is set on a new ConnStr filled from the current one, not on the
                // object held before. The copy is then applied exactly as the ConnStr constructor
                // would apply it.
                var cs = new ConnStr();
                ReflectingCopy.CopyInstanceStatic(_connStr, cs);
                cs.InitialCatalog = initCatalog;
                SetConnectionValues(cs);
                SetConnStr(cs);
            }
        }

        public SqlSelect(ConnStr connStr)
        {
            // The values must be applied before SetConnStr, because SetConnStr only stores the
            // object and updates MethodName and IsSaveCmd.
            SetConnectionValues(connStr);
            SetConnStr(connStr);
        }

        private void SetConnectionValues(ConnStr connStr)
        {
            // The connection string comes from ConnStr.GetConnStr, and catalog and data source are
            // cached from the same object.
            _strConnection = connStr.GetConnStr();
            _initCatalog = connStr.InitialCatalog;
            _dataSource = connStr.DataSource;
        }
        private void SetConnStr(ConnStr connStr)
        {
            // A ConnStr carrying a stack frame supplies MethodName, just as the StackFrame
            // constructor does.
            _connStr = connStr;
            if (_connStr != null && _connStr.Sf != null) {
                // klasa i nazwa metody
                MethodName = Reflecting.GetClassMethodValue( _connStr.Sf);
            }

            // A ConnStr can only switch the shared IsSaveCmd flag on. It never switches it off.
            if (connStr.IsSaveCmd && !IsSaveCmd)
            {
                IsSaveCmd = true;
            }
        }

        public SqlSelect(string dataSource, string initCatalog)
        {
            // _connStr stays null here, so a later SetInitialCatalog edits the connection string
            // text.
            _dataSource = dataSource;
            _initCatalog = initCatalog;
            _strConnection = SqlConnectionOp.GetConnectionStr(_dataSource, initCatalog);
        }

        #endregion

        #region property
        public string ErrDataBase{ get { return ErrorStr.IsNullOrEmptyFalse() ? "Database Error" : ""; }}
        /// <summary>
        /// Domyślnie false.
        /// Przy ustawieniu na true zapisywany jest log i tworzony katalog c:\logs\cmdSql.
        /// </summary>
        public static bool IsSaveCmd {
            get {
                // Shared static value, read the same way by every instance.
                return _isSaveCmd;
            }
            set {
                // Only the change from false to true logs the switch and creates the command-log
                // folder. Setting true again, or setting false, does neither.
                if (!_isSaveCmd && value) {
                    LogException.AddLog("IsSaveCmd==true", new StackFrame());
                    refSql.FileMod.CreateDirectoryIfNotExists(@"c:\logs\cmdSql");
                }
                _isSaveCmd = value;
            }
        }
        /// <summary>
        /// Holds the command that SqlUsing.Exe and SqlUsing.GetInt are run with after it is set
        /// here. CreateLog includes it in ErrorStr and ErrorStrCmd.
        /// </summary>
        public string Cmd
        {
            get
            {
                return _cmd;
            }
            set
            {
                _cmd = value;
            }
        }
        /// <summary>
        /// command sql executing time in ms
        /// </summary>
        public long MiliSecDb { get => _miliSecDb; protected internal set => _miliSecDb = value; }
        /// <summary>
        /// Set only inside BackupDb, to the file the backup was written to or would have been
        /// written to.
        /// </summary>
        public string PathFileTo { get => _pathFileTo; private set => _pathFileTo = value; }
        /// <summary>
        /// Set only by the constructors, from a StackFrame or from a ConnStr's Sf.
        /// </summary>
        public string MethodName { get => _methodName; private set => _methodName = value; }
        #endregion

        #region GetList and raw GetByCommand

        /// <summary>
        /// Reads the first column through GetList. A value counts as true only when its text is
        /// exactly "True", so "1" or "true" gives false.
        /// </summary>
        public List<bool> GetListBool(string command) {
            var res = new List<bool>();
            var list = GetList(command);
            foreach (var s in list) {
                var bv = !string.IsNullOrEmpty(s) && s == "True";
                res.Add(bv);
            }
            return res;
        }

        public void CreateTable<T>() {
            // The generic type is passed to SqlCreateTable together with this instance, so the
            // connection in use here is the one applied.
            SqlCreateTable.CreateTable<T>(this);
        }

        /// <summary>
        /// Each first-column string is converted by Parsing.GetIntFromString, so a result holds one
        /// int per returned row.
        /// </summary>
        public List<int> GetListInt(string command)
        {
            var listInt = new List<int>();
            var list = GetList(command);
            foreach (var s in list)
            {
                var intVal = Parsing.GetIntFromString(s);
                listInt.Add(intVal);
            }
            return listInt;
        }

        public List<string> GetList(string command)
        {
            // GetArrStr returns a 0 by 0 array on failure, which has Length 0 and so gives an
            // empty list here.
            var tab = GetArrStr(command);
            if (tab.Length == 0)
                return new List<string>();
            var res = new List<string>();
            // The loop starts at row 1, so row 0 of the array is skipped. An array with 3 rows
            // yields 2 values, all taken from column 0.
            for (var i = 1; i < tab.GetLength(0); i++)
            {
                var s = tab[i, 0];
                res.Add(s);
            }
            return res;
        }

        /// <summary>
        /// Pobiera procedury składowe
        /// </summary>
        public List<DefCl> GetListDefCl()
        {
            // The inner join to sys.sql_modules keeps only objects that have a module definition,
            // such as procedures, functions, views and triggers.
            const string command = @"SELECT m.definition, o.name, o.create_date, o.modify_date, o.type, o.object_id, o.type_desc FROM sys.objects AS o INNER JOIN sys.sql_modules AS m ON m.object_id = o.object_id";
            var dr = GetListFromCmd<DefCl>(command);
            return dr;
        }

        public List<T> GetListFromCmd<T>(string command)
        {
            // Passes this instance so the helper can use its connection and its pending settings.
            return SqlSelectGetListDb.GetList<T>(command, this);
        }

        #endregion

        #region Get string value cmd

        /// <summary>
        /// Builds an SQL literal from the property whose name matches propName, ignoring case.
        /// Strings and DateTime values are quoted with inner quotes doubled, so O'Brien becomes
        /// 'O''Brien'. Other types give their plain ToString text, and a null string gives ''. With
        /// no match, or a byte[] property, the result is an empty string; if several properties
        /// match, the last one wins.
        /// </summary>
        public static string GetSqlValue<T>(T t, string propName)
        {
            string val = "";
            var propList = typeof(T).GetProperties().ToList();
            foreach (var pi in propList) {
                if (pi.Name.ToLower() != propName.ToLower()) {
                    continue;
                }
                if (pi.PropertyType == typeof(byte[])) {
                    // do not concat
                    // "'System.Byte[]...'" does not work
                    continue;
                }
                var v = pi.GetValue(t, null);
                if (v != null) {
                    val = v.ToString();
                }
                // Quotes are added even when the value was null, so a null string or DateTime
                // property yields '' rather than an empty result. DateTime text follows the
                // current culture's ToString format.
                if (pi.PropertyType == typeof(string) || pi.PropertyType == typeof(DateTime)) {
                    var val2 = val.Replace("'", "''");
                    val = string.Format("'{0}'", val2);
                }
            }
            return val;
        }

        public static string GetCmdWhereOr(string fieldName, List<int> list)
        {
            // An empty list is logged and returns an empty string, so callers must not insert the
            // result into a WHERE clause without checking it.
            if (list.Count == 0)
            {
                const string msg = "error: list.Count==0";
                LogException.AddLog(msg, new StackFrame());
                return "";
            }
            // The first value has no "or" in front; each further value adds one. Field Id with [3,
            // 5] gives "[Id] = 3 or [Id] = 5".
            var where = string.Format("[{0}] = {1}", fieldName, list[0]);
            if (list.Count > 1)
            {
                for (var i = 1; i < list.Count; i++)
                {
                    where += string.Format(" or [{0}] = {1}", fieldName, list[i]);
                }
            }
            return where;
        }

        public static string GetCmdWhereOr(string fieldName, List<Guid> list)
        {
            if (list.Count == 0) {
                const string msg = "error: list.Count==0";
                LogException.AddLog(msg, new StackFrame());
                return "";
            }
            // Same pattern as the int version, but every Guid is put in single quotes: "[Key] =
            // 'g1' or [Key] = 'g2'".
            var where = string.Format("[{0}] = '{1}'", fieldName, list[0]);
            if (list.Count > 1) {
                for (var i = 1; i < list.Count; i++) {
                    where += string.Format(" or [{0}] = '{1}'", fieldName, list[i]);
                }
            }
            return where;
        }
        #endregion

        #region ext method
        public void SetCmdTop(int topVal)
        {
            // Stored for the command builders. ClearSettings sets it back to 0, and the GetItem
            // and GetInt methods force it to 1.
            _topVal = topVal;
        }

        public void SetCmdOrderBy(string columnName, OrderType orderType = OrderType.Asc)
        {
            // An empty or null column name leaves any earlier ORDER BY in place.
            if (!string.IsNullOrEmpty(columnName))
            {
                var orderStr = "ASC";
                if (orderType == OrderType.Desc)
                    orderStr = "DESC";
                // Only one ordering is held, and each call replaces it. ("RegDate", Desc) gives
                // "order by [RegDate] DESC".
                _orderBy = string.Format("order by [{0}] {1}", columnName, orderStr);
            }
        }

        public void SetCmdOrderBy<T>(System.Linq.Expressions.Expression<Func<T, int>> expression, OrderType orderType = OrderType.Asc) {
            var columnName = "";
            // The body must be plain member access such as x => x.Id. Any other body leaves the
            // name empty, and the call then changes nothing.
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) columnName = exprOperation.Member.Name;
            if (string.IsNullOrEmpty(columnName)) return;

            SetCmdOrderBy(columnName, orderType);
        }

        /// <summary>
        /// 	x=&gt;x.RegDate)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="orderType"></param>
        public void SetCmdOrderBy<T>(System.Linq.Expressions.Expression<Func<T, DateTime>> expression, OrderType orderType = OrderType.Asc) {
            var columnName = "";
            // Same member-access rule as the int overload. It is needed because an int and a
            // DateTime property need separate expression types.
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) columnName = exprOperation.Member.Name;
            if (string.IsNullOrEmpty(columnName)) return;

            SetCmdOrderBy(columnName, orderType);
        }

        /// <summary>
        /// add Insert parameter
        /// </summary>
        public void AddCmdInsert(string columnName, object columnData)
        {
            // Appends to ListInsert with "=" through SetCommon, which builds the ColumnNameData
            // entry.
            SqlSelectSetList.SetCommon(columnName, columnData, "=", ListInsert);
        }

        public void AddCmdInsert<T>(System.Linq.Expressions.Expression<Func<T, DateTime>> expression, DateTime value)
        {
            var propName = "";
            // Only member-access bodies give a column name; anything else is ignored and nothing
            // is added.
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;
            if (string.IsNullOrEmpty(propName)) return;

            SqlSelectSetList.SetCommon(propName, value, "=", ListInsert);
        }

        /// <summary>
        /// Left outer join on Guid keys. Only one join is kept, and each call overwrites it.
        /// </summary>
        public void AddCmdLefOuterJoin<T, TE>(System.Linq.Expressions.Expression<Func<T, Guid>> expression, System.Linq.Expressions.Expression<Func<TE, Guid>> expression2) {
            var name = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            // If either expression is not member access, the method returns before _leftOuterJoin
            // is touched, so an earlier join stays.
            if (exprOperation == null) return;
            name = exprOperation.Member.Name;
            var table1 = this.GetTableNameWithSchema<T>();

            var name2 = "";
            var exprOperation2 = expression2.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation2 == null) return;
            name2 = exprOperation2.Member.Name;
            var table2 = this.GetTableNameWithSchema<TE>();


            // With types Order and Customer and no schemas, this gives "LEFT OUTER JOIN Customer
            // ON Order.CustomerId = Customer.Id". The names are not bracketed.
            _leftOuterJoin = string.Format("LEFT OUTER JOIN {0} ON {1}.{2} = {0}.{3}", table2, table1, name, name2);
        }

        /// <summary>
        /// Same as the Guid overload, for int key columns.
        /// </summary>
        public void AddCmdLefOuterJoin<T, TE>(System.Linq.Expressions.Expression<Func<T, int>> expression, System.Linq.Expressions.Expression<Func<TE, int>> expression2) {
            var name = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation == null) return;
            name = exprOperation.Member.Name;
            var table1 = this.GetTableNameWithSchema<T>();

            var name2 = "";
            var exprOperation2 = expression2.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation2 == null) return;
            name2 = exprOperation2.Member.Name;
            var table2 = this.GetTableNameWithSchema<TE>();


            _leftOuterJoin = string.Format("LEFT OUTER JOIN {0} ON {1}.{2} = {0}.{3}", table2, table1, name, name2);
        }

        

        /// <summary>
        /// These overloads take two to nine parameterless expressions of different types and pass
        /// them, with this instance, to SqlInsert.AddCmdInsert.
        /// </summary>
        public void AddCmdInsert<T, T2>(System.Linq.Expressions.Expression<Func<T>> expr, System.Linq.Expressions.Expression<Func<T2>> expr2)
        {
            SqlInsert.AddCmdInsert(expr, expr2, this);
        }

        public void AddCmdInsert<T, T2, T3>(
            System.Linq.Expressions.Expression<Func<T>> expr,
            System.Linq.Expressions.Expression<Func<T2>> expr2,
            System.Linq.Expressions.Expression<Func<T3>> expr3
            )
        {
            SqlInsert.AddCmdInsert(expr, expr2, expr3, this);
        }

        public void AddCmdInsert<T, T2, T3, T4>(
            System.Linq.Expressions.Expression<Func<T>> expr,
            System.Linq.Expressions.Expression<Func<T2>> expr2,
            System.Linq.Expressions.Expression<Func<T3>> expr3,
            System.Linq.Expressions.Expression<Func<T4>> expr4            )
        {
            SqlInsert.AddCmdInsert(expr, expr2, expr3, expr4, this);
        }

        public void AddCmdInsert<T, T2, T3, T4, T5>(
            System.Linq.Expressions.Expression<Func<T>> expr,
            System.Linq.Expressions.Expression<Func<T2>> expr2,
            System.Linq.Expressions.Expression<Func<T3>> expr3,
            System.Linq.Expressions.Expression<Func<T4>> expr4,
            System.Linq.Expressions.Expression<Func<T5>> expr5)
        {
            SqlInsert.AddCmdInsert(expr, expr2, expr3, expr4, expr5, this);
        }

        public void AddCmdInsert<T, T2, T3, T4, T5, T6>(
            System.Linq.Expressions.Expression<Func<T>> expr,
            System.Linq.Expressions.Expression<Func<T2>> expr2,
            System.Linq.Expressions.Expression<Func<T3>> expr3,
            System.Linq.Expressions.Expression<Func<T4>> expr4,
            System.Linq.Expressions.Expression<Func<T5>> expr5,
            System.Linq.Expressions.Expression<Func<T6>> expr6)
        {
            SqlInsert.AddCmdInsert(expr, expr2, expr3, expr4, expr5, expr6, this);
        }

        public void AddCmdInsert<T, T2, T3, T4, T5, T6, T7>(
            System.Linq.Expressions.Expression<Func<T>> expr,
            System.Linq.Expressions.Expression<Func<T2>> expr2,
            System.Linq.Expressions.Expression<Func<T3>> expr3,
            System.Linq.Expressions.Expression<Func<T4>> expr4,
            System.Linq.Expressions.Expression<Func<T5>> expr5,
            System.Linq.Expressions.Expression<Func<T6>> expr6,
            System.Linq.Expressions.Expression<Func<T7>> expr7)
        {
            SqlInsert.AddCmdInsert(expr, expr2, expr3, expr4, expr5, expr6, expr7, this);
        }

        public void AddCmdInsert<T, T2, T3, T4, T5, T6, T7, T8>(
            System.Linq.Expressions.Expression<Func<T>> expr,
            System.Linq.Expressions.Expression<Func<T2>> expr2,
            System.Linq.Expressions.Expression<Func<T3>> expr3,
            System.Linq.Expressions.Expression<Func<T4>> expr4,
            System.Linq.Expressions.Expression<Func<T5>> expr5,
            System.Linq.Expressions.Expression<Func<T6>> expr6,
            System.Linq.Expressions.Expression<Func<T7>> expr7,
            System.Linq.Expressions.Expression<Func<T8>> expr8)
        {
            SqlInsert.AddCmdInsert(expr, expr2, expr3, expr4, expr5, expr6, expr7, expr8, this);
        }
        
        public void AddCmdInsert<T, T2, T3, T4, T5, T6, T7, T8, T9>(
            System.Linq.Expressions.Expression<Func<T>> expr,
            System.Linq.Expressions.Expression<Func<T2>> expr2,
            System.Linq.Expressions.Expression<Func<T3>> expr3,
            System.Linq.Expressions.Expression<Func<T4>> expr4,
            System.Linq.Expressions.Expression<Func<T5>> expr5,
            System.Linq.Expressions.Expression<Func<T6>> expr6,
            System.Linq.Expressions.Expression<Func<T7>> expr7,
            System.Linq.Expressions.Expression<Func<T8>> expr8,
            System.Linq.Expressions.Expression<Func<T9>> expr9)
        {
            SqlInsert.AddCmdInsert(expr, expr2, expr3, expr4, expr5, expr6, expr7, expr8, expr9, this);
        }

        public void AddCmdInsert<T>(System.Linq.Expressions.Expression<Func<T>> expr)
        {
            // Single-expression form of the same delegation to SqlInsert.
            SqlInsert.AddCmdInsert(expr, this);
        }

        /// <summary>
        /// A List argument binds here rather than to AddCmdInsert&lt;T&gt;(T), because
        /// List&lt;T&gt; is the more specific match. Its items are appended to
        /// ListObjectInsertTemp, which ClearSettings empties.
        /// </summary>
        public void AddCmdInsert<T>(List<T> listt)
        {
            foreach (var t in listt)
            {
                ListObjectInsertTemp.Add(t);
            }
        }

        public void AddCmdInsert<T>(T t)
        {
            // Queued in _listAddCmdInsert, which ClearSettings leaves untouched, so items stay
            // queued across commands.
            _listAddCmdInsert.Add(t);
        }

        /// <summary>
        /// 	x=&gt;x.Active)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, bool>> expression, bool value)
        {
            // A bool is stored as 1 or 0, so x => x.Active with true adds column Active with value
            // 1.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;
            int i = 0;
            if (value)
                i = 1;
            if (string.IsNullOrEmpty(propName)) return;

            AddCmdUpdate(propName, i);
        }

        /// <summary>
        /// 	x=&gt;x.Active)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, bool?>> expression, bool? value)
        {
            // Unlike the bool overload, the nullable value is passed on as it is, so null reaches
            // AddCmdUpdate(string, object) unchanged.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;
            
            if (string.IsNullOrEmpty(propName)) return;

            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// 	x=&gt;x.VodsType)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, int?>> expression, int? value)
        {
            // Same member-access pattern: a non-member body leaves the name empty, and the update
            // is skipped without any error.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;

            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// 	x=&gt;x.DateTimeValue)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, DateTime>> expression, DateTime value)
        {
            // Passes the DateTime boxed as object. How it is formatted is left to
            // SqlSelectSetList.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;

            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// obsługuje wartość null
        /// 	x=&gt;x.DateTimeValue, Nullable-of-DateTime
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, DateTime?>> expression, DateTime? value)
        {
            // A null DateTime? is passed through as null, which AddCmdUpdate(string, object) hands
            // to both SetCommon and SetCommonNull.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;

            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// 	x=&gt;x.Guid1, Nullable-of-Guid
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, Guid?>> expression, Guid? value)
        {
            // Nullable Guid: null is passed on unchanged, just like the other nullable overloads.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;

            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// 	x=&gt;x.Guid1)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, Guid>> expression, Guid value)
        {
            // Non-nullable Guid, boxed and passed to AddCmdUpdate(string, object).
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;

            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// add Update parameter
        /// 	x=&gt;x.VodsType)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, int>> expression, int value)
        {
            // Int update; the value is boxed into the object overload.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;

            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// 	x=&gt;x.Long1)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, decimal>> expression, decimal value)
        {
            // Decimal update following the same expression pattern.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;

            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// 	x=&gt;x.Float4)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, decimal>> expression, double value)
        {
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;

            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// 	x=&gt;x.Long1)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, long>> expression, long value)
        {
            // Long update following the same expression pattern.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;

            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// 	x=&gt;x.String1)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, string>> expression, string value)
        {
            // A null string is passed on as null, not turned into an empty string.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;
            
            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// 	x=&gt;x.Double5, Nullable-of-Double
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, double?>> expression, double? value)
        {
            // Nullable double: null goes through unchanged.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;

            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <summary>
        /// 	x=&gt;x.Double5)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T, double>> expression, double value)
        {
            // Double update following the same expression pattern.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;
            
            if (string.IsNullOrEmpty(propName)) return;
            AddCmdUpdate(propName, value);
        }

        /// <typeparam name="T"></typeparam>
        /// <param name="expr"></param>
        public void AddCmdUpdate<T>(System.Linq.Expressions.Expression<Func<T>> expr)
        {
            // Parameterless expression form, delegated with this instance to
            // SqlSelectParamValue.AddCmdUpdate.
            SqlSelectParamValue.AddCmdUpdate(expr, this);
        }

        public void AddCmdUpdate(string columnName, object columnData)
        {
            // Every typed AddCmdUpdate overload ends here. An empty column name adds nothing.
            if (columnName.Length < 1) return;
            // The same pair is given to SetCommon and then to SetCommonNull, in that order, both
            // writing to ListUpdate.
            SqlSelectSetList.SetCommon(columnName, columnData, "=", ListUpdate);
            SqlSelectSetList.SetCommonNull(columnName, columnData, "=", ListUpdate);
        }

        /// <summary>
        /// ColumnNames
        /// </summary>
        public SqlSelect AddCmdGroupBy<T>(System.Linq.Expressions.Expression<Func<T, int>> expr)
        {
            // Returns this so further AddCmd calls can be chained.
            SqlSelectGroupBy.AddCmGroupBy(this, expr);
            return this;
        }

        public SqlSelect AddCmdGroupBy<T>(System.Linq.Expressions.Expression<Func<T, string>> expr)
        {
            // String-column form of GROUP BY, also chainable.
            SqlSelectGroupBy.AddCmGroupBy(this, expr);
            return this;
        }

        public SqlSelect SetCmdMaxMin<T>(System.Linq.Expressions.Expression<Func<T, DateTime?>> expression, bool isMax = true)
        {
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            // A non-member body returns this without adding an entry, so a chain goes on without
            // the MAX/MIN.
            if (exprOperation != null) propName = exprOperation.Member.Name;
            if (string.IsNullOrEmpty(propName)) return this;

            // isMax defaults to true; passing false asks for MIN on the same column.
            var columnMaxMin = new ColumnMaxMin();
            columnMaxMin.ColumnName = propName;
            columnMaxMin.IsMax = isMax;
            ListMaxMin.Add(columnMaxMin);
            return this;
        }

        public SqlSelect SetCmdMaxMin<T>(System.Linq.Expressions.Expression<Func<T, int>> expression, bool isMax = true)
        {
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            // Int-column form, identical apart from the expression type.
            if (exprOperation != null) propName = exprOperation.Member.Name;
            if (string.IsNullOrEmpty(propName)) return this;

            var columnMaxMin = new ColumnMaxMin();
            columnMaxMin.ColumnName = propName;
            columnMaxMin.IsMax = isMax;
            ListMaxMin.Add(columnMaxMin);
            return this;
        }

        #region orientated expression-like where and, equal, contains

        #region DateTime
        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, bool>> expression)
        {
            // The whole predicate is split by SqlPropValSign.GetSignPropValSign into property,
            // value and operator. These are stored like a hand-written AND condition.
            var r = SqlPropValSign.GetSignPropValSign(expression);
            SqlSelectSetList.SetCommon(r.Prop, r.Val, r.Sign, ListWhereAnd);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, DateTime>> expression, DateTime? value, Sign sign = Sign.Equal)
        {
            // DateTime property with a nullable value, delegated to SqlSelectWhere.
            SqlSelectWhere.AddCmdWhereAnd(this, expression, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, long>> expression, long value, Sign sign = Sign.Equal)
        {
            // Long column, delegated with the Sign left for SqlSelectWhere to translate.
            SqlSelectWhere.AddCmdWhereAnd(this, expression, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, double>> expression, double value, Sign sign = Sign.Equal)
        {
            // Double column, delegated to SqlSelectWhere.
            SqlSelectWhere.AddCmdWhereAnd(this, expression, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, DateTime?>> expression, DateTime? value, Sign sign = Sign.Equal)
        {
            // Nullable DateTime property and value.
            SqlSelectWhere.AddCmdWhereAnd(this, expression, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, DateTime>> expression, DateTime value, Sign sign = Sign.Equal)
        {
            // DateTime property with a non-nullable value.
            SqlSelectWhere.AddCmdWhereAnd(this, expression, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, string>> expression, string value, Sign sign = Sign.Equal)
        {
            // String column condition.
            SqlSelectWhere.AddCmdWhereAnd(this, expression, value, sign);
            return this;
        }


        /// <summary>
        /// 	x=&gt;x.Active, Db-bit, SqlDbType.Bit)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, bool>> expression, bool value, Sign sign = Sign.Equal) {
            // The Sign is turned into operator text by GetSignStr. If that gives an empty string,
            // no condition is added and the chain goes on.
            var signStr = SqlSelectWhere.GetSignStr(sign);
            if (!string.IsNullOrEmpty(signStr))
                return AddCmdWhereAnd(expression, value, signStr);
            return this;
        }

        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, bool>> expression, bool value, string sign) {
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            // The value stays a bool, boxed into the (string, object, string) overload. How it is
            // written into SQL depends on SqlSelectSetList.
            if (exprOperation != null) propName = exprOperation.Member.Name;
            if (string.IsNullOrEmpty(propName)) return this;

            AddCmdWhereAnd(propName, value, sign);
            return this;
            
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, int?>> expression, int? value, Sign sign = Sign.Equal)
        {
            // Nullable int column, delegated to SqlSelectWhere.
            SqlSelectWhere.AddCmdWhereAnd(this, expression, value, sign);
            return this;
        }

        /// <summary>
        /// x=&gt;x.Int1, int, SqlDbType.Int)
        /// </summary>
        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, int>> expression, int value, Sign sign = Sign.Equal)
        {
            // Int column with a Sign, delegated to SqlSelectWhere.
            SqlSelectWhere.AddCmdWhereAnd(this, expression, value, sign);
            return this;
        }

        /// <summary>
        /// x=&gt;x.LayoutType, value, strType)
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, int>> expression, int value, string sign)
        {
            // Int column with an operator given directly as text. It is stored without going
            // through GetSignStr.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;
            if (string.IsNullOrEmpty(propName)) return this;

            AddCmdWhereAnd(propName, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, Guid?>> expression, Guid? value, Sign sign = Sign.Equal) {
            // The Sign is converted to text first; an empty result skips the condition.
            var sign2 = SqlSelectWhere.GetSignStr(sign);
            if (!string.IsNullOrEmpty(sign2))
                return AddCmdWhereAnd(expression, value, sign2);
            return this;
        }

        /// <summary>
        /// 	x=&gt;x.Guid8, Guid.NewGuid().ToString(), SqlDbType.UniqueIdentifier)
        /// </summary>
        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, Guid>> expression, string value, Sign sign = Sign.Equal) {
            // String form of a Guid value: the Sign is translated, and the value is converted to a
            // Guid in the string-sign overload.
            var sign2 = SqlSelectWhere.GetSignStr(sign);
            if (!string.IsNullOrEmpty(sign2))
                return AddCmdWhereAnd(expression, value, sign2);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, Guid>> expression, string value, string sign) {
            // The text is converted by the ToGuid extension and then handled exactly like a Guid
            // value.
            var guid = value.ToGuid();
            return AddCmdWhereAnd(expression, guid, sign);
        }

        /// <summary>
        /// 	x=&gt;x.Guid8, Guid.NewGuid(), SqlDbType.UniqueIdentifier)
        /// </summary>
        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, Guid>> expression, Guid value, Sign sign = Sign.Equal) {
            // Guid value with a Sign: the Sign is translated to text before delegating.
            var sign2 = SqlSelectWhere.GetSignStr(sign);
            if (!string.IsNullOrEmpty(sign2))
                return AddCmdWhereAnd(expression, value, sign2);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, Guid>> expression, Guid value, string sign) {
            // Extracts the property name and stores the Guid boxed as object.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;
            if (string.IsNullOrEmpty(propName)) return this;

            AddCmdWhereAnd(propName, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, Guid?>> expression, Guid? value, string sign) {
            // Nullable Guid; null is stored as given.
            var propName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;
            if (string.IsNullOrEmpty(propName)) return this;

            AddCmdWhereAnd(propName, value, sign);
            return this;
        }



        /// <typeparam name="T"></typeparam>
        /// <param name="expr"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T>> expr, Sign sign = Sign.Equal) {
            // Parameterless expression with a Sign, translated before delegating.
            var signStr = SqlSelectWhere.GetSignStr(sign);
            if (!string.IsNullOrEmpty(signStr))
                return AddCmdWhereAnd(expr, signStr);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T>> expr, string sign) {
            var r = SqlSelectParamValue.GetListParamValue(expr);
            foreach (var listParamValue in r) {
                // Parameter names shorter than two characters, empty ones included, are skipped;
                // every other pair becomes its own AND condition.
                if (listParamValue.Param.Length < 2) { continue; }
                AddCmdWhereAnd(listParamValue.Param, listParamValue.Value, sign);
            }
            return this;
        }

        public SqlSelect AddCmdWhereAndField(string columnName, string columnName2, Sign sign = Sign.Equal) {
            // Compares two columns; the Sign is translated first, and an empty translation adds
            // nothing.
            var signStr = SqlSelectWhere.GetSignStr(sign);
            if (!string.IsNullOrEmpty(signStr))
                return AddCmdWhereAndField(columnName, columnName2, signStr);
            return this;
        }

        public SqlSelect AddCmdWhereAndField(string columnName, string columnName2, string sign) {
            // Stored in ListWhereAndField rather than ListWhereAnd, so the second name is treated
            // as a column, not a value.
            SqlSelectSetList.SetCommonField(columnName, columnName2, sign, ListWhereAndField);
            return this;
        }

        /// <summary>
        /// used with GetByCommand
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="columnData"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public SqlSelect AddCmdWhereAnd(string columnName, object columnData, Sign sign = Sign.Equal) {
            // Column given by name; an untranslatable Sign drops the condition.
            var signStr = SqlSelectWhere.GetSignStr(sign);
            if (!string.IsNullOrEmpty(signStr))
                return AddCmdWhereAnd(columnName, columnData, signStr);
            return this;
        }

        public SqlSelect AddCmdWhereAnd(string columnName, object columnData, string sign)
        {
            // Every AND overload ends in this SetCommon call on ListWhereAnd.
            SqlSelectSetList.SetCommon(columnName, columnData, sign, ListWhereAnd);
            return this;
        }

        public SqlSelect AddCmdWhereAnd<T>(System.Linq.Expressions.Expression<Func<T, int>> expression, List<int> value, Sign sign = Sign.Equal)
        {
            // A list of int values for one column, delegated to SqlSelectWhere.
            SqlSelectWhere.AddCmdWhereAnd(this, expression, value, sign);
            return this;
        }
        #endregion

        /// <summary>
        /// used with GetByCommand
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, string>> expression, string value, Sign sign = Sign.Equal)
        {
            // String column added to the OR conditions.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        /// <summary>
        /// used with GetByCommand
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="value"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, int>> expression, int value, Sign sign = Sign.Equal)
        {
            // Int column added to the OR conditions.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        /// <summary>
        /// Int64
        /// </summary>
        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, long>> expression, long value, Sign sign = Sign.Equal)
        {
            // Long column added to the OR conditions.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        /// <summary>
        /// used with GetByCommand
        /// </summary>
        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, int>> expression, List<string> value, Sign sign = Sign.Equal)
        {
            // Int column matched against a list of strings, delegated to SqlSelectWhere.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, Guid>> expression, List<string> value, Sign sign = Sign.Equal)
        {
            // Guid column matched against a list of strings.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, int>> expression, List<int> value, Sign sign = Sign.Equal)
        {
            // Int column matched against a list of ints.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, int?>> expression, List<int> value, Sign sign = Sign.Equal)
        {
            // Nullable int column matched against a list of ints.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        /// <summary>
        /// select DISTINCT
        /// </summary>
        public SqlSelect AddCmdDistinct<T>(System.Linq.Expressions.Expression<Func<T, int>> expression)
        {
            // Adds the column to ListDistinct through SqlSelectDistinct.
            SqlSelectDistinct.AddCmdDistinct(this, expression);
            return this;
        }


        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, Guid>> expression, List<Guid> value, Sign sign = Sign.Equal)
        {
            // Guid column matched against a list of Guids.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        /// <summary>
        /// used with GetByCommand
        /// </summary>
        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, string>> expression, List<string> value, Sign sign = Sign.Equal)
        {
            // String column matched against a list of strings.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        /// <summary>
        /// used with GetByCommand
        /// </summary>
        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, string>> expression, List<Guid> value, Sign sign = Sign.Equal)
        {
            // String column matched against a list of Guids.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        /// <typeparam name="T"></typeparam>
        /// <param name="expr"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T>> expr, Sign sign = Sign.Equal) { 
            // Parameterless expression with a Sign, translated before the OR pairs are added.
            var signStr = SqlSelectWhere.GetSignStr(sign);
            if (!string.IsNullOrEmpty(signStr))
                return AddCmdWhereOr(expr, signStr);
            return this;
        }

        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T>> expr, string sign)
        {
            var r = SqlSelectParamValue.GetListParamValue(expr);
            foreach (var listParamValue in r)
            {
                // Parameter names shorter than two characters are skipped; every other pair
                // becomes its own OR condition.
                if (listParamValue.Param.Length < 2) { continue; }
                AddCmdWhereOr(listParamValue.Param, listParamValue.Value, sign);
            }
            return this;
        }

        /// <summary>
        /// used with GetByCommand
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="columnData"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public SqlSelect AddCmdWhereOr(string columnName, object columnData, Sign sign = Sign.Equal) { 
            // Column by name; an untranslatable Sign drops the condition.
            var signStr = SqlSelectWhere.GetSignStr(sign);
            if (!string.IsNullOrEmpty(signStr))
                return AddCmdWhereOr(columnName, columnData, signStr);
            return this;
        }

        public SqlSelect AddCmdWhereOr(string columnName, object columnData, string sign)
        {
            // Every OR overload that goes through a column name ends here, writing to ListWhereOr.
            SqlSelectSetList.SetCommon(columnName, columnData, sign, ListWhereOr);
            return this;
        }


        public string GetCmdWhereOr()
        {
            // Builds the OR text from this instance's state through SqlSelectCmd.
            return SqlSelectCmd.GetCmdWhereOr(this);
        }
        #endregion
        #endregion

        /// <summary>
        /// Each list is replaced by a new instance rather than cleared, so a list reference taken
        /// earlier, such as ListObjectInsertTemp, keeps its items. The connection, Cmd, ErrorStr,
        /// IsSetNull and _listAddCmdInsert are not reset.
        /// </summary>
        internal void ClearSettings()
        {
            _orderBy = "";
            _topVal = 0;
            _leftOuterJoin = "";
            ListGroupBy = new List<string>();

            ListUpdate = new List<ColumnNameData>();
            ListWhereOr = new List<ColumnNameData>();
            ListWhereAnd = new List<ColumnNameData>();
            ListWhereAndField = new List<ColumnNameData>();
            ListInsert = new List<ColumnNameData>();
            ListMaxMin = new List<ColumnMaxMin>();
            ListDistinct = new List<ColumnNameData>();
            ListObjectInsertTemp = new List<object>();
        }

        #region count int
        public int GetCountFromTable<T>()
        {
            // The table name comes from the type, with its schema when SqlRefAttribute sets one.
            var tableName = this.GetTableNameWithSchema<T>();
            return GetCountFromTable(tableName);
        }

        public int GetCountFromTable(string tableName)
        {
            // An error already recorded gives -1 without any query, which keeps it apart from a
            // real count of 0.
            if (!string.IsNullOrEmpty(ErrorStr))
                return -1;

            var cmdCount = SqlSelectCmd.GetCount(tableName, this);
            var r = SqlUsing.GetInt(this, cmdCount);
            return r;
        }

        #endregion

        #region Routine
        public List<Routine> GetListRoutine(string tableName)
        {
            // The argument is used as a database name, so "Db1" becomes
            // "Db1.information_schema.routines", which is then read like a table.
            var cmd = string.Format("{0}.information_schema.routines", tableName);
            return GetListFromTable<Routine>(cmd);
        }
        #endregion

        #region list int
        public List<int> GetListIntFromTable<T, TU>(string tableName, System.Linq.Expressions.Expression<Func<T, TU>> expression)
        {
            var columnName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            // A non-member body leaves columnName empty, and the empty name is still passed to the
            // command builder.
            if (exprOperation != null) columnName = exprOperation.Member.Name;

            var list = GetListInt(SqlSelectCmd.GetCommandListValue(tableName, columnName, this));
            return list;
        }

        public List<int> GetListIntFromTable(string tableName, string columnName)
        {
            // First-column values of the built command, converted to int one by one.
            var list = GetListInt(SqlSelectCmd.GetCommandListValue(tableName, columnName, this));
            return list;
        }

        public List<bool> GetListBoolFromTable(string tableName, string columnName) {
            // Bool values via GetListBool, which treats only the text "True" as true.
            var list = GetListBool(SqlSelectCmd.GetCommandListValue(tableName, columnName, this));
            return list;
        }

        public List<string> GetListStrFromTable(string tableName, string columnName)
        {
            // Raw strings from the first column, with row 0 of the array skipped as in GetList.
            var list = GetList(SqlSelectCmd.GetCommandListValue(tableName, columnName, this));
            return list;
        }
        #endregion

        #region count

        /// <summary>
        /// get int value
        /// </summary>
        public int GetInt(string tableName, string columnName)
        {
            // TOP is forced to 1 before the command is built, so only one row is read.
            _topVal = 1;
            SetCmd(tableName, columnName);
            var i = SqlUsing.GetInt(this, Cmd);
            return i;
        }

        /// <summary>
        /// get int value
        /// </summary>
        public int GetInt<T>(System.Linq.Expressions.Expression<Func<T, int>> expression)
        {
            _topVal = 1;
            var columnName = "";
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            // Returns -1 without any query when the body is not member access or the name is
            // empty. _topVal has already been set to 1 by then.
            if (exprOperation == null) return -1;
            columnName = exprOperation.Member.Name;
            var tableName = this.GetTableNameWithSchema<T>();
            if (string.IsNullOrEmpty(columnName)) return -1;

            SetCmd(tableName, columnName);
            var i = SqlUsing.GetInt(this, Cmd);
            return i;
        }

        /// <summary>
        /// get int value
        /// </summary>
        public int GetInt<T>(string columnName)
        {
            _topVal = 1;
            var tableName = this.GetTableNameWithSchema<T>();
            // An empty column name gives -1 without querying.
            if (string.IsNullOrEmpty(columnName)) return -1;

            SetCmd(tableName, columnName);
            var i = SqlUsing.GetInt(this, Cmd);
            return i;
        }


        #endregion

        #region delete table
        /// <summary>
        /// delete data, select where
        /// </summary>
        public void DeleteFromTable<T>()
        {
            // Resolves the table from the type, then builds and runs the delete.
            var tableName = this.GetTableNameWithSchema<T>();
            DeleteFromTable(tableName);
        }

        /// <summary>
        /// delete data, select where
        /// </summary>
        public void DeleteFromTable(string tableName)
        {
            // Builds the DELETE from the pending conditions, then executes it through
            // SqlUsing.Exe, which reads the command from Cmd.
            DeleteFromTableCmd(tableName);
            SqlUsing.Exe(this);
        }

        /// <summary>
        /// delete data, select where, without execute
        /// </summary>
        public void DeleteFromTableCmd(string tableName)
        {
            // Only builds the command text into Cmd; nothing is executed.
            Cmd = SqlSelectCmd.GetDelete(tableName, this);
        }

        public void DeleteFromTableCmd<T>()
        {
            // Type-based form of DeleteFromTableCmd.
            var tableName = this.GetTableNameWithSchema<T>();
            DeleteFromTableCmd(tableName);
        }

        #endregion

        #region update table

        public void UpdateTable<T>()
        {
            // Resolves the table from the type, then builds and runs the update.
            var tableName = this.GetTableNameWithSchema<T>();
            UpdateTable(tableName);
        }

        public void UpdateTable(string tableName)
        {
            // An empty table name returns without building or running anything.
            if (string.IsNullOrEmpty(tableName))
                return;

            UpdateTableCmd(tableName);
            SqlUsing.Exe(this);
        }

        public void UpdateTableCmd(string tableName)
        {
            // Uses the values in ListUpdate and the pending conditions through
            // SqlSelectCmd.GetUpadate; nothing is executed.
            Cmd = SqlSelectCmd.GetUpadate(tableName, this);
        }

        public void UpdateTableCmd<T>()
        {
            var tableName = this.GetTableNameWithSchema<T>();
            // Type-based form; it also only builds Cmd.
            Cmd = SqlSelectCmd.GetUpadate(tableName, this);
        }
        #endregion

        #region TruncateTable backup insert

        /// <param name="pathFolderOrFile"></param>
        /// <returns></returns>
        public string BackupDb(string pathFolderOrFile)
        {
            var dbName = _initCatalog;
           
            // An empty catalog returns this text as the error, with no backup attempted.
            if (string.IsNullOrEmpty(dbName))
                return "string.IsNullOrEmpty(dbName)";
            
            // The file name is the text from Units.GetDataTime, an underscore, the database name
            // and ".bak". With folder D:\bak and catalog Shop, the file is D:\bak\<that
            // text>_Shop.bak.
            var bakFile = Units.GetDataTime() + "_" + dbName + ".bak";
            PathFileTo = System.IO.Path.Combine(pathFolderOrFile, bakFile);
            
            // A path with an extension is taken as the full file name, so D:\bak\shop.bak is used
            // as it is. A folder name containing a dot is treated the same way.
            if (System.IO.Path.HasExtension(pathFolderOrFile))
                PathFileTo = pathFolderOrFile;
            // An existing file stops the backup and returns a message instead of overwriting it.
            if (System.IO.File.Exists(PathFileTo))
                return "File.Exists: " + pathFolderOrFile;

            // Single quotes in the path are doubled for the SQL literal. The database name is
            // inserted without quoting. The path is resolved by the SQL Server process on its own
            // machine.
            var cmdBackup = string.Format("BACKUP DATABASE {0} TO DISK = '{1}' WITH FORMAT, MEDIANAME = '{0}Backup', NAME = 'Full Backup of {0}';", dbName, PathFileTo.Replace("'", "''"));

            Exe(cmdBackup);
            // Returns ErrorStr, which is empty after success only if no earlier error was
            // recorded.
            return ErrorStr;
        }

        /// <param name="tableName"></param>
        public void TruncateTable(string tableName)
        {
            // The table name is appended as given, then run through SqlUsing.Exe.
            Cmd = "TRUNCATE TABLE " + tableName;
            SqlUsing.Exe(this);
        }

        public void InsertIntoTable<T>()
        {
            // Resolves the table from the type and hands over to the string overload.
            var tableName = this.GetTableNameWithSchema<T>();
            InsertIntoTable(tableName);
        }

        public void InsertIntoTable(string tableName)
        {
            // Builds and executes in SqlInsert using this instance's pending insert state.
            SqlInsert.InsertIntoTableCmdExe(tableName, this);
        }

        public void InsertIntoTableCmd<T>()
        {
            var tableName = this.GetTableNameWithSchema<T>();
            // Builds the INSERT command only, without executing it.
            SqlInsert.InsertIntoTableCmd(tableName, this);
        }

        public void InsertIntoTableCmd(string tableName)
        {
            // String-table form: builds the command only.
            SqlInsert.InsertIntoTableCmd(tableName, this);
        }
        #endregion

        #region get item(s) or object from table

        public T GetItem<T>(string tableName)
        {
            // TOP 1 is set before reading. FirstOrDefault gives default(T), null for classes, when
            // no row or an error comes back.
            _topVal = 1;
            return GetListFromTable<T>(tableName).FirstOrDefault();
        }

        /// <typeparam name="T"> typ dla którego </typeparam>
        /// <typeparam name="TU"> typ atrybutu SqlRef znajdującego się nad typem komórek zwracanych</typeparam>
        /// <returns></returns>
        public T GetItem<T, TU>()
        {
            // TU supplies the table name through its type and SqlRefAttribute, while rows are
            // mapped into T.
            var tableName = this.GetTableNameWithSchema<TU>();
            _topVal = 1;
            return GetListFromTable<T>(tableName).FirstOrDefault();
        }

        /// <summary>
        /// get item(s) from table
        /// </summary>
        public T GetItem<T>()
        {
            // Table and row type are both T; TOP 1 is set before reading.
            var tableName = this.GetTableNameWithSchema<T>();
            _topVal = 1;
            return GetListFromTable<T>(tableName).FirstOrDefault();
        }

        public int GetItemId<T>()
        {
            var tableName = this.GetTableNameWithSchema<T>();
            _topVal = 1;
            // Reads the "Id" column; no row gives 0, the default int.
            return GetListIntFromTable(tableName, "Id").FirstOrDefault();
        }

        /// <summary>
        /// pobiera nazwę tabeli ze schematem, na postawie właściwości klasy.
        /// </summary>
        private string GetTableNameWithSchema<T>()
        {
            var schema = "";
            // Searches inherited attributes too. A class Order whose SqlRefAttribute has Schema
            // "sales" gives "sales.Order"; without the attribute it gives "Order". The name is not
            // bracketed.
            var attribute = typeof(T).GetCustomAttributes(typeof(SqlRefAttribute), true).FirstOrDefault() as SqlRefAttribute;
            if (attribute != null)
            {
                schema = attribute.Schema;
            }

            var className = typeof(T).Name;
            if (schema.IsNullOrEmptyFalse())
                return schema + "." + className;
            return className;
        }

        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public virtual List<T> GetListFromTable<T>()
        {
            // Type-based table name, then the timed read in SqlSelectGetListDb.
            var tableName = this.GetTableNameWithSchema<T>();
            return GetListFromTable<T>(tableName);
        }

        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public List<T> GetListFromTableCmd<T>()
        {
            // Type-based table name, then the untimed command read.
            var tableName = this.GetTableNameWithSchema<T>();
            return GetListFromTableCmd<T>(tableName);
        }

        /// <summary>
        /// jeśli true, wykonywane jest sprawdzenie co do nulla "select isnull([Id], '') as cou"
        /// </summary>
        public bool IsSetNull { get => _isSetNull; set => _isSetNull = value; }
        /// <summary>
        /// Backing field for IsSetNull, passed to each GetListFromTable* call.
        /// </summary>
        private bool _isSetNull;

        public List<T> GetListFromTable<T>(string tableName)
        {
            // The helper receives IsSetNull and this instance, including any pending conditions,
            // TOP and ORDER BY.
            return SqlSelectGetListDb.GetListFromTable<T>(tableName, IsSetNull, this);
        }

        /// <summary>
        /// bez mierzenia czasu wykonania
        /// </summary>
        public List<T> GetListFromTableCmd<T>(string tableName)
        {
            // Same arguments as GetListFromTable, but it calls the helper's Cmd variant.
            return SqlSelectGetListDb.GetListFromTableCmd<T>(tableName, IsSetNull, this);
        }

        /// <typeparam name="T">typ dla którego </typeparam>
        /// <typeparam name="TU">typ atrybutu SqlRef znajdującego się nad typem komórek zwracanych</typeparam>
        /// <returns></returns>
        public List<T> GetListFromTable<T, TU>()
        {
            var tableName = this.GetTableNameWithSchema<TU>();
            // TU supplies the table and rows are mapped into T, through the same timed helper.
            return SqlSelectGetListDb.GetListFromTable<T>(tableName, IsSetNull, this);
        }
        #endregion

        private void SetCmd(string tableName, string columnName = "*")
        {
            // Without a column name, "*" is passed to the command builder.
            Cmd = SqlSelectCmd.GetCommandListValue(tableName, columnName, this);
        }

        private static string GetTableNameOnly(string tableName)
        {
            // Brackets are removed and the part after the last dot is kept, so "[dbo].[Order]"
            // gives "Order". With no dot, LastIndexOf returns -1 and the whole name is kept.
            var name = tableName.Replace("[", "").Replace("]", "");
            var indexDot = name.LastIndexOf(".", StringComparison.Ordinal);
            return name.Substring(indexDot + 1, name.Length - indexDot - 1);
        }

        private List<string> GetListColumnIdentity(string tableName)
        {
            var tableNameOnly = GetTableNameOnly(tableName);
            // Matches by table name only, in the current database, so tables with the same name in
            // different schemas share the result.
            const string cmdFormat = "SELECT c.name AS ColumnName FROM sys.objects AS o INNER JOIN sys.columns AS c ON o.object_id = c.object_id WHERE (o.name = '{0}' and c.is_identity=1)";
            var cmdStr = string.Format(cmdFormat, tableNameOnly.Replace("'", "''"));
            // Goes through GetList and therefore GetArrStr, which overwrites Cmd and calls
            // ClearSettings as a side effect.
            var r = GetList(cmdStr);
            return r;
        }

        public void InsertToTable<T>(List<T> list, string tableName)
        {
            // Each item is inserted on its own connection with no shared transaction. Rows
            // inserted before a failure stay, and the loop stops at the first error.
            _errorInsert = "";
            foreach (var l in list)
            {
                if (!string.IsNullOrEmpty(_errorInsert))
                    break;
                InsertToTable(l, tableName);
            }
        }

        public void InsertToTable<T>(T t, string tableName)
        {
            try
            {
                using (var connection = new SqlConnection(_strConnection))
                {
                    // The query has no filter, so the whole table is loaded; only the column names
                    // of the result are used below.
                    var queryTable = string.Format("SELECT * FROM {0}", tableName);

                    var adapter = new SqlDataAdapter();
                    adapter.SelectCommand = new SqlCommand(queryTable, connection);
                    var ds = new DataSet();
                    adapter.Fill(ds, "result_name");
                    var dt = ds.Tables["result_name"];

                    // Columns are matched to properties ignoring case. Columns with no matching
                    // property, and properties with no matching column, are left out.
                    var columns = dt.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToList();
                    var propList = Reflecting.GetProps<T>();

                    var propIndex = new List<PropIndex>();
                    for (int i = 0; i < columns.Count; i++)
                    {
                        var prop = columns[i];
                        var pi = propList.FirstOrDefault(x => x.Name.ToLower() == prop.ToLower());
                        if (pi != null)
                        {
                            propIndex.Add(new PropIndex() { Index = i, PropInfo = pi });
                        }
                    }

                    // Identity columns are removed from the insert list because the server
                    // generates their values.
                    var listId = this.GetListColumnIdentity(tableName);
                    var propIndexInsert = new List<PropIndex>();
                    foreach (var item in propIndex)
                    {
                        if (!listId.Any(x => x.ToLower() == item.PropInfo.Name.ToLower()))
                        {
                            propIndexInsert.Add(item);
                        }

                    }
                    // The column list uses the property names, which match the table's columns
                    // apart from case.
                    var columnNames = string.Join(", ", propIndexInsert.Select(x => x.PropInfo.Name).ToList());
                    var listParamName = new List<string>();
                    // This timeout of 600 seconds is fixed, independent of TimeOutSec.
                    var command = new SqlCommand { Connection = connection, CommandTimeout = 600 };
                    for (var k = 0; k < propIndexInsert.Count; k++)
                    {
                        var propInfo = propIndexInsert[k].PropInfo;
                        // Parameters are named @p0, @p1 and so on in property order, so the VALUES
                        // list lines up with the column list.
                        var paramName = "@p" + k;
                        listParamName.Add(paramName);
                        object v = propInfo.GetValue(t, null);
                        // A null string becomes an empty string, while other null values go to the
                        // database as DBNull.
                        if (v == null && propInfo.PropertyType == typeof(string))
                            v = "";
                        command.Parameters.AddWithValue(paramName, v ?? DBNull.Value);
                    }

                    var columnData = string.Join(", ", listParamName);
                    var queryInsert = string.Format(@"INSERT INTO {0} ({1}) VALUES ({2})", tableName, columnNames, columnData);
                    command.CommandText = queryInsert;
                    // The connection is opened only now. The earlier adapter.Fill opens and closes
                    // a closed connection by itself.
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The message is kept for the list overload's stop check, and CreateLog fills
                // ErrorStr and ErrorStrCmd.
                _errorInsert = ex.Message;
                CreateLog(ex, new StackFrame());
            }
        }

        public string[,] GetArrStr(string command)
        {
            try
            {
                using (var connection = new SqlConnection(_strConnection))
                {
                    var adapter = new SqlDataAdapter();
                    adapter.SelectCommand = new SqlCommand(command, connection);

                    // Cmd is set and the settings are cleared before the query runs, so both
                    // happen even if SqlCommon.GetArrStr throws.
                    Cmd = command;
                    ClearSettings();

                    return SqlCommon.GetArrStr(adapter);
                }
            }
            catch (Exception ex)
            {
                CreateLog(ex, new StackFrame());
                // On failure a 0 by 0 array is returned, which callers such as GetList treat as an
                // empty result.
                return new string[0, 0];
            }
        }

        public DataSet GetDataSet(string command)
        {
            try
            {
                using (var connection = new SqlConnection(_strConnection))
                {
                    var adapter = new SqlDataAdapter();
                    adapter.SelectCommand = new SqlCommand(command, connection);
                    var ds = new DataSet();
                    // The result table is named "result_name". This method does not set Cmd, so an
                    // error is logged with whatever Cmd held before.
                    adapter.Fill(ds, "result_name");
                    return ds;
                }
            }
            catch (Exception ex)
            {
                CreateLog(ex, new StackFrame());
                // Null means failure; the details are in ErrorStr.
                return null;
            }
        }



        /// <summary>
        /// Otwiera połączenie, wykonuje zapytanie select i zwraca wartość jako string (metoda ExecuteScalar obiektu SqlCommand).
        /// </summary>
        /// <param name="cmdStr"></param>
        /// <returns></returns>
        public string GetStr(string cmdStr)
        {
            try
            {
                using (var conn = new SqlConnection(_strConnection))
                {
                    var command = new SqlCommand(cmdStr, conn);
                    // Uses the fixed 600-second timeout.
                    command.CommandTimeout = 600;
                    conn.Open();
                    // ExecuteScalar returns the first column of the first row. Convert.ToString
                    // turns null and DBNull into an empty string, so no row, a NULL value and a
                    // failure all give "".
                    var r = Convert.ToString(command.ExecuteScalar());
                    return r;
                }
            }
            catch (Exception ex)
            {
                CreateLog(ex, new StackFrame());
                return "";
            }
        }

        public bool? GetBool(string cmdStr)
        {
            try
            {
                using (var conn = new SqlConnection(_strConnection))
                {
                    var command = new SqlCommand(cmdStr, conn);
                    command.CommandTimeout = 600;
                    conn.Open();
                    // A value that is not a bool, a NULL or no row makes the cast throw. The catch
                    // then returns null, so null covers both errors and non-bool results.
                    var r = (bool)command.ExecuteScalar();
                    return r;
                }
            }
            catch (Exception ex)
            {
                CreateLog(ex, new StackFrame());
                return null;
            }
        }

        /// <param name="strConnection"></param>
        /// <param name="command"></param>
        /// <returns></returns>
        public static string GetValue(string strConnection, string command)
        {
            // Static, so no instance state is used: errors go only to LogException, and ErrorStr
            // is not set.
            try
            {
                using (var conn = new SqlConnection(strConnection))
                {
                    var command2 = new SqlCommand(command, conn);
                    command2.CommandTimeout = 600;
                    conn.Open();
                    var r = Convert.ToString(command2.ExecuteScalar());
                    return r;
                }
            }
            catch (Exception ex)
            {
                LogException.AddLog(ex.Message, new StackFrame());
                return "";
            }
        }

        /// <param name="cmdStr"></param>
        public void Exe(string cmdStr)
        {
            // The command is stored in Cmd first because SqlUsing.Exe reads it from this instance.
            Cmd = cmdStr;
            SqlUsing.Exe(this);
        }

        public int GetIntFromCmd(string cmd)
        {
            // Passes the command directly without changing Cmd here.
            return SqlUsing.GetInt(this, cmd);
        }

        /// <summary>
        /// System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame(), potrzebne do obsługi okna console.log
        /// </summary>
        internal void CreateLog(Exception ex, StackFrame sf)
        {
            // With MethodName "Shop.Load", ErrorStr reads "[Shop.Load] <message>, (_strConnection:
            // ..., Cmd: ...)". Both error fields are overwritten on each call.
            var m = "";
            if (!string.IsNullOrEmpty(MethodName)) {
                m = string.Format("[{0}] ", MethodName);
            }
            ErrorStr = m + ex.Message + string.Format(", (_strConnection: {0}, Cmd: {1})", _strConnection, Cmd);
            ErrorStrCmd = m + ex.Message + string.Format(", Cmd: {0}",  Cmd);
            // IsLogDisabled only suppresses the log write; ErrorStr and ErrorStrCmd are still set.
            if (IsLogDisabled) return;

            LogException.AddLog(ErrorStrUser, sf);
        }

        internal void StopWatchStart() {
            _sw = new Stopwatch();
            _sw.Start();
            // MiliSecDb reads 0 while a command is running and gets its value only in
            // StopWatchStop.
            MiliSecDb = 0;
        }
        internal void StopWatchStop() {
            _sw.Stop();
            // Stores the elapsed whole milliseconds of the stopwatch created by StopWatchStart.
            MiliSecDb = _sw.ElapsedMilliseconds;
        }

        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, bool>> expression, bool value, Sign sign = Sign.Equal)
        {
            // Bool column added to the OR conditions via SqlSelectWhere.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, Guid>> expression, Guid value, Sign sign = Sign.Equal) {
            // The Sign is translated to text; an empty result adds nothing.
            var sign2 = SqlSelectWhere.GetSignStr(sign);
            if (!string.IsNullOrEmpty(sign2))
                return AddCmdWhereOr(expression, value, sign2);
            return this;
        }

        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, Guid>> expression, string value, Sign sign = Sign.Equal) {
            // The text is converted by ToGuid, then handled like a Guid value with the same Sign.
            var guid = value.ToGuid();
            return AddCmdWhereOr(expression, guid, sign);
        }

        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, Guid>> expression, Guid value, string sign) {
            var propName = "";
            // Extracts the property name and stores the Guid in ListWhereOr as a boxed object.
            var exprOperation = expression.Body as System.Linq.Expressions.MemberExpression;
            if (exprOperation != null) propName = exprOperation.Member.Name;
            if (string.IsNullOrEmpty(propName)) return this;

            AddCmdWhereOr(propName, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, double>> expression, double value, Sign sign = Sign.Equal) {
            // Double column added to the OR conditions.
            SqlSelectWhere.AddCmdWhereOr(this, expression, value, sign);
            return this;
        }

        public SqlSelect AddCmdWhereOr<T>(System.Linq.Expressions.Expression<Func<T, DateTime>> expression, DateTime value, Sign sign = Sign.Equal) {
            // Uses the general AddCmdWhere with ListWhereOr as the target list, unlike the other
            // OR overloads, which call AddCmdWhereOr.
            SqlSelectWhere.AddCmdWhere(this, expression, value, sign, ListWhereOr);
            return this;
        }


    }
}
