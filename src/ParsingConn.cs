using System;
using System.Collections.Generic;
using System.Linq;
using refSql;
using refSql.Cl;
using refSql.SqlMod;

namespace refSql
{
    /// <summary>
    /// Converts between connection-string text, a ConnStr and key=value lists split on ";" and "=".
    /// </summary>
    public class ParsingConn
    {
        /// <summary>
        /// Creates ConnectionString
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="initCat"></param>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static ResErr<ConnStr> GetConnStr(string conn, string initCat, string login, string password)
        {
            ResErr<ConnStr> res = ParsingConn.GetConnStr(conn);
            // A parse error is passed back unchanged; otherwise the catalog, login and password
            // override those found in conn.
            if (res.Err.IsNullOrEmptyFalse()) return res;
            ConnStr connStr = res.Ti;

            connStr.UserId = login;
            connStr.Password = password;
            connStr.InitialCatalog = initCat;

            return new ResErr<ConnStr> {Ti = connStr};
        }

        public static string GetStringFromConnStr(ConnStr connStr)
        {
            // Always emits SQL login credentials and turns on MultipleActiveResultSets; other keys
            // from the original string are lost.
            string connString =
                $"Data Source={connStr.DataSource};Initial Catalog={connStr.InitialCatalog};User ID={connStr.UserId};Password={connStr.Password};MultipleActiveResultSets=True;";
            return connString;
        }

        /// <summary>
        /// Получает объект типа  ConnStr из строкового повторения ConnStr
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static ResErr<ConnStr> GetConnStr(string str)
        {
            if (str.IsNullOrEmpty()) return new ResErr<ConnStr> {Err = "str.IsNullOrEmpty()"};
            ConnStr connStr = new ConnStr();

            List<PropValue> listProp = ParsingConn.GetListPropVal(str);

            if (listProp.Count == 0) return new ResErr<ConnStr> {Err = "listProp.Count==0"};

            PropValue dataSource =
                listProp.FirstOrDefault(x => x.Prop.IsEqualIgnoreCase("Data Source"));
            if (dataSource != null) connStr.DataSource = dataSource.Value;

            PropValue initialCatalog =
                listProp.FirstOrDefault(x => x.Prop.IsEqualIgnoreCase("Initial Catalog"));
            if (initialCatalog != null) connStr.InitialCatalog = initialCatalog.Value;

            PropValue login = listProp.FirstOrDefault(x => x.Prop.IsEqualIgnoreCase("User ID"));
            if (login != null) connStr.UserId = login.Value;

            PropValue pass = listProp.FirstOrDefault(x => x.Prop.IsEqualIgnoreCase("Password"));
            if (pass != null) connStr.Password = pass.Value;

            return new ResErr<ConnStr> {Ti = connStr};
        }

        /// <summary>
        /// Ищет свойство property и если находит, заменяет его значение на value; возвращает строку со всеми свойствами
        /// </summary>
        /// <param name="str"></param>
        /// <param name="property"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string UpdateValue(string str, string property, string value)
        {
            List<PropValue> listProp = ParsingConn.GetListPropVal(str);

            // The property name is matched case-sensitively, unlike GetConnStr; when it is not
            // found the string is rebuilt with no change.
            PropValue propVal = listProp.FirstOrDefault(x => x.Prop == property);
            if (propVal != null)
            {
                propVal.Value = value;
            }

            // Entries without "=" were dropped while parsing, so the rebuilt string can be
            // shorter than the input.
            string s = GetString(listProp);
            return s;
        }


        /// <param name="propVal"></param>
        /// <returns></returns>
        public static string GetString(List<PropValue> propVal)
        {
            string s = "";
            foreach (PropValue pv in propVal)
            {
                // The separator goes only between items, so there is no trailing ";".
                if (s.IsNullOrEmptyFalse()) s += ";";
                s += $"{pv.Prop}={pv.Value}";
            }
            return s;
        }

