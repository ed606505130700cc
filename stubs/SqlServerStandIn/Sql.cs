// T-SQL as refSql writes it, rewritten for SQLite where SQLite differs (SQL Server stand-in).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    class Translation
    {
        public string Text;
        public bool BitResult;
        public bool UsesCatalog;
        /// <summary>Another catalog whose INFORMATION_SCHEMA is read; null for the current one.</summary>
        public string Catalog;
        public List<string> After = new List<string>();
        public List<string> Keys = new List<string>();
        /// <summary>Result name of a max()/min() of a column, with that column's table and name.</summary>
        public Dictionary<string, string[]> Aggregated = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
    }

    static class Sql
    {
        const RegexOptions I = RegexOptions.IgnoreCase;
        const string Types = "nvarchar|varchar|nchar|char|ntext|text|int|bigint|smallint|tinyint|bit|datetime2|datetime|date|time|uniqueidentifier|decimal|numeric|money|float|real|varbinary|binary|sysname";

        /// <summary>"[dbo].[Name]" or "dbo.Name" gives "Name".</summary>
        public static string Unquote(string name)
        {
            var parts = name.Split('.');
            return parts[parts.Length - 1].Trim().Trim('[', ']', '"');
        }

        public static object ToSqlite(object v)
        {
            switch (v)
            {
                case null: return DBNull.Value;
                case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case Guid g: return g.ToString();
                case bool b: return b ? 1 : 0;
                case decimal m: return (double)m;
                default: return v;
            }
        }

        /// <summary>Splits a batch at semicolons outside quotes; a procedure or view body stays whole.</summary>
        public static List<string> Split(string batch)
        {
            batch = Regex.Replace(batch, @"DECLARE\s+@(\w+)\s+bit\s*=\s*(.*?);\s*select\s+@\1\b", "SELECT /*bit*/ ($2) AS [$1]", I | RegexOptions.Singleline);
            if (Regex.IsMatch(batch, @"^\s*(CREATE|ALTER)\s+(PROC|PROCEDURE|VIEW)\b", I)) return new List<string> { batch };
            return SplitTop(batch, ';').Where(x => x.Trim().Length > 0).ToList();
        }

        public static Translation Translate(string sql, string currentDb, Action<string> attach)
        {
            var tr = new Translation();
            if (sql.Contains("/*bit*/")) tr.BitResult = true;
            sql = Regex.Replace(sql, @"CONVERT\s*\(\s*datetime\s*,\s*('[^']*')\s*,\s*\d+\s*\)", "$1", I);
            sql = Regex.Replace(sql, @"db_id\s*\(\s*'([^']*)'\s*\)", m => Catalog.Exists(m.Groups[1].Value) ? "1" : "NULL", I);
            sql = Regex.Replace(sql, @"OBJECT_ID\s*\(\s*'([^']*)'\s*\)", m => "(SELECT object_id FROM sys_objects WHERE name = '" + Unquote(m.Groups[1].Value).Replace("'", "''") + "')", I);
            sql = Regex.Replace(sql, @"^\s*TRUNCATE\s+TABLE\b", "DELETE FROM", I);
            sql = Regex.Replace(sql, @"^(\s*DROP\s+INDEX\s+\S+)\s+ON\s+\S+", "$1", I);
            sql = Regex.Replace(sql, @"\b(NON)?CLUSTERED\b", "", I);

            // Code outside string literals is rewritten; literals are kept as they are.
            var parts = Regex.Split(sql, @"('(?:[^']|'')*')");
            var outSql = new StringBuilder();
            for (int i = 0; i < parts.Length; i++)
            {
                string p = parts[i];
                if (i % 2 == 1) { outSql.Append(p); continue; }
                outSql.Append(Code(p, currentDb, attach, tr));
            }
            string text = outSql.ToString();
            text = Regex.Replace(text, @"\(\s*SELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(\d+)\s*\)?\s+([^()]*)\)", "(SELECT $1$3 LIMIT $2)", I);
            var top = Regex.Match(text, @"^(\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s*\(?\s*(\d+)\s*\)?", I);
            if (top.Success) text = top.Groups[1].Value + text.Substring(top.Length) + " LIMIT " + top.Groups[2].Value;
            // SQLite declares no type for an aggregate: the result of max()/min() takes its column's.
            var from = Regex.Match(text, @"\bFROM\s+""?(\w+)""?", I);
            if (from.Success)
                foreach (Match m in Regex.Matches(text, @"\b(?:max|min)\s*\(\s*""?(\w+)""?\s*\)\s+(?:AS\s+)?(?!FROM\b)""?(\w+)""?", I))
                    tr.Aggregated[m.Groups[2].Value] = new[] { from.Groups[1].Value, m.Groups[1].Value };
            var create = Regex.Match(text, @"^\s*CREATE\s+TABLE\s+(?:""?\w+""?\.)?""?(\w+)""?", I);
            if (create.Success)
            {
                text = Regex.Replace(text, @",\s*\)\s*$", ")");
                // An IDENTITY column keeps the word in its declared type, and a trigger numbers it.
                string table = create.Groups[1].Value;
                // A primary key constraint is kept as a unique index that __keys marks as the key.
                text = Regex.Replace(text, @",\s*CONSTRAINT\s+""?(\w+)""?\s+PRIMARY\s+KEY\s*\(([^)]*)\)(\s*WITH\s*\([^)]*\))?(\s*ON\s+""?\w+""?)?", m =>
                {
                    tr.After.Add(PrimaryKey(m.Groups[1].Value, table, m.Groups[2].Value));
                    tr.Keys.Add(m.Groups[1].Value);
                    return "";
                }, I);
                text = Regex.Replace(text, @"\)\s*ON\s+""?PRIMARY""?\s*(TEXTIMAGE_ON\s+""?PRIMARY""?)?\s*$", ")", I);
                foreach (Match id in Regex.Matches(text, @"""?(\w+)""?\s+(?:int|bigint)\s+identity\b", I))
                    tr.After.Add(IdentityTrigger(table, id.Groups[1].Value));
            }
            tr.Text = text;
            return tr;
        }

        public static string IdentityTrigger(string table, string column)
        {
            return string.Format("CREATE TRIGGER \"__id_{0}_{1}\" AFTER INSERT ON \"{0}\" FOR EACH ROW WHEN NEW.\"{1}\" IS NULL BEGIN UPDATE \"{0}\" SET \"{1}\" = (SELECT IFNULL(MAX(\"{1}\"), 0) + 1 FROM \"{0}\") WHERE rowid = NEW.rowid; END", table, column);
        }

        public const string KeyInsert = "INSERT INTO __keys(name) VALUES (@v0)";

        /// <summary>The unique index that stands for a primary key; KeyInsert marks it as the key.</summary>
        public static string PrimaryKey(string name, string table, string columns)
        {
            return "CREATE UNIQUE INDEX \"" + name + "\" ON \"" + table + "\" (" + columns + ")";
        }

        /// <summary>Splits at sep where it stands outside quotes, brackets and parentheses.</summary>
        public static List<string> SplitTop(string s, char sep)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            int depth = 0;
            char quote = '\0';
            foreach (char c in s)
            {
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '[') quote = ']';
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == sep && depth == 0) { list.Add(sb.ToString()); sb.Clear(); continue; }
                sb.Append(c);
            }
            list.Add(sb.ToString());
            return list;
        }

        static string Code(string p, string currentDb, Action<string> attach, Translation tr)
        {
            // Three-part names: another catalog is attached under its own name.
            p = Regex.Replace(p, @"\[?(\w+)\]?\s*\.\s*\[?(dbo|information_schema)\]?\s*\.\s*\[?(\w+)\]?", m =>
            {
                string cat = m.Groups[1].Value, schema = m.Groups[2].Value, obj = m.Groups[3].Value;
                if (obj.Equals("sysdatabases", StringComparison.OrdinalIgnoreCase)) { tr.UsesCatalog = true; return "sys_databases"; }
                bool other = !cat.Equals(currentDb, StringComparison.OrdinalIgnoreCase);
                if (schema.Equals("information_schema", StringComparison.OrdinalIgnoreCase))
                {
                    tr.UsesCatalog = true;
                    if (other) { attach(cat); tr.Catalog = cat; }
                    return "information_schema_" + obj.ToLowerInvariant();
                }
                if (!other) return "[" + obj + "]";
                attach(cat);
                return "[" + cat + "].[" + obj + "]";
            }, I);
            p = Regex.Replace(p, @"(\[dbo\]|\bdbo)\s*\.\s*", "", I);
            p = Regex.Replace(p, @"\bsys\s*\.\s*(\w+)", m => { tr.UsesCatalog = true; return "sys_" + m.Groups[1].Value.ToLowerInvariant(); }, I);
            p = Regex.Replace(p, @"\bINFORMATION_SCHEMA\s*\.\s*(\w+)", m => { tr.UsesCatalog = true; return "information_schema_" + m.Groups[1].Value.ToLowerInvariant(); }, I);
            p = Regex.Replace(p, @"\bobject_name\s*\(\s*(\w+)\s*\)", "(SELECT o.name FROM sys_objects o WHERE o.object_id = $1)", I);
            p = Regex.Replace(p, @"\[(" + Types + @")\]", "$1", I);
            p = Regex.Replace(p, @"\b(n?varchar|varbinary)\s*\(\s*max\s*\)", "$1", I);
            p = Regex.Replace(p, @"\[([^\]]*)\]", m => "\"" + m.Groups[1].Value + "\"");
            // The trigger numbers the column after the row is in, so SQLite must take a NULL there.
            p = Regex.Replace(p, @"\bIDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?", "identity", I);
            // "SELECT Alias = a.b" is T-SQL for "a.b AS Alias".
            p = Regex.Replace(p, @"(?<=SELECT\s+|,\s*)(\w+)\s*=\s*(\w+\.\w+)(?=\s*,|\s+FROM)", "$2 AS $1", I);
            return p;
        }
    }
}
