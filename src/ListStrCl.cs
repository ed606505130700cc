/*
 * Prefixes a line with the current local time and appends it to a list the caller passes in,
 * holding that list by reference.
 */
using System;
using System.Collections.Generic;

namespace refSql
{
    class ListStrCl
    {
        List<string> _listStr = new List<string>();
        string GetWithDataTimeNow(string str)
        {
            string strNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss tt");
            return string.Format("{0}: {1}", strNow, str);
        }
        public void AddToListException(List<string> listStr, string title, string content)
        {
            _listStr = listStr;
            _listStr.Add(GetWithDataTimeNow(title + " : " + content));
        }
        public void AddToListException(List<string> listStr, string title)
        {
            _listStr = listStr;
            _listStr.Add(GetWithDataTimeNow(title));
            // Every line starts with a timestamp, so this in-place sort orders the whole list
            // roughly by time.
            _listStr.Sort();
        }
    }
}
