/*
 * Tests that Product objects queued with AddCmdInsert become rows when InsertIntoTable runs. Each
 * test uses a new "ins" catalog with a table created from Product. One test checks a filtered,
 * ordered read; the other checks that each insert writes only what was queued since the one
 * before.
 */
using System.Collections.Generic;
using System.Linq;
using refSql.SqlMod;
using Xunit;

namespace refSql.Tests
{
    /// <summary>
    /// CreateTable&lt;Product&gt; builds its table from these two properties.
    /// </summary>
    public class Product
    {
        public string Name { get; set; }
        public int Price { get; set; }
    }

    public class SqlSelectTests
    {
        [Fact]
        public void InsertObjects_ReadBackWithWhereAndOrder()
        {
            var sql = new SqlSelect(Db.NewCatalog("ins"));
            sql.CreateTable<Product>();
            sql.AddCmdInsert(new Product { Name = "Tea", Price = 12 });
            sql.AddCmdInsert(new Product { Name = "Coffee", Price = 30 });
            sql.AddCmdInsert(new Product { Name = "Water", Price = 3 });
            // One call inserts all three queued objects.
            sql.InsertIntoTable<Product>();
            // Price > 10 drops Water, and descending Price puts Coffee (30) before Tea (12).
            sql.AddCmdWhereAnd<Product>(x => x.Price, 10, Sign.Greater);
            sql.SetCmdOrderBy<Product>(x => x.Price, OrderType.Desc);
            var list = sql.GetListFromTable<Product>();
            Assert.Equal("", sql.ErrorStr);
            Assert.Equal(new[] { "Coffee", "Tea" }, list.Select(x => x.Name));
            Assert.Equal(30, list[0].Price);
        }

        [Fact]
        public void SecondInsertAddsOnlyItsOwnObjects()
        {
            var sql = new SqlSelect(Db.NewCatalog("ins"));
            sql.CreateTable<Product>();
            sql.AddCmdInsert(new Product { Name = "Tea", Price = 12 });
            sql.InsertIntoTable<Product>();
            sql.AddCmdInsert(new Product { Name = "Coffee", Price = 30 });
            sql.InsertIntoTable<Product>();
            sql.AddCmdInsert("Name", "Water");
            sql.AddCmdInsert("Price", 3);
            sql.InsertIntoTable<Product>();
            // Each name appears once, so the later inserts did not write Tea again.
            Assert.Equal(new[] { "Coffee", "Tea", "Water" }, sql.GetListFromTable<Product>().Select(x => x.Name).OrderBy(x => x));
        }
    }
}
