/*
 * Reorders the source's definition list so that each object comes before the definitions whose
 * text references it. Each name gets the list of other definitions that mention it after a dot.
 * Names referenced by nobody seed the order, and the rest are inserted ahead of their first
 * referencing entry over repeated passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static refSql.ExtMet;

namespace refSql.SqlGenCls
{
    class SqlGenViewOrder
    {

        public static void SetViewOrder(DbData dbDataFrom)
        {
            // A single definition needs no ordering; an empty list passes through and is replaced
            // by another empty list.
            if (dbDataFrom.ListDefObj.Count == 1) return;

            var listViewOrder = new List<ViewOrder>();
            foreach (var item in dbDataFrom.ListDefObj)
            {
                listViewOrder.Add(new ViewOrder() { Name = item.name, });
            }
            foreach (var item in listViewOrder)
            {
                item.ListAfter = GetListAfter(item.Name, dbDataFrom.ListDefObj);
            }
            var listNew = listViewOrder.Where(x => x.ListAfter.Count == 0).Select(x => x.Name).ToList();
            int passCount = 0;
            // Passes stop once every name is placed or after twice the item count. An item that
            // cannot be placed, such as one in a mutual reference, leaves ListDefObj untouched
            // through the check below.
            while (listNew.Count != listViewOrder.Count && passCount++ < listViewOrder.Count * 2)
            {
                foreach (var item in listViewOrder)
                {
                    if (listNew.Any(x => x == item.Name)) continue;
                    int iFirst = -1, i;
                    for (i = 0; i < listNew.Count; i++)
                    {
                        if (item.ListAfter.Any(x => x == listNew[i]))
                        {
                            iFirst = i;
                            break;
                        }
                    }
                    // Example: if B's text contains "dbo.A ", then A.ListAfter is [B], listNew
                    // starts as [B], and A is inserted at index 0, giving [A, B]. An item whose
                    // referrers are all still unplaced waits for a later pass.
                    if (iFirst > -1)
                    {
                        listNew.Insert(iFirst, item.Name);
                    }
                }
            }
            if (listNew.Count != listViewOrder.Count) return;
            var listDefObj = new List<SysObj>();
            foreach (var s in listNew)
            {
                var f = dbDataFrom.ListDefObj.FirstOrDefault(x => x.name == s);
                if (f == null) return;
                listDefObj.Add(f);
            }
            dbDataFrom.ListDefObj = listDefObj;
        }

        private static List<string> GetListAfter(string name, List<SysObj> listDefObj)
        {
            List<string> listView = new List<string>();
            foreach (var item in listDefObj)
            {
                if (item.name == name) continue;
                var s1 = "." + name;
                // A reference counts only when the name follows a dot and is then followed by a
                // space or ends the text.
                if (item.definition.ContainsIgnoreCase(s1 + " ")
                        || ContainsIgnoreCaseEnd(item.definition, s1)
                        )
                    listView.Add(item.name);
            }
            return listView;
        }

        private static bool ContainsIgnoreCaseEnd(string str, string end)
        {
            if (ExtMet.IsNullOrEmpty(str)) return false;
            if (ExtMet.IsNullOrEmpty(end)) return false;
            if (end.Length > str.Length) return false;
            if (end.Length == str.Length) return str.IsEqualIgnoreCase(end);
            string tail = str.Substring(str.Length - end.Length, end.Length);
            return tail.IsEqualIgnoreCase(end);
        }

        private static SysObj GetSysObjBefore(string name, List<SysObj> listDefObj, List<string> listExcluded)
        {

            foreach (var item in listDefObj)
            {
                if (listExcluded.Any(x => x == item.name)) continue;
                if (item.definition.Contains(name ?? "")) return item;
            }
            return null;
        }
    }
}
