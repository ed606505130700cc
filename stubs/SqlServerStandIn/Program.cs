// Stand-in for SQL Server, for refSql's jobs on machines without one (README names it as such).
// It answers SqlClient in TDS on 127.0.0.1 and carries out the T-SQL that refSql sends on SQLite,
// one database file per catalog in a data folder. Usage: SqlServerStandIn.exe <port> <dataFolder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        public static string DataFolder;

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            DataFolder = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(DataFolder);
            Catalog.Open("master").Dispose();
            // Listens on the loopback address only, so other machines cannot connect, unlike a SQL
            // Server listening on a network port.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1," + port);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>One SQLite file per catalog.</summary>
    static class Catalog
    {
        public static string PathOf(string name) => Path.Combine(Program.DataFolder, name.ToLowerInvariant() + ".db");
        public static bool Exists(string name) => File.Exists(PathOf(name));

        public static SqliteConnection Open(string name)
        {
            var c = new SqliteConnection("Data Source=" + PathOf(name) + ";BinaryGUID=False;DateTimeFormat=ISO8601");
            c.Open();
            Exec(c, "CREATE TABLE IF NOT EXISTS __procs(name TEXT PRIMARY KEY, body TEXT, definition TEXT, create_date TEXT)");
            Exec(c, "CREATE TABLE IF NOT EXISTS __views(name TEXT PRIMARY KEY, definition TEXT, create_date TEXT, modify_date TEXT)");
            Exec(c, "CREATE TABLE IF NOT EXISTS __keys(name TEXT PRIMARY KEY COLLATE NOCASE)");
            return c;
        }

        /// <summary>Runs a statement with its values bound as @v0, @v1, ...</summary>
        public static void Exec(SqliteConnection c, string sql, params object[] values)
        {
            using (var cmd = Command(c, sql, values)) cmd.ExecuteNonQuery();
        }

        public static SqliteCommand Command(SqliteConnection c, string sql, object[] values)
        {
            var cmd = new SqliteCommand(sql, c);
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@v" + i, values[i] ?? DBNull.Value);
            return cmd;
        }
    }

    class Session
    {
        readonly TcpClient _client;
        readonly NetworkStream _stream;
        SqliteConnection _db;
        string _dbName = "master";
        const int PacketSize = 4096;

        public Session(TcpClient client)
        {
            _client = client;
            _stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] msg = ReadMessage(out type);
                    if (msg == null) break;
                    var w = new TdsWriter();
                    // Only prelogin, login, SQL batch, RPC and attention packets get a real
                    // answer; any other packet type gets a reply with no tokens.
                    if (type == 0x12) PreLogin(w);
                    else if (type == 0x10) Login(msg, w);
                    else if (type == 0x01) Batch(msg, w);
                    else if (type == 0x03) Rpc(msg, w);
                    else if (type == 0x06) w.Done(0x20, 0, 0xFD);
                    Send(w.ToArray());
                }
            }
            catch (IOException) { }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
            finally { _db?.Dispose(); _client.Close(); }
        }

        byte[] ReadMessage(out byte type)
        {
            type = 0;
            var ms = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                if (!ReadExact(header, 8)) return null;
                type = header[0];
                int len = (header[2] << 8) | header[3];
                var body = new byte[len - 8];
                if (!ReadExact(body, body.Length)) return null;
                ms.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) return ms.ToArray();
            }
        }

        bool ReadExact(byte[] buf, int count)
        {
            int off = 0;
            while (off < count)
            {
                int n = _stream.Read(buf, off, count - off);
                if (n <= 0) return false;
                off += n;
            }
            return true;
        }

        void Send(byte[] data)
        {
            int off = 0, id = 1;
            do
            {
                int len = Math.Min(PacketSize - 8, data.Length - off);
                bool last = off + len >= data.Length;
                var p = new byte[len + 8];
                p[0] = 0x04; p[1] = (byte)(last ? 1 : 0);
                p[2] = (byte)((len + 8) >> 8); p[3] = (byte)(len + 8);
                p[6] = (byte)id++;
                Buffer.BlockCopy(data, off, p, 8, len);
                _stream.Write(p, 0, p.Length);
                off += len;
            } while (off < data.Length);
        }

        void PreLogin(TdsWriter w)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off), terminator.
            byte[][] data = { new byte[] { 12, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int off = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                w.Byte((byte)i); w.UShortBE(off); w.UShortBE(data[i].Length);
                off += data[i].Length;
            }
            w.Byte(0xFF);
            foreach (var d in data) w.Bytes(d);
        }

        void Login(byte[] msg, TdsWriter w)
        {
            // Only the requested database is read from the login packet. User name and password
            // are never checked, so any login succeeds, unlike SQL Server, which rejects bad
            // credentials.
            int ib = BitConverter.ToUInt16(msg, 68), cch = BitConverter.ToUInt16(msg, 70);
            string db = cch > 0 ? Encoding.Unicode.GetString(msg, ib, cch * 2) : "master";
            if (!Catalog.Exists(db))
            {
                w.Error(4060, "Cannot open database \"" + db + "\" requested by the login. The login failed.");
                w.Done(0x02, 0, 0xFD);
                return;
            }
            _db = Catalog.Open(db);
            _dbName = db;
            w.EnvChange(1, db, "master");
            w.EnvChangeCollation();
            w.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
            var ack = new TdsWriter();
            ack.Byte(1); ack.Bytes(new byte[] { 0x74, 0, 0, 4 }); ack.BVarChar("SqlServerStandIn"); ack.Bytes(new byte[] { 12, 0, 0, 0 });
            w.Byte(0xAD); w.UShort(ack.Length); w.Bytes(ack.ToArray());
            w.Done(0, 0, 0xFD);
        }

        void Batch(byte[] msg, TdsWriter w)
        {
            int skip = BitConverter.ToInt32(msg, 0);
            string sql = Encoding.Unicode.GetString(msg, skip, msg.Length - skip);
            Execute(sql, new Dictionary<string, object>(), w, false);
        }

        void Rpc(byte[] msg, TdsWriter w)
        {
            var r = new TdsReader(msg);
            r.Pos = BitConverter.ToInt32(msg, 0);
            int nameLen = r.UShort();
            string proc = nameLen == 0xFFFF ? "#" + r.UShort() : r.Unicode(nameLen);
            r.UShort();
            var values = new List<KeyValuePair<string, object>>();
            while (r.Pos < msg.Length)
            {
                string name = r.Unicode(r.Byte());
                r.Byte();
                values.Add(new KeyValuePair<string, object>(name, r.TypedValue()));
            }
            var pars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // sp_executesql, by id 10 or by name, is the only system procedure recognised. Other
            // procedure ids become "#n" and are looked up among stored procedures, where SQL
            // Server would run them.
            if (proc == "#10" || proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var v in values.Skip(2)) pars[v.Key] = v.Value;
                Execute((string)values[0].Value, pars, w, true);
            }
            else
            {
                foreach (var v in values) pars[v.Key] = v.Value;
                CallProcedure(Sql.Unquote(proc), pars, w);
            }
            // The return status is always 0, unlike SQL Server, which sends the procedure's RETURN
            // value.
            w.Byte(0x79); w.Int(0);
            w.Done(0, 0, 0xFE);
        }

        void CallProcedure(string name, Dictionary<string, object> pars, TdsWriter w)
        {
            var rows = SysViews.Rows(_db, "SELECT body FROM __procs WHERE name = @v0 COLLATE NOCASE", name);
            if (rows.Count == 0)
            {
                w.Error(2812, "Could not find stored procedure '" + name + "'.");
                return;
            }
            Execute((string)rows[0][0], pars, w, true);
        }

        /// <summary>Runs a batch statement by statement; a failure ends it with an ERROR token.</summary>
        void Execute(string batch, Dictionary<string, object> pars, TdsWriter w, bool inProc)
        {
            byte doneToken = inProc ? (byte)0xFF : (byte)0xFD;
            var statements = Sql.Split(batch);
            if (statements.Count == 0) { w.Done(0, 0, doneToken); return; }
            for (int i = 0; i < statements.Count; i++)
            {
                ushort more = (ushort)(i < statements.Count - 1 ? 0x01 : 0);
                try
                {
                    RunStatement(statements[i], pars, w, more, doneToken);
                }
                catch (Exception ex)
                {
                    // Every failure is reported as error 50000 with the SQLite message and ends
                    // the rest of the batch. SQL Server sends its own error numbers and carries on
                    // after many statement-level errors.
                    w.Error(50000, ex.Message.Replace("\r", " ").Replace("\n", " "));
                    w.Done(0x02, 0, doneToken);
                    return;
                }
            }
        }

        void RunStatement(string text, Dictionary<string, object> pars, TdsWriter w, ushort more, byte doneToken)
        {
            var special = Special(text, w, more, doneToken);
            if (special) return;
            var tr = Sql.Translate(text, _dbName, Attach);
            Catalog.Exec(_db, "BEGIN");
            try
            {
                if (tr.UsesCatalog) SysViews.Refresh(_db, tr.Catalog ?? "main", tr.Catalog ?? _dbName);
                using (var cmd = new SqliteCommand(tr.Text, _db))
                {
                    foreach (var p in pars)
                        if (Regex.IsMatch(tr.Text, Regex.Escape(p.Key) + @"\b", RegexOptions.IgnoreCase))
                            cmd.Parameters.AddWithValue(p.Key.StartsWith("@") ? p.Key : "@" + p.Key, Sql.ToSqlite(p.Value));
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.FieldCount > 0)
                        {
                            var declared = tr.Aggregated.ToDictionary(a => a.Key, a => SysViews.Rows(_db, "SELECT type FROM pragma_table_info(@v0) WHERE name = @v1 COLLATE NOCASE", a.Value[0], a.Value[1])
                                .Select(r => (string)r[0]).FirstOrDefault(), StringComparer.OrdinalIgnoreCase);
                            long count = ResultWriter.Write(reader, w, tr.BitResult, declared);
                            w.Done((ushort)(0x10 | more), 0xC1, count, doneToken);
                        }
                        else
                        {
                            reader.Close();
                            foreach (var after in tr.After) Catalog.Exec(_db, after);
                            foreach (var key in tr.Keys) Catalog.Exec(_db, Sql.KeyInsert, key);
                            long affected = Math.Max(0, reader.RecordsAffected);
                            w.Done((ushort)(0x10 | more), 0xC3, affected, doneToken);
                        }
                    }
                }
                Catalog.Exec(_db, "COMMIT");
            }
            catch
            {
                try { Catalog.Exec(_db, "ROLLBACK"); } catch { }
                throw;
            }
        }

        void Attach(string catalog)
        {
            if (catalog.Equals(_dbName, StringComparison.OrdinalIgnoreCase)) return;
            if (SysViews.Rows(_db, "SELECT 1 FROM pragma_database_list WHERE name = @v0 COLLATE NOCASE", catalog).Count > 0) return;
            if (!Catalog.Exists(catalog)) throw new Exception("Database '" + catalog + "' does not exist.");
            Catalog.Exec(_db, "ATTACH DATABASE @v0 AS \"" + catalog + "\"", Catalog.PathOf(catalog));
        }

        /// <summary>Statements that are not SQL for SQLite: catalogs, procedures, bulk load, backup.</summary>
        bool Special(string text, TdsWriter w, ushort more, byte doneToken)
        {
            Match m;
            if ((m = Regex.Match(text, @"^\s*CREATE\s+DATABASE\s+\[?([^\]\s;]+)\]?\s*;?\s*$", RegexOptions.IgnoreCase)).Success)
            {
                string name = m.Groups[1].Value;
                if (Catalog.Exists(name)) throw new Exception("Database '" + name + "' already exists. Choose a different database name.");
                Catalog.Open(name).Dispose();
            }
            else if ((m = Regex.Match(text, @"^\s*(CREATE|ALTER)\s+PROCEDURE\s+((?:\[?\w+\]?\.)?\[?\w+\]?)(.*?)\bAS\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
            {
                string procName = Sql.Unquote(m.Groups[2].Value);
                bool alter = m.Groups[1].Value.Equals("ALTER", StringComparison.OrdinalIgnoreCase);
                if (SysViews.Rows(_db, "SELECT 1 FROM __procs WHERE name = @v0 COLLATE NOCASE", procName).Count != (alter ? 1 : 0))
                    throw new Exception(alter ? "Could not find stored procedure '" + procName + "'." : "There is already an object named '" + procName + "' in the database.");
                string body = m.Groups[4].Value.Trim();
                var be = Regex.Match(body, @"^BEGIN\b(.*)\bEND\s*;?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (be.Success) body = be.Groups[1].Value;
                Catalog.Exec(_db, "INSERT OR REPLACE INTO __procs(name, body, definition, create_date) VALUES (@v0, @v1, @v2, COALESCE((SELECT create_date FROM __procs WHERE name = @v0), datetime('now','localtime')))",
                    procName, body, Regex.Replace(text.Trim(), @"^ALTER", "CREATE", RegexOptions.IgnoreCase));
            }
            else if ((m = Regex.Match(text, @"^\s*(CREATE|ALTER)\s+VIEW\s+((?:\[?\w+\]?\.)?\[?\w+\]?)\s+AS\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
            {
                string name = Sql.Unquote(m.Groups[2].Value);
                bool alter = m.Groups[1].Value.Equals("ALTER", StringComparison.OrdinalIgnoreCase);
                var tr = Sql.Translate(m.Groups[3].Value, _dbName, Attach);
                Catalog.Exec(_db, "BEGIN");
                try
                {
                    if (alter) Catalog.Exec(_db, "DROP VIEW \"" + name + "\"");
                    Catalog.Exec(_db, "CREATE VIEW \"" + name + "\" AS " + tr.Text);
                    Catalog.Exec(_db, "INSERT OR REPLACE INTO __views(name, definition, create_date, modify_date) VALUES (@v0, @v1, COALESCE((SELECT create_date FROM __views WHERE name = @v0), datetime('now','localtime')), datetime('now','localtime'))",
                        name, Regex.Replace(text.Trim(), @"^ALTER", "CREATE", RegexOptions.IgnoreCase));
                    Catalog.Exec(_db, "COMMIT");
                }
                catch { Catalog.Exec(_db, "ROLLBACK"); throw; }
            }
            else if ((m = Regex.Match(text, @"^\s*DROP\s+PROCEDURE\s+(\S+?)\s*;?\s*$", RegexOptions.IgnoreCase)).Success)
            {
                string procName = Sql.Unquote(m.Groups[1].Value);
                if (SysViews.Rows(_db, "SELECT 1 FROM __procs WHERE name = @v0 COLLATE NOCASE", procName).Count == 0)
                    throw new Exception("Cannot drop the procedure '" + procName + "', because it does not exist.");
                Catalog.Exec(_db, "DELETE FROM __procs WHERE name = @v0 COLLATE NOCASE", procName);
            }
            else if ((m = Regex.Match(text, @"^\s*sp_rename\s+'([^']*)'\s*,\s*'([^']*)'\s*;?\s*$", RegexOptions.IgnoreCase)).Success)
            {
                Catalog.Exec(_db, "ALTER TABLE \"" + Sql.Unquote(m.Groups[1].Value) + "\" RENAME TO \"" + Sql.Unquote(m.Groups[2].Value) + "\"");
            }
            else if ((m = Regex.Match(text, @"^\s*ALTER\s+TABLE\s+(\S+)\s+(ALTER\s+COLUMN|ADD\s+CONSTRAINT|DROP\s+CONSTRAINT|ADD)\s+(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success
                && AlterTable(Sql.Unquote(m.Groups[1].Value), Regex.Replace(m.Groups[2].Value.ToUpperInvariant(), @"\s+", " "), m.Groups[3].Value))
            {
            }
            else if ((m = Regex.Match(text, @"^\s*BULK\s+INSERT\s+(\S+)\s+FROM\s+'((?:[^']|'')*)'\s+WITH\s*\((.*)\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
            {
                long n = BulkInsert(Sql.Unquote(m.Groups[1].Value), m.Groups[2].Value.Replace("''", "'"), m.Groups[3].Value);
                w.Done((ushort)(0x10 | more), 0xC3, n, doneToken);
                return true;
            }
            else if ((m = Regex.Match(text, @"^\s*BACKUP\s+DATABASE\s+\[?([^\]\s]+)\]?\s+TO\s+DISK\s*=\s*'((?:[^']|'')*)'", RegexOptions.IgnoreCase)).Success)
            {
                string name = m.Groups[1].Value, file = m.Groups[2].Value.Replace("''", "'");
                if (!Catalog.Exists(name)) throw new Exception("Database '" + name + "' does not exist.");
                using (var c = Catalog.Open(name))
                {
                    if (File.Exists(file)) File.Delete(file);
                    // The backup is a SQLite copy made by VACUUM INTO, and any existing file is
                    // deleted first. SQL Server writes its own backup format and by default
                    // appends to the file.
                    Catalog.Exec(c, "VACUUM INTO @v0", file);
                }
            }
            else return false;
            w.Done(more, 0, 0, doneToken);
            return true;
        }

        /// <summary>
        /// ALTER TABLE forms SQLite lacks: ALTER COLUMN edits the stored definition, a primary key
        /// is kept as a unique index listed in __keys, and a NOT NULL column joins an empty table.
        /// Returns false for an ADD that SQLite runs as it is.
        /// </summary>
        bool AlterTable(string table, string action, string rest)
        {
            string def = Sql.Translate(rest, _dbName, Attach).Text.Trim();
            if (action == "ADD CONSTRAINT" || action == "ADD" && Regex.IsMatch(def, @"^CONSTRAINT\b", RegexOptions.IgnoreCase))
            {
                var k = Regex.Match(Regex.Replace(def, @"^CONSTRAINT\s+", "", RegexOptions.IgnoreCase), @"^""?(\w+)""?\s+PRIMARY\s+KEY\s*\((.*)\)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!k.Success) throw new Exception("Unsupported constraint: " + rest);
                Catalog.Exec(_db, Sql.PrimaryKey(k.Groups[1].Value, table, k.Groups[2].Value));
                Catalog.Exec(_db, Sql.KeyInsert, k.Groups[1].Value);
                return true;
            }
            if (action == "DROP CONSTRAINT")
            {
                string name = Sql.Unquote(def);
                if (SysViews.Rows(_db, "SELECT 1 FROM __keys WHERE name = @v0", name).Count == 0)
                    throw new Exception("'" + name + "' is not a constraint.");
                Catalog.Exec(_db, "DROP INDEX \"" + name + "\"");
                Catalog.Exec(_db, "DELETE FROM __keys WHERE name = @v0", name);
                return true;
            }
            var col = Regex.Match(def, @"^""?(\w+)""?\s+(.*)$", RegexOptions.Singleline);
            string column = col.Groups[1].Value;
            bool notNull = Regex.IsMatch(def, @"\bNOT\s+NULL\b", RegexOptions.IgnoreCase);
            bool identity = Regex.IsMatch(def, @"\bidentity\b", RegexOptions.IgnoreCase);
            if (action == "ADD")
            {
                if (!identity && !(notNull && !Regex.IsMatch(def, @"\bDEFAULT\b", RegexOptions.IgnoreCase))) return false;
                long rows = (long)SysViews.Rows(_db, "SELECT COUNT(*) FROM \"" + table + "\"")[0][0];
                if (notNull && !identity && rows > 0)
                    throw new Exception("ALTER TABLE only allows columns to be added that can contain nulls, or have a DEFAULT definition specified. Column '" + column + "' cannot be added to non-empty table '" + table + "' because it does not satisfy these conditions.");
                Catalog.Exec(_db, "ALTER TABLE \"" + table + "\" ADD \"" + column + "\" " + Regex.Replace(col.Groups[2].Value, @"\bNOT\s+NULL\b", "NULL", RegexOptions.IgnoreCase));
                if (identity)
                {
                    Catalog.Exec(_db, "UPDATE \"" + table + "\" SET \"" + column + "\" = rowid");
                    Catalog.Exec(_db, Sql.IdentityTrigger(table, column));
                }
                else EditColumn(table, column, def);
                return true;
            }
            EditColumn(table, column, def);
            return true;
        }

        /// <summary>Replaces one column's definition in the table's stored CREATE TABLE text.</summary>
        void EditColumn(string table, string column, string def)
        {
            var rows = SysViews.Rows(_db, "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @v0 COLLATE NOCASE", table);
            if (rows.Count == 0) throw new Exception("Cannot find the object \"" + table + "\".");
            string sql = (string)rows[0][0];
            int open = sql.IndexOf('('), close = sql.LastIndexOf(')');
            var items = Sql.SplitTop(sql.Substring(open + 1, close - open - 1), ',');
            int i = items.FindIndex(x => Regex.IsMatch(x.Trim(), @"^[""\[]?" + Regex.Escape(column) + @"[""\]]?(\s|$)", RegexOptions.IgnoreCase));
            if (i < 0) throw new Exception("Invalid column name '" + column + "'.");
            // ALTER COLUMN keeps a column's IDENTITY, as SQL Server does.
            if (Regex.IsMatch(items[i], @"\bidentity\b", RegexOptions.IgnoreCase) && !Regex.IsMatch(def, @"\bidentity\b", RegexOptions.IgnoreCase))
                def = Regex.Replace(def, @"^(""?\w+""?\s+\w+(\s*\([^)]*\))?)", "$1 identity");
            items[i] = " " + def;
            string newSql = sql.Substring(0, open + 1) + string.Join(",", items) + sql.Substring(close);
            long version = (long)SysViews.Rows(_db, "PRAGMA schema_version")[0][0];
            // Only the stored CREATE TABLE text changes; rows already in the table are not
            // converted or checked against the new definition, unlike ALTER COLUMN in SQL Server.
            Catalog.Exec(_db, "PRAGMA writable_schema = ON");
            Catalog.Exec(_db, "UPDATE sqlite_master SET sql = @v0 WHERE type = 'table' AND name = @v1 COLLATE NOCASE", newSql, table);
            Catalog.Exec(_db, "PRAGMA schema_version = " + (version + 1));
            Catalog.Exec(_db, "PRAGMA writable_schema = OFF");
        }

        long BulkInsert(string table, string file, string options)
        {
            // FIELDTERMINATOR is the only WITH option read, so others such as ROWTERMINATOR or
            // FIRSTROW are ignored. Each non-empty line becomes one row, fields are bound as text,
            // and missing trailing fields become NULL.
            var fm = Regex.Match(options, @"FIELDTERMINATOR\s*=\s*'([^']*)'", RegexOptions.IgnoreCase);
            string sep = fm.Success ? fm.Groups[1].Value : "\t";
            var cols = SysViews.Rows(_db, "SELECT name FROM pragma_table_info(@v0)", table);
            if (cols.Count == 0) throw new Exception("Invalid object name '" + table + "'.");
            long n = 0;
            Catalog.Exec(_db, "BEGIN");
            foreach (var line in File.ReadAllLines(file))
            {
                if (line.Length == 0) continue;
                var fields = line.TrimEnd('\r').Split(new[] { sep }, StringSplitOptions.None);
                Catalog.Exec(_db, "INSERT INTO \"" + table + "\" VALUES (" + string.Join(",", cols.Select((c, i) => "@v" + i)) + ")",
                    cols.Select((c, i) => i < fields.Length ? (object)fields[i] : null).ToArray());
                n++;
            }
            Catalog.Exec(_db, "COMMIT");
            return n;
        }
    }
}
