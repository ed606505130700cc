/*
 * Holds one row of SQL Server's sys.columns catalog view, with properties named after that view's
 * columns.
 */
namespace refSql.SqlMod
{
    public class SysColumn
    {
        public string name
        {
            get;
            set;
        }
        // is_nullable  bit
        public bool is_nullable
        {
            get;
            set;
        }
        public int user_type_id
        {
            get;
            set;
        }
        public int precision
        {
            get;
            set;
        }
        public int scale
        {
            get;
            set;
        }
        public int max_length
        {
            get;
            set;
        }
        // is_identity 自动编号
        public bool is_identity
        {
            get;
            set;
        }
    }
}