        /// <summary>
        /// Получает список свойств - значений из строки
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static List<PropValue> GetListPropVal(string str)
        {
            List<PropValue> listProp = new List<PropValue>();
            List<string> listRes = ParsingConn.GetListItemFromString(str, ";");

            foreach (string itemInternal in listRes)
            {
                List<string> listInternal = ParsingConn.GetListItemFromString(itemInternal, "=");

                // An entry with no "=", such as an empty one from a trailing ";", is skipped; the
                // value runs from the first "=", so it may hold "=" itself.
                if (listInternal.Count < 2) continue;

                string prop = listInternal[0];
                string val = string.Join("=", listInternal.Skip(1));

                listProp.Add(new PropValue {Prop = prop, Value = val});
            }

            return listProp;
        }
        private static bool IsEnglishLetter(char c)
        {
            return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
        }

        /// <summary>
        /// Strips leading characters that are not English letters, so the first property name
        /// starts clean; a final single character is never removed.
        /// </summary>
        private static string GetFromFirstLetter(string msg)
        {
            string s = "";
            if (msg.Length > 1) s = msg.Substring(0, 1);

            bool isNotLetter = s.Length> 0 && !ParsingConn.IsEnglishLetter(s.ToCharArray()[0]);
            if (isNotLetter) msg = msg.Substring(1, msg.Length - 1);

            while (isNotLetter)
            {
                s = "";
                if (msg.Length > 1) s = msg.Substring(0, 1);
                isNotLetter = s.Length> 0 && !ParsingConn.IsEnglishLetter(s.ToCharArray()[0]);
                if (isNotLetter) msg = msg.Substring(1, msg.Length - 1);
            }

            return msg;
        }

        /// <summary>
        /// Опертаор создает объект из строковго повторенмия объекта
        /// </summary>
        /// <typeparam name="T">Type of object</typeparam>
        /// <param name="str"></param>
        /// <returns></returns>
        public static T GetInstance<T>(string str)
        {
            // T needs a public parameterless constructor; empty input returns the
            // default-constructed object.
            T t = (T)Activator.CreateInstance(typeof(T));

            if (str.IsNullOrEmpty()) return t;

            str = ParsingConn.GetFromFirstLetter(str);

            List<string> listRes = ParsingConn.GetListItemFromString(str,";");
            foreach (string itemInternal in listRes)
            {
                List<string> listInternal = ParsingConn.GetListItemFromString(itemInternal, "=");
                
                if (listInternal.Count < 2) continue;

                string prop = listInternal[0];
                string val = string.Join("=", listInternal.Skip(1));
                Reflecting.SetPropValue(t, prop, val);
            }
            return t;
        }



        /// <summary>
        /// Получает список из строки, делит строку на подстроки по разделителю separator
        /// </summary>
        /// <param name="str"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        private static List<string> GetListItemFromString(string str, string separator)
        {
            List<int> indexList = str.AllIndexesOf(separator).ToList();
            // The null check comes after AllIndexesOf, so a null str reaches that call first.
            if (str.IsNullOrEmpty()) return new List<string>();

            indexList.Insert(0, 0);
            indexList.Add(str.Length);

            List<string> listRes = new List<string>();

            for (int i = 0; i < indexList.Count - 1; i++)
            {
                int startIndex = indexList[i];
                // This is the end index of the slice, not its length; for "a;b" the bounds 0,1,3
                // give "a" and "b".
                int len = indexList[i + 1];

                // Every slice after the first skips the separator character, which works only for
                // one-character separators.
                int sh = startIndex > 0 ? 1 : 0;

                string s = str.Substring(startIndex + sh, len - sh - startIndex);
                listRes.Add(s);
            }

            return listRes;
        }


        /// <summary>
        /// Функция создает из объекта его строковое представление
        /// </summary>
        /// <typeparam name="T">Type of object</typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string GetString<T>(T t)
        {
            List<PropValue> lt = ReflectingPropValue.GetListPropValue(t, false);
            string s = "";
            foreach (PropValue pv in lt)
            {
                if (s.IsNullOrEmptyFalse()) s += ";";
                s += $"{pv.Prop}={pv.Value}";
            }
            return s;
        }
    }
}
