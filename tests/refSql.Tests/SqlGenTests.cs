using System;
using System.IO;
using System.Linq;
using refSql.SqlGenCls;
using refSql.SqlMod;
using Xunit;

namespace refSql.Tests
{
    public class SqlGenTests
    {
        /// <summary>"From": a table with an identity key, an index, a view and a procedure.</summary>
        static string Source()
        {
            string conn = Db.NewCatalog("from");
            var sql = new SqlSelect(conn);
            sql.Exe("CREATE TABLE [dbo].[Customer]([Id] [int] IDENTITY(1,1) NOT NULL, [Name] [nvarchar](50) NOT NULL, [City] [nvarchar](30) NULL, CONSTRAINT [PK_Customer] PRIMARY KEY CLUSTERED ([Id] ASC)) ON [PRIMARY]");
            sql.Exe("CREATE NONCLUSTERED INDEX [IX_Customer_City] ON [dbo].[Customer] ([City])");
            sql.Exe("CREATE VIEW [dbo].[vCustomer] AS SELECT [Name], [City] FROM [dbo].[Customer]");
            sql.Exe("CREATE PROCEDURE [dbo].[pCustomer] @city nvarchar(30) AS SELECT * FROM [dbo].[Customer] WHERE [City] = @city");
            sql.Exe("INSERT INTO [Customer] ([Name], [City]) VALUES ('Ann', 'Oslo')");
            Assert.Equal("", sql.ErrorStr);
            return conn;
        }

        [Fact]
        public void Compare_ListsNewObjectsAndWarnsOfDrops()
        {
            string from = Source();
            string to = Db.NewCatalog("to");
            var sql = new SqlSelect(to);
            sql.Exe("CREATE TABLE [dbo].[Old]([A] [int] NULL)");
            sql.Exe("CREATE PROCEDURE [dbo].[pOld] AS SELECT 1");
            var res = SqlGen.GetSqlGenDataRes(from, to, true);
            Assert.Equal("", res.Err);
            var info = res.ListSqlGenRes.SelectMany(x => x.ListInfo).ToList();
            Assert.Contains("Create New Table Customer", info);
            Assert.Contains("New 'VIEW': [vCustomer]", info);
            Assert.Contains("New 'SQL_STORED_PROCEDURE': [pCustomer]", info);
            Assert.Contains(info, x => x.StartsWith("NewIndex [Customer] >> IX_Customer_City >> City"));
            var dropTable = res.ListSqlGenRes.Single(x => x.ListInfo.Any(i => i.Contains("to remove")));
            Assert.True(dropTable.IsDel);
            var dropProc = res.ListSqlGenRes.Single(x => x.ListWarning.Contains("DEL_SQL_STORED_PROCEDURE_[pOld]"));
            Assert.True(dropProc.IsDel);
            Assert.Equal("DROP PROCEDURE pOld", dropProc.ListCmd.Single());
        }

        [Fact]
        public void Snapshot_ReadsTablesColumnsModulesAndKeys()
        {
            string from = Source();
            DbData data = SqlGenData.GetDbDataComparison(from);
            Assert.Equal("Customer", data.ListTableSysObj.Single().name);
            var columns = data.ListCOLUMNS.Where(x => x.TABLE_NAME == "Customer").OrderBy(x => x.ORDINAL_POSITION).ToList();
            Assert.Equal(new[] { "Id", "Name", "City" }, columns.Select(x => x.COLUMN_NAME));
            Assert.True(columns[0].IsIdentity);
            Assert.False(columns[1].IS_NULLABLE);
            Assert.Equal(50, columns[1].CHARACTER_MAXIMUM_LENGTH);
            Assert.Equal(new[] { "pCustomer", "vCustomer" }, data.ListDefObj.Select(x => x.name).OrderBy(x => x));
            Assert.Equal("IX_Customer_City", data.ListIndexDef.Single().IndexName);
            Assert.Equal("Id", data.ListIndexDefAll.Single(x => x.is_primary_key).ColumnName);
            Assert.Equal("PK_Customer", data.ListKeyObj.Single().name);
            string path = Path.Combine(LogSetup.NewFolder("snap"), "from.xml");
            Assert.Equal("", Serializing.Save(data, path));
            var res = SqlGen.GetSqlGenDataRes(path, from, false);
            Assert.Equal("", res.Err);
            Assert.Empty(res.ListSqlGenRes);
        }

