/*
 * Row shapes for schema query results: one index column, one identity column, and one
 * INFORMATION_SCHEMA.COLUMNS entry. Property names mirror the column names and aliases selected in
 * GetDbData, such as TableName and IndexName. Column rows are later matched by table and column
 * name, and their IsIdentity flag is filled in from the identity rows.
 */
namespace refSql.SqlGenCls
{
    /// <summary>
    /// One row per column of an index, so a three-column index yields three IndexDef rows that
    /// share TableName and IndexName, ordered by column position.
    /// </summary>
    public class IndexDef
    {
        public IndexDef()
        {
        }
        private string _TableName;
        public string TableName { get => _TableName; set => _TableName = value; }
        private string _IndexName;
        public string IndexName { get => _IndexName; set => _IndexName = value; }
        private int _IndexId;
        public int IndexId { get => _IndexId; set => _IndexId = value; }
        private string _ColumnName;
        public string ColumnName { get => _ColumnName; set => _ColumnName = value; }
        private int _object_id;
        public int object_id { get => _object_id; set => _object_id = value; }
        private string _name;
        public string name { get => _name; set => _name = value; }

        private string _type_desc;
        public string type_desc { get => _type_desc; set => _type_desc = value; }
        private bool _is_unique;
        public bool is_unique { get => _is_unique; set => _is_unique = value; }
        private bool _is_primary_key;
        public bool is_primary_key { get => _is_primary_key; set => _is_primary_key = value; }
        private bool _is_unique_constraint;
        public bool is_unique_constraint { get => _is_unique_constraint; set => _is_unique_constraint = value; }
        private bool _is_ms_shipped;
        public bool is_ms_shipped { get => _is_ms_shipped; set => _is_ms_shipped = value; }
    }

    /// <summary>
    /// Only rows with is_identity = 1 are loaded; each one marks the COLUMNS entry with the same
    /// TABLE_NAME and COLUMN_NAME.
    /// </summary>
    public class COLUMNSIDENTITY
    {
        private string _COLUMN_NAME;
        public string COLUMN_NAME { get => _COLUMN_NAME; set => _COLUMN_NAME = value; }
        private string _TABLE_NAME;
        public string TABLE_NAME { get => _TABLE_NAME; set => _TABLE_NAME = value; }
        private bool _is_identity;
        public bool is_identity { get => _is_identity; set => _is_identity = value; }
        private long _object_id;
        public long object_id { get => _object_id; set => _object_id = value; }

    }
    public class COLUMNS
    {
        private string _COLUMN_NAME;
        public string COLUMN_NAME { get => _COLUMN_NAME; set => _COLUMN_NAME = value; }
        private string _TABLE_CATALOG;
        public string TABLE_CATALOG { get => _TABLE_CATALOG; set => _TABLE_CATALOG = value; }
        private string _TABLE_SCHEMA;
        public string TABLE_SCHEMA { get => _TABLE_SCHEMA; set => _TABLE_SCHEMA = value; }
        private string _TABLE_NAME;
        public string TABLE_NAME { get => _TABLE_NAME; set => _TABLE_NAME = value; }

        private int _ORDINAL_POSITION;
        public int ORDINAL_POSITION { get => _ORDINAL_POSITION; set => _ORDINAL_POSITION = value; }
        private bool _IS_NULLABLE;
        public bool IS_NULLABLE { get => _IS_NULLABLE; set => _IS_NULLABLE = value; }
        private string _DATA_TYPE;
        /// <summary>
        /// Compared as a plain string, both when detecting a changed column type and when pairing
        /// an added column with a dropped one as a rename.
        /// </summary>
        public string DATA_TYPE { get => _DATA_TYPE; set => _DATA_TYPE = value; }
        private int _CHARACTER_MAXIMUM_LENGTH;
        public int CHARACTER_MAXIMUM_LENGTH { get => _CHARACTER_MAXIMUM_LENGTH; set => _CHARACTER_MAXIMUM_LENGTH = value; }
        /// <summary>
        /// Not part of INFORMATION_SCHEMA; it stays false unless GetDbData finds a matching
        /// identity row.
        /// </summary>
        public bool IsIdentity = false;
    }
}
