/*
 * Integration tests that run SqlSelect, SqlStorageProc, SqlCommon and SqlSys against a live SQL
 * Server. Most tests start from People(), which fills a new catalog with Person, Team and Member
 * rows. A test then queues clauses with AddCmd and SetCmd calls and runs a query that reads them.
 * The assertions show that queued where and group-by settings apply only to the next query, so
 * tests add them again before each call. Errors checked here show up in ErrorStr instead of as
 * exceptions, and most tests assert that it stays empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using refSql.SqlMod;
using Xunit;

namespace refSql.Tests
{
    /// <summary>
    /// Schema puts the table under dbo, so the generated DELETE and UPDATE text names it
    /// dbo.Person. Id is an identity column in the table, so inserts leave it to the server.
    /// </summary>
    [SqlRef(Schema = "dbo")]
    public class Person
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Age { get; set; }
        public decimal Amount { get; set; }
        public DateTime Born { get; set; }
        public bool Active { get; set; }
        public Guid Code { get; set; }
        /// <summary>
        /// Nullable so that Cid's NULL team can be read back as null and matched by IS NULL or IS
        /// NOT NULL filters.
        /// </summary>
        public int? TeamId { get; set; }
    }

    /// <summary>
    /// Right-hand side of the left outer join in the query test; its TeamId pairs with
    /// Member.TeamId.
    /// </summary>
    public class Team
    {
        public int TeamId { get; set; }
        public string TeamName { get; set; }
    }

    /// <summary>
    /// Holds only a nullable Born, so it can receive a MAX(Born) result read from the Person table
    /// by passing "Person" as the table name.
    /// </summary>
    public class Birth
    {
        public DateTime? Born { get; set; }
    }

    /// <summary>
    /// Combines Member's own columns with Team's TeamName, so one object can hold each row of a
    /// Member-to-Team join.
    /// </summary>
    public class Member
    {
        public string Name { get; set; }
        public int TeamId { get; set; }
        public string TeamName { get; set; }
    }

    public class SqlJobTests
    {
        /// <summary>
        /// Whole seconds, so values survive SQL Server datetime rounding and compare exactly when
        /// read back.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 3, 15, 14, 30, 25);

        /// <summary>A fresh catalog with Person (an identity key) holding Ann, Bob and Cid, and Team.</summary>
        static SqlSelect People()
        {
            // Each test gets its own catalog, so Ids always start at 1 and changes never reach
            // another test.
            var sql = new SqlSelect(Db.NewCatalog("job"));
            sql.Exe("CREATE TABLE [dbo].[Person]([Id] [int] IDENTITY(1,1) NOT NULL, [Name] [nvarchar](50) NULL, [Age] [int] NULL, [Amount] [decimal](18, 2) NULL, [Born] [datetime] NULL, [Active] [bit] NULL, [Code] [uniqueidentifier] NULL, [TeamId] [int] NULL)");
            sql.Exe("CREATE TABLE [dbo].[Team]([TeamId] [int] NULL, [TeamName] [nvarchar](50) NULL)");
            // Id stays 0 in these objects and the identity column assigns 1, 2 and 3 in list
            // order. Cid has no TeamId, so his row stores NULL there.
            sql.InsertToTable(new List<Person>
            {
                new Person { Name = "Ann", Age = 30, Amount = 1.5m, Born = Day, Active = true, Code = Guid.NewGuid(), TeamId = 1 },
                new Person { Name = "Bob", Age = 20, Amount = 2.25m, Born = Day.AddDays(1), Active = false, Code = Guid.NewGuid(), TeamId = 2 },
                new Person { Name = "Cid", Age = 40, Amount = 3m, Born = Day.AddDays(2), Active = true, Code = Guid.NewGuid() },
            }, "Person");
            sql.Exe("INSERT INTO [dbo].[Team] ([TeamId], [TeamName]) VALUES (1, 'Red'), (2, 'Blue')");
            sql.Exe("CREATE TABLE [dbo].[Member]([Name] [nvarchar](50) NULL, [TeamId] [int] NULL)");
            // Cid's TeamId 3 has no Team row, which gives the left outer join its unmatched row.
            sql.Exe("INSERT INTO [dbo].[Member] ([Name], [TeamId]) VALUES ('Ann', 1), ('Bob', 2), ('Cid', 3)");
            // Stops setup at once if any DDL or insert above recorded an error.
            Assert.Equal("", sql.ErrorStr);
            return sql;
        }

        [Fact]
        public void QueryRowsIntoObjects_WithWhereTopOrderAndJoin()
        {
            var sql = People();
            // Nothing is queued, so every row is read; the checks cover identity, decimal,
            // datetime and bit mapping.
            var all = sql.GetListFromTable<Person>();
            Assert.Equal(new[] { 1, 2, 3 }, all.Select(x => x.Id));
            Assert.Equal(1.5m, all[0].Amount);
            Assert.Equal(Day, all[0].Born);
            Assert.True(all[0].Active);
            // Age > 20 AND Active keeps Ann (30) and Cid (40). Bob fails both conditions.
            sql.AddCmdWhereAnd<Person>(x => x.Age, 20, Sign.Greater).AddCmdWhereAnd<Person>(x => x.Active, true);
            sql.SetCmdOrderBy<Person>(x => x.Age, OrderType.Desc);
            Assert.Equal(new[] { "Cid", "Ann" }, sql.GetListFromTable<Person>().Select(x => x.Name));
            sql.AddCmdWhereOr<Person>(x => x.Name, "Ann").AddCmdWhereOr<Person>(x => x.Name, "Bob");
            sql.SetCmdTop(1);
            sql.SetCmdOrderBy("Name", OrderType.Desc);
            // Name = Ann OR Name = Bob, ordered by Name descending and cut to one row, leaves Bob.
            // Bob would fail the earlier Age and Active filter, so the previous query used that
            // filter up.
            Assert.Equal("Bob", sql.GetListFromTable<Person>("Person").Single().Name);
            sql.AddCmdWhereAnd<Person>(x => x.Name, "Bob");
            // GetItem returns a single object instead of a list; with Name = Bob it reads Age 20.
            Assert.Equal(20, sql.GetItem<Person>().Age);
            sql.AddCmdLefOuterJoin<Member, Team>(x => x.TeamId, x => x.TeamId);
            sql.SetCmdOrderBy("Name");
            var joined = sql.GetListFromTable<Member>();
            // Rows come back as Ann, Bob, Cid. Cid's team 3 has no Team row, and his missing
            // TeamName arrives as an empty string, not null.
            Assert.Equal(new[] { "Red", "Blue", "" }, joined.Select(x => x.TeamName));
            sql.AddCmdWhereAnd<Person>(x => x.Name, "Cid");
            // With IsSetNull on, a NULL column stays null in the object, as Cid's TeamId shows.
            sql.IsSetNull = true;
            Assert.Null(sql.GetListFromTable<Person>().Single().TeamId);
        }

        [Fact]
        public void ShapedQueries_DistinctMaxMinGroupBy()
        {
            var sql = People();
            // Ages become 30, 20, 30, so Age has two distinct values.
            sql.Exe("UPDATE [Person] SET [Age] = 30 WHERE [Name] = 'Cid'");
            sql.AddCmdDistinct<Person>(x => x.Age);
            Assert.Equal(2, sql.GetListFromTable<Person>().Count);
            // Age and Id together are unique for each row, which gives three rows.
            sql.AddCmdDistinct<Person>(x => x.Age);
            sql.AddCmdDistinct<Person>(x => x.Id);
            Assert.Equal(3, sql.GetListFromTable<Person>().Count);
            // MaxMin means maximum by default and false asks for the minimum. Both come back in
            // one row: MAX(Age) 30 and MIN(Id) 1.
            sql.SetCmdMaxMin<Person>(x => x.Age);
            sql.SetCmdMaxMin<Person>(x => x.Id, false);
            var maxMin = sql.GetListFromTable<Person>().Single();
            Assert.Equal(30, maxMin.Age);
            Assert.Equal(1, maxMin.Id);
            // Reads MAX(Born) into Birth from the Person table; Cid's Born, Day plus two days, is
            // the latest.
            sql.SetCmdMaxMin<Birth>(x => x.Born);
            Assert.Equal(Day.AddDays(2), sql.GetListFromTable<Birth>("Person").Single().Born);
            // Grouping by Age gives one row per age, 20 and 30. The rows are sorted in memory
            // because the query sets no order.
            sql.AddCmdGroupBy<Person>(x => x.Age);
            Assert.Equal(new[] { 20, 30 }, sql.GetListFromTable<Person>().Select(x => x.Age).OrderBy(x => x));
            // The group-by was used up, so this plain read returns all three rows.
            Assert.Equal(3, sql.GetListFromTable<Person>().Count);
            sql.AddCmdGroupBy<Person>(x => x.Age);
            // Grouping plus Age > 25 leaves the single group 30.
            sql.AddCmdWhereAnd<Person>(x => x.Age, 25, Sign.Greater);
            Assert.Equal(30, sql.GetListFromTable<Person>().Single().Age);
        }

        [Fact]
        public void AnySelect_IntoGridListsAndValues()
        {
            var sql = People();
            // Row 0 of the grid holds the column names and data starts at row 1, so [1, 1] is
            // Ann's Age as text.
            string[,] grid = sql.GetArrStr("SELECT [Name], [Age] FROM [dbo].[Person] ORDER BY [Id]");
            Assert.Equal("Name", grid[0, 0]);
            Assert.Equal("30", grid[1, 1]);
            Assert.Equal(3, sql.GetDataSet("SELECT * FROM Person").Tables[0].Rows.Count);
            Assert.Equal(new List<string> { "Ann", "Bob", "Cid" }, sql.GetList("SELECT Name FROM Person ORDER BY Name"));
            Assert.Equal(new List<int> { 20, 30, 40 }, sql.GetListInt("SELECT Age FROM Person ORDER BY Age"));
            Assert.Equal(new List<bool> { true, false, true }, sql.GetListBool("SELECT Active FROM Person ORDER BY Id"));
            Assert.Equal("Bob", sql.GetListFromCmd<Person>("SELECT * FROM Person WHERE Age < 25").Single().Name);
            // No order is asked for here; the test expects the insertion order Ann, Bob, Cid.
            Assert.Equal(new List<int> { 30, 20, 40 }, sql.GetListIntFromTable("Person", "Age"));
            Assert.Equal(new List<string> { "Ann", "Bob", "Cid" }, sql.GetListStrFromTable("Person", "Name"));
            Assert.Equal(new List<bool> { true, false, true }, sql.GetListBoolFromTable("Person", "Active"));
            Assert.Equal("Ann", sql.GetStr("SELECT Name FROM Person WHERE Id = 1"));
            Assert.True(sql.GetBool("SELECT Active FROM Person WHERE Id = 1"));
            // Both overloads are expected to return Ann's 30, the first row's Age.
            Assert.Equal(30, sql.GetInt("Person", "Age"));
            Assert.Equal(30, sql.GetInt<Person>(x => x.Age));
            // Runs raw SQL text and returns its single integer value.
            Assert.Equal(40, sql.GetIntFromCmd("SELECT max(Age) FROM Person"));
            sql.AddCmdWhereAnd<Person>(x => x.Age, 30, Sign.GreaterOrEqual);
            // Age >= 30 counts Ann and Cid; the string overload on the next line then counts all
            // three rows.
            Assert.Equal(2, sql.GetCountFromTable<Person>());
            Assert.Equal(3, sql.GetCountFromTable("Person"));
            Assert.Equal("", sql.ErrorStr);
        }

        [Fact]
        public void Where_SignsNullsAndValueFormats()
        {
            var sql = People();
            Guid bobCode = sql.GetListFromTable<Person>().Single(x => x.Name == "Bob").Code;
            // Each call queries again with the filter queued just before it and sorts the names,
            // so each assertion sees one filter.
            Func<string> names = () => string.Join(",", sql.GetListFromTable<Person>().Select(x => x.Name).OrderBy(x => x));
            sql.AddCmdWhereAnd<Person>(x => x.Age, 30, Sign.Less);
            Assert.Equal("Bob", names());
            // The value is ignored for IsNotNull; Ann and Bob have teams.
            sql.AddCmdWhereAnd<Person>(x => x.TeamId, null, Sign.IsNotNull);
            Assert.Equal("Ann,Bob", names());
            // A null value with the default sign matches NULL columns, which leaves Cid.
            sql.AddCmdWhereAnd<Person>(x => x.TeamId, (int?)null);
            Assert.Equal("Cid", names());
            // Bob is born on Day + 1 and Cid on Day + 2, both on or after the bound.
            sql.AddCmdWhereAnd<Person>(x => x.Born, Day.AddDays(1), Sign.GreaterOrEqual);
            Assert.Equal("Bob,Cid", names());
            sql.AddCmdWhereAnd<Person>(x => x.Code, bobCode);
            Assert.Equal("Bob", names());
            sql.AddCmdWhereAnd("Amount", 2.25m);
            Assert.Equal("Bob", names());
            // The apostrophe has to be escaped for the query to run. No row matches, and ErrorStr
            // is still empty at the end.
            sql.AddCmdWhereAnd<Person>(x => x.Name, "O'Neil");
            Assert.Equal("", names());
            // Compares two columns: Ann 30 > 1 and Bob 20 > 2 match, while Cid's NULL TeamId fails
            // the comparison.
            sql.AddCmdWhereAndField("Age", "TeamId", Sign.Greater);
            Assert.Equal("Ann,Bob", names());
            // A list turns into OR alternatives: Age 20 or 40 gives Bob and Cid.
            sql.AddCmdWhereOr<Person>(x => x.Age, new List<int> { 20, 40 });
            Assert.Equal("Bob,Cid", names());
            sql.AddCmdWhereOr("Name", new List<string> { "O'Neil", "Bob" });
            Assert.Equal("Bob", names());
            // short and float values are formatted too. 2.25f is exact in binary, so it equals the
            // stored decimal 2.25.
            sql.AddCmdWhereAnd("Age", (short)20);
            Assert.Equal("Bob", names());
            sql.AddCmdWhereAnd("Amount", 2.25f);
            Assert.Equal("Bob", names());
            Assert.Equal("", sql.ErrorStr);
        }

        [Fact]
        public void InsertObjects_ByColumnsAndParameterized()
        {
            var sql = People();
            // Column values queue up one at a time under their names. Id is left to the identity
            // column, which assigns 4.
            sql.AddCmdInsert("Name", "Dan");
            sql.AddCmdInsert("Age", 50);
            sql.AddCmdInsert("Amount", 4.75m);
            sql.AddCmdInsert<Person>(x => x.Born, Day);
            // Builds one INSERT for Person's table from the queued columns.
            sql.InsertIntoTable<Person>();
            Assert.Equal("", sql.ErrorStr);
            // Inserts a single object whose name contains an apostrophe; it gets Id 5.
            sql.InsertToTable(new Person { Name = "O'Neil", Age = 60, Born = Day }, "Person");
            var all = sql.GetListFromTable<Person>();
            Assert.Equal(5, all.Count);
            Assert.Equal(4, all.Single(x => x.Name == "Dan").Id);
            Assert.Equal(4.75m, all.Single(x => x.Name == "Dan").Amount);
            Assert.Equal(Day, all.Single(x => x.Name == "Dan").Born);
            Assert.Equal(5, all.Single(x => x.Name == "O'Neil").Id);
        }

        [Fact]
        public void InsertOfInvalidColumnIsRefused()
        {
            var sql = People();
            sql.AddCmdInsert("Name", "Eve");
            // 'abc' cannot convert to the int Age column.
            sql.AddCmdInsert("Age", "abc");
            sql.InsertIntoTable<Person>();
            // The message names the column, its SQL type and the rejected value.
            Assert.Equal("Column [Age] Is Type 'int', value is: 'abc'", sql.ErrorStr);
            // A separate SqlSelect on the same catalog still counts three rows, so Eve's row was
            // not inserted either.
            Assert.Equal(3, new SqlSelect(sql.GetConnStrForTest()).GetCountFromTable("Person"));
        }

        [Fact]
        public void UpdateRows()
        {
            var sql = People();
            // Three SET pairs are queued before one UPDATE, which the where on Ann limits.
            sql.AddCmdUpdate<Person>(x => x.Amount, 3.5m);
            sql.AddCmdUpdate<Person>(x => x.Active, false);
            sql.AddCmdUpdate<Person>(x => x.TeamId, (int?)null);
            sql.AddCmdWhereAnd<Person>(x => x.Name, "Ann");
            sql.UpdateTable<Person>();
            Assert.Equal("", sql.ErrorStr);
            sql.AddCmdWhereAnd<Person>(x => x.Name, "Ann");
            sql.IsSetNull = true;
            var ann = sql.GetItem<Person>();
            Assert.Equal(3.5m, ann.Amount);
            Assert.False(ann.Active);
            Assert.Null(ann.TeamId);
            // A null string writes NULL into Cid's Name.
            sql.AddCmdUpdate<Person>(x => x.Name, (string)null);
            sql.AddCmdWhereAnd<Person>(x => x.Name, "Cid");
            sql.UpdateTable<Person>();
            Assert.Equal(1, sql.GetIntFromCmd("SELECT COUNT(*) FROM Person WHERE Name IS NULL"));
            // Bob keeps 2.25, so each update changed only its filtered row.
            Assert.Equal(2.25m, sql.GetListFromTable<Person>().Single(x => x.Name == "Bob").Amount);
            // 49 x's plus an apostrophe make 50 characters, the nvarchar(50) limit; appending y
            // makes 51.
            string quoted = new string('x', 49) + "'";
            sql.AddCmdUpdate<Person>(x => x.Name, quoted + "y");
            sql.AddCmdWhereAnd<Person>(x => x.Name, "Bob");
            sql.UpdateTable<Person>();
            Assert.Equal("", sql.ErrorStr);
            // The test expects Bob's row (Id 2) to hold the 50-character prefix with its
            // apostrophe intact, and no error.
            Assert.Equal(2, sql.GetListFromTable<Person>().Single(x => x.Name == quoted).Id);
        }

        [Fact]
        public void DeleteAndTruncate()
        {
            var sql = People();
            // Age <= 30 removes Ann and Bob.
            sql.AddCmdWhereAnd<Person>(x => x.Age, 30, Sign.LessOrEqual);
            sql.DeleteFromTable<Person>();
            Assert.Equal(new[] { "Cid" }, sql.GetListFromTable<Person>().Select(x => x.Name));
            // Takes the bracketed, schema-qualified table name as written.
            sql.TruncateTable("[dbo].[Person]");
            Assert.Equal(0, sql.GetCountFromTable("Person"));
            Assert.Equal("", sql.ErrorStr);
        }

        [Fact]
        public void SqlTextWithoutRunning()
        {
            // Only the text left in Cmd is checked; master holds no Person table.
            var sql = new SqlSelect(Db.Master);
            sql.AddCmdWhereAnd<Person>(x => x.Age, 30, Sign.NotEqual);
            sql.DeleteFromTableCmd<Person>();
            // The SqlRef schema gives dbo.Person, and the where conditions are wrapped in
            // parentheses.
            Assert.Equal("DELETE FROM dbo.Person WHERE ([Age] <> 30)", Squash(sql.Cmd));
            sql = new SqlSelect(Db.Master);
            sql.AddCmdUpdate<Person>(x => x.Name, "Z");
            sql.AddCmdWhereAnd<Person>(x => x.Id, 2);
            sql.UpdateTableCmd<Person>();
            Assert.Equal("UPDATE dbo.Person SET [Name] = 'Z' WHERE ([Id] = 2)", Squash(sql.Cmd));
            // The static form joins conditions with lowercase or and returns an empty string for
            // an empty list. The instance form wraps the queued ORs in a WHERE clause.
            Assert.Equal("[Id] = 1 or [Id] = 2", SqlSelect.GetCmdWhereOr("Id", new List<int> { 1, 2 }));
            Assert.Equal("", SqlSelect.GetCmdWhereOr("Id", new List<int>()));
            sql.AddCmdWhereOr<Person>(x => x.Name, "a").AddCmdWhereOr<Person>(x => x.Name, "b");
            Assert.Equal("WHERE ( [Name] = 'a' OR [Name] = 'b')", Squash(sql.GetCmdWhereOr()));
            // The property lookup ignores case, so 'name' finds Name, and the apostrophe is
            // doubled. Numbers come back without quotes.
            Assert.Equal("'O''Neil'", SqlSelect.GetSqlValue(new Person { Name = "O'Neil" }, "name"));
            Assert.Equal("30", SqlSelect.GetSqlValue(new Person { Age = 30 }, "Age"));
        }

        /// <summary>
        /// Collapses runs of whitespace to single spaces and trims, treating null as empty, so text
        /// checks ignore layout.
        /// </summary>
        static string Squash(string s) => System.Text.RegularExpressions.Regex.Replace(s ?? "", @"\s+", " ").Trim();

        [Fact]
        public void DatabasesAndTables()
        {
            // A random eight-hex-character suffix keeps the name from clashing with existing
            // databases.
            string name = "Db" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.False(SqlCommon.IsDbExists(name, Db.Master));
            SqlCommon.CreateDb(name, Db.Master);
            Assert.True(SqlCommon.IsDbExists(name, Db.Master));
            var sql = new SqlSelect(Db.ConnStr(name));
            Assert.False(SqlCommon.IsTableExists("Product", Db.ConnStr(name)));
            sql.CreateTable<Product>();
            Assert.True(SqlCommon.IsTableExists("Product", Db.ConnStr(name)));
            sql.Exe("INSERT INTO Product (Name, Price) VALUES ('x', 1)");
            Assert.Equal(1, sql.GetCountFromTable<Product>());
            // This connection string has no Initial Catalog; SetInitialCatalog supplies one
            // afterwards.
            var noCatalog = new SqlSelect($"Data Source={Db.Server};User ID=tests;Password=tests;");
            noCatalog.SetInitialCatalog(name);
            Assert.Equal(1, noCatalog.GetCountFromTable<Product>());
            // A missing table makes Exe record an error instead of throwing.
            sql.Exe("SELECT * FROM Missing");
            Assert.Contains("Missing", sql.ErrorStr);
            Assert.Contains("Cmd: SELECT * FROM Missing", sql.ErrorStr);
            // ErrorStr includes the connection string with its password, while ErrorStrUser leaves
            // the password out.
            Assert.Contains("Password=tests", sql.ErrorStr);
            Assert.DoesNotContain("Password=tests", sql.ErrorStrUser);
            // After the failure, the count on Product, which holds a row, reports -1.
            Assert.Equal(-1, sql.GetCountFromTable<Product>());
        }

        [Fact]
        public void StoredProcedures()
        {
            var sql = People();
            sql.Exe("CREATE PROCEDURE [dbo].[PeopleOlder] @minAge int AS BEGIN SELECT * FROM [dbo].[Person] WHERE [Age] > @minAge ORDER BY [Age] END");
            sql.Exe("CREATE PROCEDURE [dbo].[SetAge] @name nvarchar(50), @age int AS UPDATE [Person] SET [Age] = @age WHERE [Name] = @name");
            sql.Exe("CREATE PROCEDURE [dbo].[CountPeople] AS SELECT COUNT(*) FROM [Person]");
            Assert.Equal("", sql.ErrorStr);
            string conn = sql.GetConnStrForTest();
            var older = new SqlStorageProc(conn, "PeopleOlder");
            // Parameter names work with or without the @ prefix, as the next call shows.
            older.AddParamValue("minAge", 25);
            Assert.Equal(new[] { "Ann", "Cid" }, older.GetList<Person>().Select(x => x.Name));
            var grid = new SqlStorageProc(conn, "PeopleOlder");
            grid.AddParamValue("@minAge", 35);
            // Row 0 is the header and column 1 is Name, so [1, 1] is the first person older than
            // 35.
            Assert.Equal("Cid", grid.GetArrStr()[1, 1]);
            var gridObj = new SqlStorageProc(conn, "PeopleOlder");
            gridObj.AddParamValueObj("minAge", 35);
            Assert.Equal("Cid", gridObj.GetArrStr()[1, 1]);
            string name = "Bob";
            int age = 21;
            var set = new SqlStorageProc(conn, "SetAge");
            // Each lambda supplies both a name and a value: the captured variables name and age
            // match @name and @age.
            set.AddParamValueObj(() => name, () => age);
            // Exe returns an empty string on success and the error text otherwise.
            Assert.Equal("", set.Exe());
            Assert.Equal(21, sql.GetIntFromCmd("SELECT Age FROM Person WHERE Name = 'Bob'"));
            // With IsScalar set, the first value is kept as a string in ScalarValue.
            var count = new SqlStorageProc(conn, "CountPeople") { IsScalar = true };
            Assert.Equal("", count.Exe());
            Assert.Equal("3", count.ScalarValue);
            Assert.Contains("CountPeoplex", new SqlStorageProc(conn, "CountPeoplex").Exe());
            // A scalar call whose result set is empty gives an empty ScalarValue and no error.
            var none = new SqlStorageProc(conn, "PeopleOlder") { IsScalar = true };
            none.AddParamValue("minAge", 99);
            Assert.Equal("", none.Exe());
            Assert.Equal("", none.ScalarValue);
            sql.Exe("CREATE PROCEDURE [dbo].[PeopleInTeam] @minAge int, @team int AS SELECT * FROM [Person] WHERE [Age] > @minAge AND [TeamId] = @team");
            var inTeam = new SqlStorageProc(conn, "PeopleInTeam");
            inTeam.AddParamValue("minAge", 25);
            inTeam.AddParamValueObj("team", 1);
            Assert.Equal("Ann", inTeam.GetList<Person>().Single().Name);
            sql.Exe("CREATE PROCEDURE [dbo].[BornAfter] @day datetime AS SELECT * FROM [Person] WHERE [Born] > @day");
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The date is added under de-DE and the culture is restored before the call runs. The
            // bound is 19:30:25 on Day + 1, so only Cid should match; Bob was born at 14:30:25
            // that day.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            var bornAfter = new SqlStorageProc(conn, "BornAfter");
            bornAfter.AddParamValue("day", Day.AddDays(1).AddHours(5));
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            Assert.Equal("Cid", bornAfter.GetList<Person>().Single().Name);
        }

        [Fact]
        public void ProcedureAndRoutineLists()
        {
            var sql = People();
            sql.Exe("CREATE PROCEDURE [dbo].[P1] AS SELECT 1");
            var defs = sql.GetListDefCl();
            Assert.Equal("P1", defs.Single().name);
            Assert.StartsWith("CREATE PROCEDURE", defs.Single().definition);
            // The type column comes back padded, so it is trimmed before being compared with P.
            Assert.Equal("P", defs.Single().type.Trim());
            string catalog = sql.GetInitCatalog();
            // Routines are listed through master by passing the test catalog's name.
            var routines = new SqlSelect(Db.Master).GetListRoutine(catalog);
            Assert.Equal("P1", routines.Single().ROUTINE_NAME);
            Assert.Equal("PROCEDURE", routines.Single().ROUTINE_TYPE);
        }

        [Fact]
        public void SqlServerInstances_ReportTheMissingServiceManager()
        {
            // In the test environment this returns a null Ti and a non-empty Err instead of
            // throwing.
            var res = SqlSys.GetListInstanceData();
            Assert.Null(res.Ti);
            Assert.False(string.IsNullOrEmpty(res.Err));
        }
    }

    static class SqlSelectTestExt
    {
        /// <summary>
        /// Rebuilds a connection string for this object's current catalog, so other objects can
        /// open the same database.
        /// </summary>
        public static string GetConnStrForTest(this SqlSelect sql) => Db.ConnStr(sql.GetInitCatalog());
    }
}