        [Fact]
        public void Update_MakesToLikeFrom()
        {
            string from = Source();
            string to = Db.ConnStr("upd" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var up = SqlGen.Update(from, to);
            Assert.Equal("", up.Err);
            Assert.False(up.IsNotDone);
            Assert.True(up.IterCount >= 5);
            var res = SqlGen.GetSqlGenDataRes(from, to, true);
            Assert.Empty(res.ListSqlGenRes.Where(x => !x.IsDel));
            var sql = new SqlSelect(to);
            sql.Exe("INSERT INTO [Customer] ([Name]) VALUES ('Bob')");
            Assert.Equal(1, sql.GetIntFromCmd("SELECT [Id] FROM [vCustomer] v JOIN [Customer] c ON c.[Name] = v.[Name]"));
            var again = new SqlSelect(from);
            again.Exe("ALTER TABLE [dbo].[Customer] ADD [Phone] [nvarchar](20) NULL");
            Assert.Equal("", SqlGen.UpdateOne(from, to).Err);
            Assert.Empty(SqlGen.GetSqlGenDataRes(from, to, true).ListSqlGenRes.Where(x => !x.IsDel));
        }

        [Fact]
        public void CatalogInit_CreatesAMissingDatabase()
        {
            string to = Db.ConnStr("cat" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var init = SqlGenData.GetCmdCatInit(to);
            Assert.Equal("", init.Err);
            Assert.StartsWith("CREATE DATABASE [cat", init.Cmd);
            Assert.Equal("", SqlGenData.ExeCmd(to, init.Cmd, true));
            Assert.Equal("", SqlGenData.GetCmdCatInit(to).Cmd);
            Assert.Equal("Initial Catalog is empty", SqlGenData.GetCmdCatInit("Data Source=x;").Err);
        }

        [Fact]
        public void Backup_WritesABakFileAndReportsIt()
        {
            string catalog = new SqlSelect(Source()).GetInitCatalog();
            string conn = $"Data Source={Db.Server.Replace(",", "\\SQLEXPRESS,")};Initial Catalog={catalog};User ID=tests;Password=tests;";
            var res = SqlGenBak.BackUp(conn);
            Assert.Equal("", res.Err);
            string path = res.Info.Substring(0, res.Info.IndexOf(" | Size: "));
            Assert.EndsWith("_" + catalog + ".bak", path);
            Assert.True(new FileInfo(path).Length > 0);
            File.Delete(path);
            string file = Path.Combine(LogSetup.NewFolder("bak"), "db.bak");
            var sql = new SqlSelect(Db.ConnStr(catalog));
            Assert.Equal("", sql.BackupDb(file));
            Assert.Equal(file, sql.PathFileTo);
            Assert.True(File.Exists(file));
            Assert.Equal("File.Exists: " + file, new SqlSelect(Db.ConnStr(catalog)).BackupDb(file));
        }

        [Fact]
        public void ExportQueryAndProcedureToCsv()
        {
            string from = Source();
            new SqlSelect(from).Exe("INSERT INTO [Customer] ([Name], [City]) VALUES ('Bob', 'Rome')");
            string folder = LogSetup.NewFolder("csvout");
            var csv = new SqlCsv(from) { SelectValue = "SELECT [Name], [City] FROM [Customer] ORDER BY [Name]" };
            csv.ExportToCsv(folder, "query.csv", ";");
            Assert.Equal(new[] { "Name;City", "Ann;Oslo", "Bob;Rome" }, File.ReadAllLines(Path.Combine(folder, "query.csv")));
            var proc = new SqlCsv(from) { ProcedureName = "pCustomer" };
            proc.AddParamValue("city", "Rome");
            proc.ExportToCsv(folder, "proc", ",");
            Assert.Equal(new[] { "Id,Name,City", "2,Bob,Rome" }, File.ReadAllLines(Path.Combine(folder, "proc.csv")));
        }

        [Fact]
        public void LoadCsvIntoTable_MakesTheTableFromTheHeader()
        {
            string conn = Db.NewCatalog("csvin");
            string path = Path.Combine(LogSetup.NewFolder("csvin"), "people.csv");
            File.WriteAllLines(path, new[] { "Name,City", "Ann,Oslo", "Bob,Rome" });
            var csv = new SqlCsv(conn);
            csv.InsertToTableNoFirstRow(path, "People", false);
            var sql = new SqlSelect(conn);
            Assert.Equal(new System.Collections.Generic.List<string> { "Oslo", "Rome" }, sql.GetList("SELECT [City] FROM [People] ORDER BY [Name]"));
            csv.InsertToTableNoFirstRow(path, "People", true);
            Assert.Equal(2, sql.GetCountFromTable("People"));
            File.WriteAllLines(path, new[] { "Name,City" });
            csv.InsertToTableNoFirstRow(path, "People", false);
            Assert.Equal("lineCount <= 1", csv.Error);
        }
    }
}
