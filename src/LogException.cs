/*
 * Static AddLog overloads each build a new LogException and prepend one line to the log file. That
 * line carries the caller's class, method and source position taken from the StackFrame, the
 * logged text, process and disk figures, and the assembly's path. Instance methods append lines
 * instead. Each write swaps in a fresh _listLines and re-points SaveException at it, so only that
 * line is written. The log path is static in SaveException, so setting it anywhere affects every
 * instance. The first construction in a process also appends a line with the application's base
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using refSql.Cl;
using refSql.SqlMod;

namespace refSql
{
    /// <summary>
    /// Writes log lines to a text file; the path of the file is set manually.
    /// </summary>
    public class LogException
    {
        const string Info = "Info";
        /// <summary>
        /// This flag is static, so it is shared by all instances. Every constructor resets it and
        /// every logging call sets it, so IfExceptionExist reports the process-wide value last
        /// written.
        /// </summary>
        private static bool _ifExceptionExist;
        /// <summary>
        /// Shared by reference with _fileException and _saveException, and replaced by a new list
        /// before each write.
        /// </summary>
        List<string> _listLines = new List<string>();
        ListStrCl _listStrCl = new ListStrCl();
        /// <summary>
        /// Static flag used only so the config info line is written once per process, by the first
        /// constructor.
        /// </summary>
        private static int _addInfoCount;
        FileException _fileException = new FileException();
        SaveException _saveException = new SaveException();
        Reflecting _reflecting = new Reflecting();
        public LogException()
        {
            _fileException.InitSetListStr(_listLines);
            _saveException.InitSetListStr(_listLines);
            _ifExceptionExist = false;
            // The file is created at the current path here, which matters because SaveLogToBegin
            // writes nothing when the file is missing.
            _saveException.CreateNewFile();
            if (_addInfoCount == 0)
            {
                _addInfoCount++;
                AddInfoConfigHomePage();
            }
        }

        /// <summary>
        /// Properties are joined as "[Prop]=Value" with single spaces, so two properties give
        /// "[A]=1 [B]=x".
        /// </summary>
        public static void AddLogPropValue<T>(T t, StackFrame sf)
        {
            List<PropValue> list = ReflectingPropValue.GetListPropValue(t, false);
            string str = "";
            foreach (PropValue propValue in list)
            {
                var prefix = str == "" ? "" : " ";
                str += prefix + string.Format("[{0}]={1}", propValue.Prop, propValue.Value);
            }
            AddLog(str, sf: sf);
        }
        public static void AddLog<T, TE>(string str,
            Expression<Func<T>> expr, Expression<Func<TE>> expr2, StackFrame sf)
        {
            string param1 = GetVarVal(expr);
            string param2 = GetVarVal(expr2);
            // The result is the message, ", ", then the first expression's pairs, " ||| " and the
            // second expression's pairs.
            str = str + ", " + param1 + " ||| " + param2;
            // Each call builds a fresh instance, so constructor side effects (flag reset, file
            // creation, first config line) run every time.
            var log = new LogException();
            log.AddExceptionToBegin(str, sf);
        }

        public static void AddLog<T>(string str, Expression<Func<T>> expr, StackFrame sf)
        {
            string param = GetExprStr(expr);
            str = str + ", " + param;
            var log = new LogException();
            log.AddExceptionToBegin(str, sf);
        }
        public static void AddLog<T, TE>(Expression<Func<T>> expr, Expression<Func<TE>> expr2, StackFrame sf)
        {
            string param1 = GetExprStr(expr);
            string param2 = GetExprStr(expr2);
            var log = new LogException();
            // The two expressions' pairs are joined with " : ".
            string str = param1 + " : " + param2;
            log.AddExceptionToBegin(str, sf);
        }
        public static void AddLog<T>(Expression<Func<T>> expr, StackFrame sf)
        {
            string param = GetExprStr(expr);
            var log = new LogException();
            log.AddExceptionToBegin(param, sf);
        }

        private static string GetExprStr<T>(Expression<Func<T>> expr)
        {
            return GetVarVal(expr);
        }
        /// <summary>
        /// Each pair becomes "[Param] = Value", joined by " : ", so two pairs give "[a] = 1 : [b] =
        /// 2". An empty list gives "".
        /// </summary>
        private static string GetVarVal<T>(Expression<Func<T>> expr)
        {
            string str = "";
            List<ParamVal> list = SqlSelectParamValue.GetListParamValue<T>(expr);
            foreach (ParamVal paramVal in list)
            {
                if (!string.IsNullOrEmpty(str)) str += " : ";
                str += string.Format("[{0}] = {1}", paramVal.Param, paramVal.Value);
            }
            return str;
        }

        public static void AddLog(string str, StackFrame sf)
        {
            var log = new LogException();
            log.AddExceptionToBegin(str, sf);
        }

        public LogException(string path)
        {
            // The static path is set before anything else. Unlike the default constructor, this
            // one does not create the file up front.
            _saveException.SetPath(path);
            _fileException.InitSetListStr(_listLines);
            _saveException.InitSetListStr(_listLines);
            _ifExceptionExist = false;
            if (_addInfoCount == 0)
            {
                _addInfoCount++;
                AddInfoConfigHomePage();
            }
        }

        public string PathFile()
        {
            // The path is static, so every instance returns the same value.
            return SaveException.PathFile;
        }

        public void SetPath(string path)
        {
            _saveException.SetPath(path);
        }
        public bool IfExceptionExist()
        {
            return _ifExceptionExist;
        }
        public void FileException(string path)
        {
            // A fresh list, as for each logged line, so only this check's lines are looked at.
            _listLines = new List<string>();
            _fileException.InitSetListStr(_listLines);
            _saveException.InitSetListStr(_listLines);
            _fileException.CheckFile(path);
            // A non-empty list here means CheckFile found a problem; the lines are appended
            // to the end of the log.
            if (_listLines.Count != 0)
            {
                // The flag is set only when CheckFile found a problem.
                _ifExceptionExist = true;
                _saveException.SaveLog();
            }
        }
        void AddExceptionToBegin(string str, StackFrame sf)
        {
            // Line and column are 0 when the frame has no source information; in that case the
            // position is left out of the line.
            string classMethodValue = "[" + Reflecting.GetClassMethodValue(sf) + "] ";
            int lineNumber = sf.GetFileLineNumber();
            int columnNumber = sf.GetFileColumnNumber();
            string lineColumn = $"[{lineNumber}/{columnNumber}] ";
            var usage = new Usage();
            string strProcess = (" | CurrentProcess: " + usage.CpuMem);
            string strDisk = (" | FreeSpace: " + SysOp.GetTotalFreeSpaceCdesc());
            // CodeBase is a file URI. UriBuilder takes its path part, and UnescapeDataString turns
            // escapes such as "%20" back into characters.
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            var uri = new UriBuilder(codeBase);
            string strFile = string.Format(@"  [{0}]", Uri.UnescapeDataString(uri.Path));

            var builder = new System.Text.StringBuilder();
            builder.Append(classMethodValue);
            if (lineNumber > 0 || columnNumber > 0) builder.Append(lineColumn);
            builder.Append(str);
            builder.Append(strProcess);builder.Append(strDisk);
            builder.Append(strFile);
            
            // The flag is set before saving, so it reads true even if the write is skipped.
            _ifExceptionExist = true;
            SaveLineNewToBegin(builder.ToString());
        }
        public void AddException(string title, string str = "")
        {
            _ifExceptionExist = true;
            // With str empty, only the title is logged.
            if (str != "") title = title + " : " + str;
            SaveLineNew(title);
        }
        private void SaveLineNewToBegin(string strOut)
        {
            // A fresh list means only this one line reaches the file, placed ahead of the existing
            // content.
            _listLines = new List<string>();
            _saveException.InitSetListStr(_listLines);
            _listStrCl.AddToListException(_listLines, strOut);
            _saveException.SaveLogToBegin();
        }
        private void SaveLineNew(string strOut)
        {
            _listLines = new List<string>();
            _saveException.InitSetListStr(_listLines);
            _listStrCl.AddToListException(_listLines, strOut);
            _saveException.SaveLog();
        }
        /// <summary>
        /// Adds to whatever _listLines currently holds and then appends it. In the constructors
        /// that list is still empty, so only the config line is written.
        /// </summary>
        public void AddInfoConfigHomePage()
        {
            string strPathApp = AppDomain.CurrentDomain.BaseDirectory;
            string strPathSetting = string.Format("{0}: ExecutablePath = {1}", "Config", strPathApp);
            _listStrCl.AddToListException(_listLines, strPathSetting);
            _saveException.SaveLog();
        }
        public void AddInfo(StackFrame sf)
        {
            var classMethod = Reflecting.GetClassMethodValue(sf);

            string str = string.Format("{0}: {1}...", Info, classMethod);
            SaveLineNew(str);
        }
        /// <summary>
        /// The expression body must be a field read on a captured object, such as () =&gt;
        /// someLocal. A property or other body makes a cast throw InvalidCastException, and a null
        /// field value throws on ToString.
        /// </summary>
        public void AddInfo<T>(StackFrame sf, Expression<Func<T>> expr)
        {
            var classMethod = Reflecting.GetClassMethodValue(sf);
            MemberExpression member = (MemberExpression)expr.Body;
            string nameResource = member.Member.Name;
            string valueResource = ((FieldInfo)member.Member).GetValue(((ConstantExpression)member.Expression).Value).ToString();
            string fieldNameValue = nameResource + "= " + valueResource;
            string str = string.Format("{0}: {1} // {2}", Info, classMethod, fieldNameValue);
            SaveLineNew(str);
        }
        private string GetClassMethodStr(StackFrame sf)
        {
            Type declaringType = sf.GetMethod().DeclaringType;
            string methodName = sf.GetMethod().Name;
            if (declaringType != null)
            {
                string className = declaringType.ToString();
                return className + ">> " + methodName;
            }
            else return "!!!declaringType==null";
        }
    }
}
