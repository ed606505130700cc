using System;
using System.Globalization;

namespace refSql
{
    public static class Units
    {
        /// <summary>
        /// Current local time for file and folder names, yyMMdd_HHmmss.
        /// </summary>
        public static string GetDataTime()
        {
            return DateTime.Now.ToString("yyMMdd_HHmmss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Size with its unit, "120 MB".
        /// </summary>
        public static string GetFileSize(long size)
        {
            return size.ToSize();
        }
    }
}
