using System;
using refSql.SqlMod;

namespace refSql.Tests
{
    /// <summary>
    /// Connection strings for the SQL Server that REFSQL_SQL_SERVER names (the stand-in that
    /// test.sh starts), with a SQL login; each call of NewCatalog makes a fresh database.
    /// </summary>
    static class Db
    {
        public static readonly string Server = Environment.GetEnvironmentVariable("REFSQL_SQL_SERVER") ?? "127.0.0.1,14330";

        public static string ConnStr(string catalog) => $"Data Source={Server};Initial Catalog={catalog};User ID=tests;Password=tests;";

        public static string Master => ConnStr("master");

        public static string NewCatalog(string prefix)
        {
            string name = prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
            SqlCommon.CreateDb(name, Master);
            return ConnStr(name);
        }
    }
}
