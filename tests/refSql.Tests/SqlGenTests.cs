/*
 * Integration tests for the library's SQL Server schema comparison, update, snapshot, backup and
 * CSV features, run against real catalogs. Most tests build a sample catalog with Source() and
 * change either side of the comparison. They then check the info strings, warnings, commands and
 * IsDel/IsRename flags of the items GetSqlGenDataRes returns. A snapshot XML written by
 * Serializing.Save can stand in the first argument of GetSqlGenDataRes and Update, where a
 * connection string otherwise goes, so a catalog can be compared with its own earlier state.
 */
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
            // The identity Id, the NOT NULL Name of length 50 and the clustered key PK_Customer
            // are the facts the snapshot and update tests read back later.
            sql.Exe("CREATE TABLE [dbo].[Customer]([Id] [int] IDENTITY(1,1) NOT NULL, [Name] [nvarchar](50) NOT NULL, [City] [nvarchar](30) NULL, CONSTRAINT [PK_Customer] PRIMARY KEY CLUSTERED ([Id] ASC)) ON [PRIMARY]");
            sql.Exe("CREATE NONCLUSTERED INDEX [IX_Customer_City] ON [dbo].[Customer] ([City])");
            sql.Exe("CREATE VIEW [dbo].[vCustomer] AS SELECT [Name], [City] FROM [dbo].[Customer]");
            sql.Exe("CREATE PROCEDURE [dbo].[pCustomer] @city nvarchar(30) AS SELECT * FROM [dbo].[Customer] WHERE [City] = @city");
            // Ann takes identity value 1 here, which is why the procedure export further down
            // expects Bob at Id 2.
            sql.Exe("INSERT INTO [Customer] ([Name], [City]) VALUES ('Ann', 'Oslo')");
            // ErrorStr is checked once, after all five statements, and the test needs it empty at
            // that point.
            Assert.Equal("", sql.ErrorStr);
            return conn;
        }

        [Fact]
        public void Compare_ListsNewObjectsAndWarnsOfDrops()
        {
            string from = Source();
            string to = Db.NewCatalog("to");
            var sql = new SqlSelect(to);
            // Old and pOld exist only on the "to" side, so the comparison must report them as
            // things to remove.
            sql.Exe("CREATE TABLE [dbo].[Old]([A] [int] NULL)");
            sql.Exe("CREATE PROCEDURE [dbo].[pOld] AS SELECT 1");
            var res = SqlGen.GetSqlGenDataRes(from, to, true);
            Assert.Equal("", res.Err);
            var info = res.ListSqlGenRes.SelectMany(x => x.ListInfo).ToList();
            Assert.Contains("Create New Table Customer", info);
            Assert.Contains("New 'VIEW': [vCustomer]", info);
            Assert.Contains("New 'SQL_STORED_PROCEDURE': [pCustomer]", info);
            Assert.Contains(info, x => x.StartsWith("NewIndex [Customer] >> IX_Customer_City >> City"));
            // Single also asserts that exactly one item mentions "to remove", namely the item for
            // table Old, and that item is flagged IsDel.
            var dropTable = res.ListSqlGenRes.Single(x => x.ListInfo.Any(i => i.Contains("to remove")));
            Assert.True(dropTable.IsDel);
            // A dropped procedure is reported through a warning key rather than info text, and its
            // one command names it without the schema prefix.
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
            // The names are sorted so that the assertion does not depend on the order in which
            // modules come back.
            Assert.Equal(new[] { "pCustomer", "vCustomer" }, data.ListDefObj.Select(x => x.name).OrderBy(x => x));
            // ListIndexDef holds only the nonclustered index, while ListIndexDefAll also carries
            // the primary key rows.
            Assert.Equal("IX_Customer_City", data.ListIndexDef.Single().IndexName);
            Assert.Equal("Id", data.ListIndexDefAll.Single(x => x.is_primary_key).ColumnName);
            Assert.Equal("PK_Customer", data.ListKeyObj.Single().name);
            string path = Path.Combine(LogSetup.NewFolder("snap"), "from.xml");
            Assert.Equal("", Serializing.Save(data, path));
            // A snapshot compared with the catalog it was saved from must give no differences at
            // all.
            var res = SqlGen.GetSqlGenDataRes(path, from, false);
            Assert.Equal("", res.Err);
            Assert.Empty(res.ListSqlGenRes);
        }

        [Fact]
        public void Update_MakesToLikeFrom()
        {
            string from = Source();
            // The eight-character random suffix keeps this catalog name unique on each run.
            string to = Db.ConnStr("upd" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var up = SqlGen.Update(from, to);
            Assert.Equal("", up.Err);
            Assert.False(up.IsNotDone);
            // The test requires that Update ran at least five iterations to reach a finished
            // state.
            Assert.True(up.IterCount >= 5);
            var res = SqlGen.GetSqlGenDataRes(from, to, true);
            // Items flagged IsDel are ignored, so only non-delete differences must be gone.
            Assert.Empty(res.ListSqlGenRes.Where(x => !x.IsDel));
            var sql = new SqlSelect(to);
            sql.Exe("INSERT INTO [Customer] ([Name]) VALUES ('Bob')");
            // Inserting only Name works because Id is still an identity column and City is
            // nullable. The join also needs the view to exist, and the expected 1 means Bob is the
            // first identity value in "to".
            Assert.Equal(1, sql.GetIntFromCmd("SELECT [Id] FROM [vCustomer] v JOIN [Customer] c ON c.[Name] = v.[Name]"));
            var again = new SqlSelect(from);
            // After one more change on the source side, UpdateOne alone is expected to bring "to"
            // level again.
            again.Exe("ALTER TABLE [dbo].[Customer] ADD [Phone] [nvarchar](20) NULL");
            Assert.Equal("", SqlGen.UpdateOne(from, to).Err);
            Assert.Empty(SqlGen.GetSqlGenDataRes(from, to, true).ListSqlGenRes.Where(x => !x.IsDel));
        }

        [Fact]
        public void CompareAndUpdate_RenamedColumnChangedViewKeyAndIndex()
        {
            string db = Source();
            string snapshot = Path.Combine(LogSetup.NewFolder("snap"), "before.xml");
            // The snapshot keeps the state before the edits below, so the snapshot is the desired
            // side and the live catalog is the one to change.
            Assert.Equal("", Serializing.Save(SqlGenData.GetDbData(db, false), snapshot));
            var sql = new SqlSelect(db);
            sql.Exe("ALTER VIEW [dbo].[vCustomer] AS SELECT [City] FROM [dbo].[Customer]");
            // Name is replaced by Nm with its data copied across, so the library sees Nm where the
            // snapshot has Name. It reports this as a rename Nm >> Name plus a separate
            // remove-column item.
            sql.Exe("ALTER TABLE [dbo].[Customer] ADD [Nm] [nvarchar](50) NULL");
            sql.Exe("UPDATE [Customer] SET [Nm] = [Name]");
            sql.Exe("ALTER TABLE [dbo].[Customer] DROP COLUMN [Name]");
            // The primary key moves from Id to City, which gives the live side a key the snapshot
            // lacks.
            sql.Exe("ALTER TABLE [dbo].[Customer] DROP CONSTRAINT [PK_Customer]");
            sql.Exe("ALTER TABLE [dbo].[Customer] ADD CONSTRAINT [PK_Other] PRIMARY KEY ([City])");
            // IX_Old exists only in the live catalog, yet its item is not flagged IsDel, unlike
            // the removed column.
            sql.Exe("CREATE INDEX [IX_Old] ON [dbo].[Customer] ([Nm], [Id])");
            sql.Exe("DROP PROCEDURE [dbo].[pCustomer]");
            sql.Exe("CREATE PROCEDURE [dbo].[pCustomer] @city nvarchar(30) AS SELECT [Id] FROM [dbo].[Customer]");
            Assert.Equal("", sql.ErrorStr);

            var res = SqlGen.GetSqlGenDataRes(snapshot, db, false).ListSqlGenRes;
            var rename = res.Single(x => x.IsRename);
            Assert.StartsWith("Rename Column [Nm] >> [Name]", rename.ListInfo.Single());
            Assert.True(res.Single(x => x.ListInfo.Contains("Table: [Customer]>>remove column [Nm]")).IsDel);
            Assert.StartsWith("ALTER VIEW", res.Single(x => x.ListInfo.Contains("Change_VIEW_[vCustomer]")).ListCmd.Single());
            Assert.EndsWith("DROP CONSTRAINT PK_Other;", res.Single(x => x.ListInfo.Contains("Delete Primary key for table: Customer")).ListCmd.Single());
            var dropIndex = res.Single(x => x.ListInfo.Contains("Del Index [Customer] >> IX_Old >> Nm"));
            Assert.False(dropIndex.IsDel);
            // Exactly one item may carry the DROP INDEX command, so it cannot be duplicated across
            // items.
            Assert.Single(res, x => x.ListCmd.Any(c => c.StartsWith("DROP INDEX \"IX_Old\"")));
            Assert.StartsWith("ALTER PROCEDURE", res.Single(x => x.ListInfo.Contains("Change_SQL_STORED_PROCEDURE_[pCustomer]")).ListCmd.Single());

            // The drop-index and rename commands are run by hand first. "GO" is a client batch
            // separator rather than T-SQL, so it is skipped; Update then applies the rest.
            foreach (var cmd in dropIndex.ListCmd.Concat(rename.ListCmd).Where(x => x != "GO"))
                Assert.Equal("", SqlGenData.ExeCmd(db, cmd, false));
            Assert.Equal("", SqlGen.Update(snapshot, db).Err);
            Assert.Empty(SqlGen.GetSqlGenDataRes(snapshot, db, false).ListSqlGenRes);
            var data = SqlGenData.GetDbData(db, false);
            // After the update, the key is back on Id and Name is NOT NULL again. Ann's value must
            // also survive the rename path, which the view query checks.
            Assert.Equal("Id", data.ListIndexDefAll.Single(x => x.is_primary_key).ColumnName);
            Assert.False(data.ListCOLUMNS.Single(x => x.TABLE_NAME == "Customer" && x.COLUMN_NAME == "Name").IS_NULLABLE);
            Assert.Equal("Ann", sql.GetStr("SELECT [Name] FROM [vCustomer]"));
        }

        [Fact]
        public void Update_AddsANotNullColumnToATableWithRows_PastAChangedColumnType()
        {
            string from = Source();
            string to = Db.ConnStr("nn" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Assert.Equal("", SqlGen.Update(from, to).Err);
            // "to" gets a row before the NOT NULL columns are added, so Update cannot simply add
            // them without a value.
            new SqlSelect(to).Exe("INSERT INTO [Customer] ([Name]) VALUES ('Bob')");
            var sql = new SqlSelect(from);
            sql.Exe("CREATE TABLE [dbo].[Tag]([Code] [nvarchar](10) NOT NULL)");
            sql.Exe("ALTER TABLE [dbo].[Customer] ADD [Level] [int] NULL");
            sql.Exe("ALTER TABLE [dbo].[Tag] ADD [Rank] [int] NOT NULL");
            sql.Exe("ALTER TABLE [dbo].[Tag] ADD [Since] [datetime] NOT NULL");
            sql.Exe("CREATE VIEW [dbo].[vTag] AS SELECT [Code] FROM [dbo].[Tag]");
            Assert.Equal("", sql.ErrorStr);
            new SqlSelect(to).Exe("CREATE TABLE [dbo].[Tag]([Code] [nvarchar](10) NOT NULL)");
            new SqlSelect(to).Exe("INSERT INTO [Tag] ([Code]) VALUES ('a')");
            // City becomes int on the "to" side. The test expects this type mismatch to stay
            // reported, with no commands, after Update.
            new SqlSelect(to).Exe("ALTER TABLE [dbo].[Customer] ALTER COLUMN [City] [int] NULL");
            var up = SqlGen.Update(from, to);
            Assert.Equal("", up.Err);
            Assert.False(up.IsNotDone);
            var left = SqlGen.GetSqlGenDataRes(from, to, true).ListSqlGenRes.Where(x => !x.IsDel).ToList();
            Assert.Contains("Table: [Customer]>>add/change type column [City](DATA_TYPE_nvarchar)", left.SelectMany(x => x.ListInfo));
            Assert.Empty(left.SelectMany(x => x.ListCmd));
            // The row 'a' in Tag still shows through the new view, so adding the columns did not
            // drop or recreate the table.
            Assert.Equal("a", new SqlSelect(to).GetStr("SELECT [Code] FROM [vTag]"));
            // Rank was added as NOT NULL to a table already holding one row, and that row reads 0.
            Assert.Equal(0, new SqlSelect(to).GetIntFromCmd("SELECT [Rank] FROM [Tag]"));
            Assert.False(SqlGenData.GetDbData(to, false).ListCOLUMNS.Single(x => x.COLUMN_NAME == "Rank").IS_NULLABLE);
            Assert.False(SqlGenData.GetDbData(to, false).ListCOLUMNS.Single(x => x.COLUMN_NAME == "Since").IS_NULLABLE);
        }

        [Fact]
        public void SnapshotFindsARenamedTableByObjectId()
        {
            string db = Source();
            string path = Path.Combine(LogSetup.NewFolder("snap"), "before.xml");
            Assert.Equal("", Serializing.Save(SqlGenData.GetDbData(db, false), path));
            var sql = new SqlSelect(db);
            // sp_rename keeps the object id. The snapshot matches the table by that id and reports
            // a rename from Client back to Customer, not a drop and create.
            sql.Exe("sp_rename '[dbo].[Customer]', 'Client'");
            Assert.Equal("", sql.ErrorStr);
            var res = SqlGen.GetSqlGenDataRes(path, db, false).ListSqlGenRes;
            var rename = res.Single(x => x.IsRename);
            Assert.Equal("Tabl Renamed Form [Client] To [Customer]", rename.ListInfo.Single());
            Assert.Equal("sp_rename 'Client', 'Customer'", rename.ListCmd.Single());
            Assert.Equal("", SqlGen.Update(path, db).Err);
            Assert.True(SqlCommon.IsTableExists("Customer", db));
            Assert.False(SqlCommon.IsTableExists("Client", db));
        }

        [Fact]
        public void CatalogInit_CreatesAMissingDatabase()
        {
            string to = Db.ConnStr("cat" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // A catalog that does not exist yet yields a CREATE DATABASE command. After it is run,
            // the same call returns an empty Cmd.
            var init = SqlGenData.GetCmdCatInit(to);
            Assert.Equal("", init.Err);
            Assert.StartsWith("CREATE DATABASE [cat", init.Cmd);
            Assert.Equal("", SqlGenData.ExeCmd(to, init.Cmd, true));
            Assert.Equal("", SqlGenData.GetCmdCatInit(to).Cmd);
            // A connection string with no Initial Catalog is rejected with an error instead of a
            // command.
            Assert.Equal("Initial Catalog is empty", SqlGenData.GetCmdCatInit("Data Source=x;").Err);
        }

        [Fact]
        public void Backup_WritesABakFileAndReportsIt()
        {
            string catalog = new SqlSelect(Source()).GetInitCatalog();
            // The comma in the server text becomes "\SQLEXPRESS,", so for example "host,1433"
            // turns into "host\SQLEXPRESS,1433".
            string conn = $"Data Source={Db.Server.Replace(",", "\\SQLEXPRESS,")};Initial Catalog={catalog};User ID=tests;Password=tests;";
            var res = SqlGenBak.BackUp(conn);
            Assert.Equal("", res.Err);
            // Info begins with the backup file path, followed by " | Size: ", so the path is the
            // text before that marker.
            string path = res.Info.Substring(0, res.Info.IndexOf(" | Size: "));
            Assert.EndsWith("_" + catalog + ".bak", path);
            Assert.True(new FileInfo(path).Length > 0);
            File.Delete(path);
            string file = Path.Combine(LogSetup.NewFolder("bak"), "db.bak");
            var sql = new SqlSelect(Db.ConnStr(catalog));
            Assert.Equal("", sql.BackupDb(file));
            Assert.Equal(file, sql.PathFileTo);
            Assert.True(File.Exists(file));
            // A second backup to an existing file is refused with this message instead of
            // overwriting the file.
            Assert.Equal("File.Exists: " + file, new SqlSelect(Db.ConnStr(catalog)).BackupDb(file));
            string folder = LogSetup.NewFolder("bakdir");
            // Given a folder, BackupDb makes a file inside it whose name ends in "_" plus the
            // catalog name and ".bak", and reports the full path in PathFileTo.
            Assert.Equal("", sql.BackupDb(folder));
            Assert.Equal(folder, Path.GetDirectoryName(sql.PathFileTo));
            Assert.EndsWith("_" + catalog + ".bak", sql.PathFileTo);
            Assert.True(File.Exists(sql.PathFileTo));
        }

        [Fact]
        public void ExportQueryAndProcedureToCsv()
        {
            string from = Source();
            new SqlSelect(from).Exe("INSERT INTO [Customer] ([Name], [City]) VALUES ('Bob', 'Rome')");
            string folder = LogSetup.NewFolder("csvout");
            var csv = new SqlCsv(from) { SelectValue = "SELECT [Name], [City] FROM [Customer] ORDER BY [Name]" };
            csv.ExportToCsv(folder, "query.csv", ";");
            // The first line holds the column names, and each row follows it, joined with the
            // delimiter passed in.
            Assert.Equal(new[] { "Name;City", "Ann;Oslo", "Bob;Rome" }, File.ReadAllLines(Path.Combine(folder, "query.csv")));
            var proc = new SqlCsv(from) { ProcedureName = "pCustomer" };
            proc.AddParamValue("city", "Rome");
            // The name is given without an extension, and the test expects proc.csv to be written.
            proc.ExportToCsv(folder, "proc", ",");
            // SELECT * gives all three columns, and the procedure filter leaves only Bob, at Id 2.
            Assert.Equal(new[] { "Id,Name,City", "2,Bob,Rome" }, File.ReadAllLines(Path.Combine(folder, "proc.csv")));
        }

        [Fact]
        public void LoadCsvIntoTable_MakesTheTableFromTheHeader()
        {
            string conn = Db.NewCatalog("csvin");
            string path = Path.Combine(LogSetup.NewFolder("csvin"), "people.csv");
            File.WriteAllLines(path, new[] { "Name,City", "Ann,Oslo", "Bob,Rome" });
            var csv = new SqlCsv(conn);
            // The People table does not exist yet, so its columns come from the header line
            // "Name,City".
            csv.InsertToTableNoFirstRow(path, "People", false);
            var sql = new SqlSelect(conn);
            Assert.Equal(new System.Collections.Generic.List<string> { "Oslo", "Rome" }, sql.GetList("SELECT [City] FROM [People] ORDER BY [Name]"));
            csv.InsertToTableNoFirstRow(path, "People", true);
            // After a second load with true, the table still holds two rows, not four.
            Assert.Equal(2, sql.GetCountFromTable("People"));
            File.WriteAllLines(path, new[] { "Name,City" });
            csv.InsertToTableNoFirstRow(path, "People", false);
            // A file with only a header line is rejected with this error and loads nothing.
            Assert.Equal("lineCount <= 1", csv.Error);
        }
    }
}
