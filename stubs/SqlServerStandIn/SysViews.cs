// Catalog views of the SQL Server stand-in (sys.*, INFORMATION_SCHEMA.*, sysdatabases), filled
// as temporary tables from SQLite's own schema before a statement that reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class SysViews
    {
        static readonly string[] Tables =
        {
            "sys_objects(object_id int, name nvarchar, schema_id int, parent_object_id int, type nvarchar, type_desc nvarchar, is_ms_shipped bit, create_date datetime, modify_date datetime)",
            "sys_tables(object_id int, name nvarchar, schema_id int, type nvarchar, is_ms_shipped bit)",
            "sys_schemas(schema_id int, name nvarchar)",
            "sys_columns(object_id int, name nvarchar, column_id int, system_type_id int, user_type_id int, max_length int, precision int, scale int, is_nullable bit, is_identity bit)",
            "sys_sql_modules(object_id int, definition nvarchar)",
            "sys_indexes(object_id int, name nvarchar, index_id int, type int, type_desc nvarchar, is_unique bit, is_primary_key bit, is_unique_constraint bit)",
            "sys_index_columns(object_id int, index_id int, index_column_id int, column_id int, key_ordinal int, is_descending_key bit, is_included_column bit)",
            "sys_databases(name nvarchar COLLATE NOCASE, dbid int, filename nvarchar)",
            "information_schema_tables(TABLE_CATALOG nvarchar, TABLE_SCHEMA nvarchar, TABLE_NAME nvarchar, TABLE_TYPE nvarchar)",
            "information_schema_columns(TABLE_CATALOG nvarchar, TABLE_SCHEMA nvarchar, TABLE_NAME nvarchar, COLUMN_NAME nvarchar, ORDINAL_POSITION int, COLUMN_DEFAULT nvarchar, IS_NULLABLE nvarchar, DATA_TYPE nvarchar, CHARACTER_MAXIMUM_LENGTH int, NUMERIC_PRECISION tinyint, NUMERIC_SCALE int)",
            "information_schema_routines(ROUTINE_CATALOG nvarchar, ROUTINE_SCHEMA nvarchar, ROUTINE_NAME nvarchar, ROUTINE_TYPE nvarchar, ROUTINE_DEFINITION nvarchar, CREATED datetime, LAST_ALTERED datetime)",
        };

        static readonly Dictionary<string, int> TypeIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "nvarchar", 231 }, { "varchar", 167 }, { "nchar", 239 }, { "char", 175 }, { "ntext", 99 }, { "text", 35 },
            { "int", 56 }, { "integer", 56 }, { "bigint", 127 }, { "smallint", 52 }, { "tinyint", 48 }, { "bit", 104 },
            { "datetime", 61 }, { "datetime2", 42 }, { "date", 40 }, { "uniqueidentifier", 36 }, { "decimal", 106 },
            { "numeric", 108 }, { "money", 60 }, { "float", 62 }, { "real", 59 }, { "varbinary", 165 }, { "binary", 173 },
        };

        /// <summary>Object ids differ from catalog to catalog and stay with an object across a rename.</summary>
        public static int Offset(string catalog)
        {
            uint h = 2166136261;
            foreach (char c in catalog.ToLowerInvariant()) h = (h ^ c) * 16777619;
            return (int)(h % 1000 + 1) * 1000000;
        }

        public static void Refresh(SqliteConnection db, string schema, string catalog)
        {
            foreach (var t in Tables)
            {
                string name = t.Substring(0, t.IndexOf('('));
                Catalog.Exec(db, "DROP TABLE IF EXISTS temp." + name);
                Catalog.Exec(db, "CREATE TEMP TABLE " + t);
            }
            int off = Offset(catalog);
            Insert(db, "sys_schemas", 1, "dbo");
            // Only the .db files of the data folder are listed, each with dbid 0; SQL Server also
            // lists master, tempdb, model and msdb and gives each database its own id.
            foreach (var f in Directory.GetFiles(Program.DataFolder, "*.db").OrderBy(x => x))
                Insert(db, "sys_databases", Path.GetFileNameWithoutExtension(f), 0, f);

            var objects = Rows(db, "SELECT rowid, type, name, sql, tbl_name FROM \"" + schema + "\".sqlite_master WHERE name NOT LIKE 'sqlite_%' AND name NOT LIKE '\\_\\_%' ESCAPE '\\'");
            var ids = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            var created = Modules(db, schema);
            foreach (var o in objects.Where(o => (string)o[1] == "table" || (string)o[1] == "view"))
            {
                int id = off + Convert.ToInt32(o[0]);
                string name = (string)o[2];
                ids[name] = id;
                bool table = (string)o[1] == "table";
                created.TryGetValue(name, out var def);
                // An object with no recorded dates gets the current time on each refresh, unlike
                // SQL Server, whose create_date stays fixed.
                var date = def?[1] ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                Insert(db, "sys_objects", id, name, 1, 0, table ? "U " : "V ", table ? "USER_TABLE" : "VIEW", 0, date, def?[2] ?? date);
                Insert(db, "information_schema_tables", catalog, "dbo", name, table ? "BASE TABLE" : "VIEW");
                if (table) Insert(db, "sys_tables", id, name, 1, "U ", 0);
                else Insert(db, "sys_sql_modules", id, def?[0] ?? (string)o[3]);
                Columns(db, schema, catalog, id, name);
            }
            foreach (var p in Rows(db, "SELECT rowid, name, definition, create_date FROM \"" + schema + "\".__procs"))
            {
                int id = off + 500000 + Convert.ToInt32(p[0]);
                Insert(db, "sys_objects", id, p[1], 1, 0, "P ", "SQL_STORED_PROCEDURE", 0, p[3], p[3]);
                Insert(db, "sys_sql_modules", id, p[2]);
                Insert(db, "information_schema_routines", catalog, "dbo", p[1], "PROCEDURE", p[2], p[3], p[3]);
            }
            var keys = new HashSet<string>(Rows(db, "SELECT name FROM \"" + schema + "\".__keys").Select(r => (string)r[0]), StringComparer.OrdinalIgnoreCase);
            foreach (var k in objects.Where(o => (string)o[1] == "index" && keys.Contains((string)o[2]) && ids.ContainsKey((string)o[4])))
            {
                string date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                Insert(db, "sys_objects", off + 800000 + Convert.ToInt32(k[0]), k[2], 1, ids[(string)k[4]], "PK", "PRIMARY_KEY_CONSTRAINT", 0, date, date);
            }
            Indexes(db, schema, objects, ids, keys);
        }

        static Dictionary<string, string[]> Modules(SqliteConnection db, string schema)
        {
            var d = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (var r in Rows(db, "SELECT name, definition, create_date, modify_date FROM \"" + schema + "\".__views"))
                d[(string)r[0]] = new[] { (string)r[1], Convert.ToString(r[2]), Convert.ToString(r[3]) };
            return d;
        }

        static void Columns(SqliteConnection db, string schema, string catalog, int id, string table)
        {
            foreach (var c in Rows(db, "SELECT cid, name, type, \"notnull\", dflt_value FROM pragma_table_info(@v0, @v1)", table, schema))
            {
                string declared = (string)c[2] ?? "";
                var m = Regex.Match(declared, @"^\s*(\w+)(?:\s*\(\s*(\d+|max)\s*(?:,\s*(\d+)\s*)?\))?", RegexOptions.IgnoreCase);
                string type = m.Success ? m.Groups[1].Value.ToLowerInvariant() : "nvarchar";
                if (type == "integer") type = "int";
                bool identity = declared.IndexOf("identity", StringComparison.OrdinalIgnoreCase) >= 0;
                int? chars = null;
                // precision and scale stay 0, or null in information_schema_columns, for every
                // type but decimal and numeric; SQL Server gives int a precision of 10, for
                // example.
                int maxLength, precision = 0, scale = 0;
                if (type.Contains("char") || type.Contains("binary") || type.Contains("text"))
                {
                    // A char, binary or text type declared with no length gives -1; SQL Server
                    // reports 16 for text and ntext and a length of one for the others.
                    chars = m.Groups[2].Success && m.Groups[2].Value.ToLower() != "max" ? int.Parse(m.Groups[2].Value) : -1;
                    maxLength = chars == -1 ? -1 : chars.Value * (type.StartsWith("n") ? 2 : 1);
                }
                else
                {
                    // max_length is fixed at 9 for decimal and numeric and at 4 for date, time,
                    // datetime2 and money; SQL Server gives 5 to 17 for decimal by precision and 8
                    // for money.
                    maxLength = type == "bigint" || type == "datetime" || type == "float" ? 8 : type == "bit" || type == "tinyint" ? 1 : type == "smallint" ? 2 : type == "uniqueidentifier" ? 16 : type == "decimal" || type == "numeric" ? 9 : 4;
                    if (type == "decimal" || type == "numeric")
                    {
                        precision = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 18;
                        scale = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
                    }
                }
                bool nullable = Convert.ToInt32(c[3]) == 0 && !identity;
                // time and sysname are not in TypeIds and get type id 0, and user_type_id always
                // equals system_type_id; in SQL Server, sysname has user type 256.
                TypeIds.TryGetValue(type, out int typeId);
                Insert(db, "sys_columns", id, c[1], Convert.ToInt32(c[0]) + 1, typeId, typeId, maxLength, precision, scale, nullable ? 1 : 0, identity ? 1 : 0);
                Insert(db, "information_schema_columns", catalog, "dbo", table, c[1], Convert.ToInt32(c[0]) + 1, c[4], nullable ? "YES" : "NO", type, chars, precision == 0 ? (object)null : precision, precision == 0 ? (object)null : scale);
            }
        }

        static void Indexes(SqliteConnection db, string schema, List<object[]> objects, Dictionary<string, int> ids, HashSet<string> keys)
        {
            foreach (var t in objects.Where(o => (string)o[1] == "table"))
            {
                string table = (string)t[2];
                if (!ids.TryGetValue(table, out int id)) continue;
                int indexId = 1;
                foreach (var ix in Rows(db, "SELECT name, \"unique\", origin FROM pragma_index_list(@v0, @v1) ORDER BY seq DESC", table, schema))
                {
                    string ixName = (string)ix[0];
                    string origin = (string)ix[2];
                    bool pk = origin == "pk" || keys.Contains(ixName);
                    if (pk || origin == "u")
                    {
                        var con = Regex.Match((string)t[3] ?? "", @"CONSTRAINT\s+""?(\w+)""?\s+" + (pk ? "PRIMARY\\s+KEY" : "UNIQUE"), RegexOptions.IgnoreCase);
                        if (con.Success) ixName = con.Groups[1].Value;
                    }
                    // A primary key is always clustered index 1, and a table without one gets no
                    // heap row with index 0, which SQL Server lists for every such table.
                    int thisId = pk ? 1 : ++indexId;
                    Insert(db, "sys_indexes", id, ixName, thisId, pk ? 1 : 2, pk ? "CLUSTERED" : "NONCLUSTERED", Convert.ToInt32(ix[1]), pk ? 1 : 0, origin == "u" ? 1 : 0);
                    int k = 1;
                    foreach (var col in Rows(db, "SELECT cid, \"desc\" FROM pragma_index_xinfo(@v0, @v1) WHERE key = 1 ORDER BY seqno", (string)ix[0], schema))
                    {
                        Insert(db, "sys_index_columns", id, thisId, k, Convert.ToInt32(col[0]) + 1, k, Convert.ToInt32(col[1]), 0);
                        k++;
                    }
                }
            }
        }

        public static List<object[]> Rows(SqliteConnection db, string sql, params object[] values)
        {
            var list = new List<object[]>();
            using (var cmd = Catalog.Command(db, sql, values))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                    list.Add(row);
                }
            return list;
        }

        static void Insert(SqliteConnection db, string table, params object[] values)
        {
            Catalog.Exec(db, "INSERT INTO temp." + table + " VALUES (" + string.Join(",", values.Select((v, i) => "@v" + i)) + ")", values);
        }
    }
}
