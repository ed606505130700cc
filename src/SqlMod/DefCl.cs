/*
 * Plain data rows whose property names match SQL Server catalog columns: DefCl mirrors object and
 * module definition columns, and Routine mirrors INFORMATION_SCHEMA.ROUTINES columns. Any
 * name-based mapping, such as the reflection helpers' exact, case-sensitive matching, depends on
 * this casing being kept as is.
 */
using System;

namespace refSql.SqlMod {
    public class DefCl {
        public int Id { get; set; }
        public string definition { get; set; }
        public string name { get; set; }
        public DateTime create_date { get; set; }
        public DateTime modify_date { get; set; }
        public string type { get; set; }
        public long object_id { get; set; }
        public string type_desc { get; set; }
        public DateTime DateCreated { get; set; }
    }

    public class Routine {
        public int Id { get; set; }
        public int BackupId { get; set; }
        public DateTime DateCreated { get; set; }
        public string ROUTINE_CATALOG { get; set; }
        public string ROUTINE_SCHEMA { get; set; }
        public string ROUTINE_NAME { get; set; }
        public string ROUTINE_TYPE { get; set; }
        public string ROUTINE_DEFINITION { get; set; }
        public DateTime CREATED { get; set; }
        public DateTime LAST_ALTERED { get; set; }
    }

}
