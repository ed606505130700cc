using System;
using System.Collections.Generic;
using System.Linq;
using static refSql.ExtMet;

namespace refSql.SqlGenCls
{
    class SqlGenView
    {
        /// <summary>
        /// Views and procedures are walked in dependency order, so a new view comes after the views
        /// it uses.
        /// </summary>
        public static List<SqlGenRes> GetListSqlGenRes(DbData dbDataFrom, DbData dbDataTo)
        {
            var list = new List<SqlGenRes>();
            SqlGenViewOrder.SetViewOrder(dbDataFrom);
            foreach (var item in dbDataFrom.ListDefObj)
            {
                var t1 = item;
                var t2 = dbDataTo.ListDefObj.FirstOrDefault(x => x.name == t1.name);
                if (t2 == null)
                {
                    var res = new SqlGenRes();
                    res.ListInfo.Add("New '" + t1.type_desc + "': [" + t1.name + "]");
                    // The source definition is used verbatim as the create script.
                    res.ListCmd.Add(t1.definition);
                    list.Add(res);
                }
                else
                {
                    if (t2.definition != t1.definition)
                    {
                        // Brackets are stripped and the text normalized before comparing, so
                        // differences in quoting alone produce no change.
                        string d1 = t2.definition.Replace("[", "").Replace("]", "");
                        string d2 = t1.definition.Replace("[", "").Replace("]", "");
                        d1 = SqlGenCmd.GetCmdNormalized(d1);
                        d2 = SqlGenCmd.GetCmdNormalized(d2);
                        if (d1 != d2)
                        {
                            var res = new SqlGenRes();
                            res.ListInfo.Add("Change_" + t1.type_desc + "_[" + t1.name + "]");
                            // The object exists in the target, so its CREATE, in any casing, becomes ALTER.
                            var strCmd = new System.Text.RegularExpressions.Regex(@"\bCREATE(\s+(VIEW|PROCEDURE|PROC|FUNCTION|TRIGGER)\b)", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Replace(t1.definition, "ALTER$1", 1);
                            res.ListCmd.Add(strCmd);
                            list.Add(res);
                        }
                    }
                }
            }
            var initialCatalog = dbDataTo.InitialCatalog;
            foreach (var item in dbDataTo.ListDefObj)
            {
                var t1 = item;
                var name = t1.name;
                var t2 = dbDataFrom.ListDefObj.FirstOrDefault(x => x.name == name);
                if (t2 == null)
                {
                    // Like the other drops, this is only warned of: IsDel keeps Update from running it.
                    var res = new SqlGenRes();
                    res.IsDel = true;
                    res.ListWarning.Add("DEL_" + t1.type_desc + "_[" + name + "]");
                    if (t1.type_desc == "SQL_STORED_PROCEDURE")
                    {
                        res.ListCmd.AddRange(SqlGenCmd.GetListDropProcedure(initialCatalog, t1.name));
                    }
                    list.Add(res);
                }
            }
            return list;
        }
    }
}
