using System;
using System.IO;
using refSql;
using refSql.SqlMod;

namespace refSql.Example
{
    public class Product
    {
        public string Name { get; set; }
        public int Price { get; set; }
    }

    /// <summary>
    /// refSql as a caller uses it: a database and a table from a class, a few objects in, and
    /// back out with a where and an order. The server comes from REFSQL_SQL_SERVER.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            new LogException(Path.Combine(Path.GetTempPath(), "refSqlExample.log"));
            string server = Environment.GetEnvironmentVariable("REFSQL_SQL_SERVER") ?? "127.0.0.1,14330";
            string master = $"Data Source={server};Initial Catalog=master;User ID=example;Password=example;";
            if (SqlCommon.IsDbExists("Shop", master) != true) SqlCommon.CreateDb("Shop", master);

            var sql = new SqlSelect(master.Replace("master", "Shop"));
            sql.CreateTable<Product>();
            sql.AddCmdInsert(new Product { Name = "Tea", Price = 12 });
            sql.AddCmdInsert(new Product { Name = "Coffee", Price = 30 });
            sql.AddCmdInsert(new Product { Name = "Water", Price = 3 });
            sql.InsertIntoTable<Product>();

            sql.AddCmdWhereAnd<Product>(x => x.Price, 10, Sign.Greater);
            sql.SetCmdOrderBy<Product>(x => x.Price, OrderType.Desc);
            foreach (var p in sql.GetListFromTable<Product>())
                Console.WriteLine($"{p.Name} {p.Price}");
            if (sql.ErrorStr != "") Console.WriteLine(sql.ErrorStrUser);
        }
    }
}
