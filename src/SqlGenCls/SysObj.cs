/*
 * One row of sys.objects, shared by two queries in GetDbData: the object list with its schema
 * name, and the module list with definition text.
 */
namespace refSql.SqlGenCls
{
    public class SysObj
    {
        public SysObj()
        {
        }

        private long _object_id;
        public long object_id { get => _object_id; set => _object_id = value; }
        private string _name;
        public string name { get => _name; set => _name = value; }
        private int _schema_id;
        public int schema_id { get => _schema_id; set => _schema_id = value; }
        private long _parent_object_id;
        public long parent_object_id { get => _parent_object_id; set => _parent_object_id = value; }
        private string _type;
        public string type { get => _type; set => _type = value; }
        private string _type_desc;
        public string type_desc { get => _type_desc; set => _type_desc = value; }
        private bool _is_ms_shipped;
        public bool is_ms_shipped { get => _is_ms_shipped; set => _is_ms_shipped = value; }
        private string _definition;
        /// <summary>
        /// Filled only for rows from the sys.sql_modules join; the object query does not select it.
        /// </summary>
        public string definition { get => _definition; set => _definition = value; }
        private string _schema_name;
        /// <summary>
        /// Selected only by the object query, from sys.schemas.
        /// </summary>
        public string schema_name { get => _schema_name; set => _schema_name = value; }
    }
}
