/*
 * Holds a definition name and the names of definitions that reference it.
 */
using System.Collections.Generic;

namespace refSql.SqlGenCls
{
    class ViewOrder
    {
        public string Name = "";
        public List<string> ListAfter = new List<string>();
    }
}
