/*
 * Offers two string helpers for connection strings: one collapses doubled backslashes, the other
 * reads the value of a named key.
 */
using System;
using System.Linq;

namespace refSql.SqlMod
{
    /// <summary>
    /// SqlSelectConn
    /// </summary>
    public class SqlSelectConn
    {
        /// <summary>
        /// GetConnectionValid
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetConnectionValid(string str)
        {
            // Loops until no pair remains, so a run of any length shrinks to one: four backslashes
            // become two after one pass and one after the next.
            while (str.Contains(@"\\"))
            {
                str = str.Replace(@"\\", @"\");
            }

            return str;
        }

        /// <summary>
        /// ex: GetProp("Data Source", @"Data Source=SERVER\SQLEXPRESS;User ID=user;Password=password;Initial Catalog=Database");
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="_strConnection"></param>
        /// <returns></returns>
        public static string GetProp(string prop, string _strConnection)
        {
            string str = "";

            string[] arr = _strConnection.Split(';');
            foreach (string pair in arr)
            {
                string[] item = pair.Split('=');
                if (item.Any())
                {
                    // Keys match exactly and case-sensitively, a later match overwrites an earlier
                    // one, and a missing key leaves the empty string.
                    if (item[0] == prop)
                    {
                        str = item[1];
                    }
                }
            }

            return str;
        }
    }
}
