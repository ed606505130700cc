/*
 * Loads a database's schema into a DbData, either by querying a SQL Server connection or by
 * deserializing a saved XML file, and it also runs single commands. GetDbData can first check
 * through master whether the catalog exists; if it does not, it returns only a CREATE DATABASE
 * command instead of any schema. The live path runs a fixed sequence of catalog queries against
 * the same connection string. It then derives identity flags and the table and key subsets from
 * the loaded lists.
 */
using refSql.Cl;
using refSql.SqlMod;
using System;
using System.Collections.Generic;
using System.Linq;

namespace refSql.SqlGenCls
{
    public class SqlGenData
    {

        public static DbData GetDbDataComparison(string connStr, bool isInitCatalogCheck = false)
        {
            // Any connection string containing ".xml" is treated as a path to a serialized DbData,
            // and any deserialization error becomes one generic message.
            if (connStr.Contains(".xml"))
            {
                var serRes = Serializing.GetInstance<DbData>(connStr);
                if (ExtMet.IsNullOrEmptyFalse(serRes.Err))
                    return new DbData()
                    {
                        Err = "Deserialization error"
                    };
                return serRes.Ti;
            }
            return GetDbData(connStr, isInitCatalogCheck);
        }

        /// <summary>
        /// Returns the command's error text, or "" when the command is empty; with isMaster the
        /// connection's Initial Catalog is switched to master.
        /// </summary>
        public static string ExeCmd( string connStr, string cmd, bool isMaster)
        {
            if (cmd.IsNullOrEmpty()) return "";
            if (isMaster)
            {
                connStr = ParsingConn.UpdateValue(connStr, "Initial Catalog", "master");
            }
            var sql = new refSql.SqlMod.SqlSelect(connStr);
            sql.Exe(cmd);
            return sql.ErrorStr;
        }
        /// <summary>
        /// Either Err is set, or Cmd holds a CREATE DATABASE command when the catalog is not found,
        /// or both stay "", meaning the catalog exists.
        /// </summary>
        public static CmdCatInit GetCmdCatInit(string connStr)
        {
            var listPropValue = ParsingConn.GetListPropVal(connStr);
            var initialCatalog = "";
            var propValue = listPropValue.FirstOrDefault(x => x.Prop == "Initial Catalog");
            if (propValue != null) initialCatalog = propValue.Value;
            if (initialCatalog.IsNullOrEmpty())
                return new CmdCatInit()
                {
                    Err = "Initial Catalog is empty"
                };
            // The lookup runs on master, because the named catalog may not exist yet to connect
            // to.
            var connString = ParsingConn.UpdateValue(connStr, "Initial Catalog", "master");
            var sql = new refSql.SqlMod.SqlSelect(connString);
            sql.AddCmdWhereAnd("name", initialCatalog, Sign.Equal);
            var listName = sql.GetListStrFromTable("master.dbo.sysdatabases", "name");
            if (ExtMet.IsNullOrEmptyFalse(sql.ErrorStr)) return new CmdCatInit()
            {
                Err = sql.ErrorStr
            };
            if (listName.Count == 0)
            {
                // Closing brackets are doubled to quote the name: a]b becomes [a]]b].
                string cmd = "CREATE DATABASE " + "[" + initialCatalog.Replace("]", "]]") + "]";
                return new CmdCatInit()
                {
                    Cmd = cmd
                };

            }
            return new CmdCatInit();
        }
        public static DbData GetDbData(string connStr, bool isInitCatalogCheck)
        {
            if (isInitCatalogCheck)
            {
                var catInit = GetCmdCatInit(connStr);
                if (catInit.Err.IsNullOrEmptyFalse()) return new DbData()
                {
                    Err = catInit.Err
                };
                // With a pending CREATE DATABASE, no schema is loaded; the caller gets only
                // CmdCatInit.
                if (catInit.Cmd.IsNullOrEmptyFalse())
                {
                    return new DbData()
                    {
                        CmdCatInit = catInit.Cmd
                    };
                }
            }
            var dbData = new DbData();
            var sql = new refSql.SqlMod.SqlSelect(connStr);
            string cmd = "SELECT sys.objects.*, sys.schemas.name AS schema_name FROM    sys.objects INNER JOIN sys.schemas ON sys.objects.schema_id = sys.schemas.schema_id";
            dbData.ListSysObj = sql.GetListFromCmd<SysObj>(cmd);
            dbData.InitialCatalog = sql.GetInitCatalog();
            // Only this first query's ErrorStr is checked, and InitialCatalog is read before the
            // check.
            if (!string.IsNullOrEmpty(sql.ErrorStr))
            {
                dbData.Err = sql.ErrorStr;
                return dbData;
            }
            sql = new refSql.SqlMod.SqlSelect(connStr);
            cmd = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS";
            dbData.ListCOLUMNS = sql.GetListFromCmd<COLUMNS>(cmd);

            sql = new refSql.SqlMod.SqlSelect(connStr);
            cmd = "select object_name(object_id) TABLE_NAME,name COLUMN_NAME,object_id,is_identity from sys.columns where is_identity=1";
            var listColumnIdentity = sql.GetListFromCmd<COLUMNSIDENTITY>(cmd);
            // Marks identity columns by table and column name; identity rows with no match in
            // ListCOLUMNS are ignored.
            foreach (var c in listColumnIdentity)
            {
                var col = dbData.ListCOLUMNS.FirstOrDefault(x => x.COLUMN_NAME == c.COLUMN_NAME && x.TABLE_NAME == c.TABLE_NAME);
                if (col != null) col.IsIdentity = true;
            }

            sql = new refSql.SqlMod.SqlSelect(connStr);
            cmd = "SELECT m.definition, o.name, o.create_date, o.modify_date, o.type, o.object_id, o.type_desc FROM sys.objects AS o INNER JOIN sys.sql_modules AS m ON m.object_id = o.object_id";
            // Each module row carries its definition text in SysObj.definition.
            dbData.ListDefObj = sql.GetListFromCmd<SysObj>(cmd);
            // Must run after ListSysObj is loaded, since it filters that list.
            SetListTableSql(dbData);

            // Both index queries reuse the previous SqlSelect instance. This one skips primary
            // keys, unique constraints and system-shipped tables, while the next keeps every
            // index. Rows come one per index column, ordered by table, index name, index id and
            // column position.
            cmd = "SELECT TableName = t.name, IndexName = ind.name, IndexId = ind.index_id, ColumnId = ic.index_column_id, ColumnName = col.name, IndexName=ind.name, ind.*, ic.*, col.* FROM  sys.indexes ind INNER JOIN sys.index_columns ic ON  ind.object_id = ic.object_id and ind.index_id = ic.index_id INNER JOIN sys.columns col ON ic.object_id = col.object_id and ic.column_id = col.column_id INNER JOIN sys.tables t ON ind.object_id = t.object_id WHERE ind.is_primary_key = 0 AND ind.is_unique_constraint = 0 AND t.is_ms_shipped = 0 ORDER BY t.name, ind.name, ind.index_id, ic.index_column_id;";
            dbData.ListIndexDef = sql.GetListFromCmd<IndexDef>(cmd);
            cmd = "SELECT TableName = t.name, IndexName = ind.name, IndexId = ind.index_id, ColumnId = ic.index_column_id, ColumnName = col.name, IndexName=ind.name, ind.*, ic.*, col.* FROM  sys.indexes ind INNER JOIN sys.index_columns ic ON  ind.object_id = ic.object_id and ind.index_id = ic.index_id INNER JOIN sys.columns col ON ic.object_id = col.object_id and ic.column_id = col.column_id INNER JOIN sys.tables t ON ind.object_id = t.object_id ORDER BY t.name, ind.name, ind.index_id, ic.index_column_id;";
            dbData.ListIndexDefAll = sql.GetListFromCmd<IndexDef>(cmd);
            return dbData;
        }
        public static void SetListTableSql(DbData dbData)
        {
            // Type codes: U is a user table; PK, UQ and F are primary key, unique and foreign key
            // constraints. Matching ignores case, and both target lists are appended to, not
            // replaced.
            var listTable = dbData.ListSysObj.Where(x => x.type.ToLower() == "u").ToList();
            dbData.ListTableSysObj.AddRange(listTable);
            var listKey = dbData.ListSysObj.Where(x => x.type.ToLower() == "pk" || x.type.ToLower() == "uq" || x.type.ToLower() == "f").ToList();
            dbData.ListKeyObj.AddRange(listKey);
        }
    }
}
