/*
 * Compares programmable objects between source and target by name, after ordering the source list
 * by dependency. New objects get their source definition as the command, and changed ones get it
 * with CREATE turned into ALTER. Objects that exist only in the target become drop entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static refSql.ExtMet;

namespace refSql.SqlGenCls
{
    class SqlGenView
    {
        public static List<SqlGenRes> GetListSqlGenRes(DbData dbDataFrom, DbData dbDataTo)
        {
            var list = new List<SqlGenRes>();
            // The ordering must happen before the loop so that new definitions are emitted with
            // the objects they reference first.
            SqlGenViewOrder.SetViewOrder(dbDataFrom);
            foreach (var defFrom in dbDataFrom.ListDefObj)
            {
                // Names match case-sensitively, both here and in the drop loop below.
                var defTo = dbDataTo.ListDefObj.FirstOrDefault(x => x.name == defFrom.name);
                if (defTo == null)
                {
                    var res = new SqlGenRes();
                    res.ListInfo.Add("New '" + defFrom.type_desc + "': [" + defFrom.name + "]");
                    res.ListCmd.Add(defFrom.definition);
                    list.Add(res);
                }
                else
                {
                    // Texts that differ only in brackets, or only in what GetCmdNormalized
                    // changes, count as equal. For example, "[dbo].[V]" and "dbo.V" both become
                    // "dbo.V" and produce no ALTER.
                    if (defTo.definition != defFrom.definition)
                    {
                        string textTo = defTo.definition.Replace("[", "").Replace("]", "");
                        string textFrom = defFrom.definition.Replace("[", "").Replace("]", "");
                        textTo = SqlGenCmd.GetCmdNormalized(textTo);
                        textFrom = SqlGenCmd.GetCmdNormalized(textFrom);
                        if (textTo != textFrom)
                        {
                            var res = new SqlGenRes();
                            res.ListInfo.Add("Change_" + defFrom.type_desc + "_[" + defFrom.name + "]");
                            // The object exists in the target, so its CREATE, in any casing, becomes ALTER.
                            var strCmd = new System.Text.RegularExpressions.Regex(@"\bCREATE(\s+(VIEW|PROCEDURE|PROC|FUNCTION|TRIGGER)\b)", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Replace(defFrom.definition, "ALTER$1", 1);
                            res.ListCmd.Add(strCmd);
                            list.Add(res);
                        }
                    }
                }
            }
            var initialCatalog = dbDataTo.InitialCatalog;
            foreach (var defTo in dbDataTo.ListDefObj)
            {
                var name = defTo.name;
                var defFrom = dbDataFrom.ListDefObj.FirstOrDefault(x => x.name == name);
                if (defFrom == null)
                {
                    // Like the other drops, this is only warned of: IsDel keeps Update from running it.
                    var res = new SqlGenRes();
                    res.IsDel = true;
                    res.ListWarning.Add("DEL_" + defTo.type_desc + "_[" + name + "]");
                    // Only stored procedures get DROP commands, built with the target catalog;
                    // other types yield an entry carrying just the warning.
                    if (defTo.type_desc == "SQL_STORED_PROCEDURE")
                    {
                        res.ListCmd.AddRange(SqlGenCmd.GetListDropProcedure(initialCatalog, defTo.name));
                    }
                    list.Add(res);
                }
            }
            return list;
        }
    }
}
