using System.Collections.Generic;
using System.Linq;

namespace refSql
{
    public class ListOp
    {
        public List<int> ListAdd { get; set; }
        public bool IsChaged { get; set; }

        /// <summary>
        /// The source list is not modified: a de-duplicated copy is built, so every id appears at
        /// most once in the result. ListAdd and IsChaged are left set for the caller to read
        /// afterwards.
        /// </summary>
        public List<int> GetListResultInsert(bool isMoveOnEnd, int? idSelectedItem, List<int> listFromSource, List<int> listIdCopy)
        {
            IsChaged = true;
            List<int> listFrom = listFromSource.Distinct().ToList();
            ListAdd = listIdCopy.Where(item => !listFrom.Contains(item)).Distinct().ToList();
            if (ListAdd.Count == 0)
            {
                IsChaged = false;
                return listFrom;
            }
            // The new ids go to the end when asked, when nothing is selected, or when the selected
            // id is not in the list.
            if (isMoveOnEnd || idSelectedItem == null || listFrom.All(x => x != idSelectedItem))
            {
                listFrom.AddRange(ListAdd);
                return listFrom;
            }
            //////// add before idSelectedItem
            List<int> listBegin = new List<int>();
            List<int> listEnd = new List<int>();
            // Everything before the first occurrence of the selected id goes into listBegin, and
            // everything from it on goes into listEnd. Example: list [1,2,3], selected 2, new
            // [5,6] gives [1,5,6,2,3].
            foreach (int i in listFrom)
            {
                if (i != idSelectedItem && listEnd.Count == 0) listBegin.Add(i);
                else listEnd.Add(i);
            }
            List<int> listResult = new List<int>();
            listResult.AddRange(listBegin); listResult.AddRange(ListAdd); listResult.AddRange(listEnd);
            return listResult;
        }
        public static void SetListDeleted(List<int> list, List<int> listItemsToDelete)
        {
            // The list is rebuilt in place so callers holding the reference see the change, and
            // the kept order is preserved.
            var listKept = list.Where(i => listItemsToDelete.All(x => x != i)).ToList();
            list.Clear();
            list.AddRange(listKept);
        }
        public static void SetListMoveToBeginEnd(List<int> list, List<int> listToMove, bool isToBegin = true)
        {
            list.RemoveAll(x => listToMove.Any(y => y == x));
            // Reverse mutates the caller's listToMove. Example: list [1,2,3,4], moving [3,4] to
            // the start, becomes [1,2]. Each of 4 then 3 is inserted at index 0, giving [3,4,1,2].
            // Moving to the end appends in the given order, and ids that were not in the list are
            // inserted too.
            if (isToBegin) listToMove.Reverse();
            int i = 0;
            foreach (int x in listToMove)
            {
                if (!isToBegin) i = list.Count;
                list.Insert(i, x);
            }
        }
        public static bool AreEqual(List<int> list1, List<int> list2)
        {
            // Order matters: [1,2] and [2,1] are not equal.
            return list1.SequenceEqual(list2);
        }
        public static void AddDistinctIgnoreCase(List<string> listToSet, List<string> listFrom)
        {
            foreach (string str in listFrom)
            {
                // Blank entries are skipped. The first casing seen is kept, so "Abc" then "ABC"
                // keeps only "Abc".
                if (string.IsNullOrWhiteSpace(str)) continue;
                if (!listToSet.Any(x => x.Equals(str, System.StringComparison.InvariantCultureIgnoreCase))) listToSet.Add(str);
            }
        }
        public static void AddDistinctIgnoreCase(List<string> listToSet, string[] listFrom)
        {
            AddDistinctIgnoreCase(listToSet, listFrom.ToList());
        }
    }
}
