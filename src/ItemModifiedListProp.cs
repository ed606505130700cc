/*
 * Pairs an item with the names of its changed properties; the name list starts empty rather than
 * null.
 */
using System.Collections.Generic;

namespace refSql
{
    public class ItemModifiedListProp<T>
    {
        public List<string> ListPropMod { get; set; }
        public T Tcl { get; set; }

        public ItemModifiedListProp()
        {
            ListPropMod = new List<string>();
        }
    }
}
