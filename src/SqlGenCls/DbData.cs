/*
 * Holds one database's schema snapshot for comparison: object, column, key, module and index
 * lists, plus the catalog name. GetDbData fills it from a live connection, or it is deserialized
 * from XML. When loading stops early, only Err or CmdCatInit is set.
 */
using System.Collections.Generic;

namespace refSql.SqlGenCls
{
    public class DbData
    {
        /// <summary>
        /// Set to a CREATE DATABASE command when the catalog is missing; GetDbData then returns
        /// without loading any schema.
        /// </summary>
        string _CmdCatInit;
        List<SysObj> _ListSysObj;
        List<COLUMNS> _ListCOLUMNS;
        /// <summary>
        /// These subsets of ListSysObj are appended to by SetListTableSql, so they must already be
        /// non-null.
        /// </summary>
        List<SysObj> _ListTableSysObj;
        List<SysObj> _ListKeyObj;
        List<SysObj> _ListDefObj;
        List<IndexDef> _ListIndexDef;
        List<IndexDef> _ListIndexDefAll;
        public DbData()
        {
            Reflecting.ConstructorInitValWeb(this);
        }
        public string CmdCatInit { get => _CmdCatInit; set => _CmdCatInit = value; }
        public List<SysObj> ListSysObj { get { return _ListSysObj; } set { _ListSysObj = value; } }
        public List<COLUMNS> ListCOLUMNS { get { return _ListCOLUMNS; } set { _ListCOLUMNS = value; } }
        public List<SysObj> ListTableSysObj { get { return _ListTableSysObj; } set { _ListTableSysObj = value; } }
        public List<SysObj> ListKeyObj { get { return _ListKeyObj; } set { _ListKeyObj = value; } }
        public List<SysObj> ListDefObj { get { return _ListDefObj; } set { _ListDefObj = value; } }
        public List<IndexDef> ListIndexDef { get { return _ListIndexDef; } set { _ListIndexDef = value; } }
        public List<IndexDef> ListIndexDefAll { get { return _ListIndexDefAll; } set { _ListIndexDefAll = value; } }
        string _DataSource;
        public string DataSource { get { return _DataSource; } set { _DataSource = value; } }
        string _InitialCatalog;
        public string InitialCatalog { get { return _InitialCatalog; } set { _InitialCatalog = value; } }
        string _Err;
        public string Err { get => _Err; set => _Err = value; }
    }

}
