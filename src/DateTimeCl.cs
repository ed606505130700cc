/*
 * Static helpers that turn DateTime values into fixed-format strings and back, test dates against
 * today, now or a range, and map month names to numbers. The string parsers rely on GetDateTime,
 * which tries a fixed list of invariant-culture formats in order. Failures are caught, logged
 * through LogException, and returned as an empty string, null or DateTime.MinValue instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace refSql
{
  public class DateTimeCl
  {
    public static string GetDateStrFromTicks(long ticks)
    {
      try
      {
        string ticksStr = ticks.ToString();
        // Only a positive 17-digit number is read: its first 12 digits are a two-digit year after
        // 2000, then month, day, hour, minute and second, and the last five are ignored, e.g.
        // 24031514302512345 gives "2024-03-15 14:30".
        if (ticks > 0 && ticksStr.IsNullOrEmptyFalse() && ticksStr.Length == 17)
        {
          int year = Parsing.GetIntFromString(ticksStr.Substring(0, 2), 0);
          int yearAdd = 2000 + year;
          int month = Parsing.GetIntFromString(ticksStr.Substring(2, 2), 0);
          int day = Parsing.GetIntFromString(ticksStr.Substring(4, 2), 0);

          int hour = Parsing.GetIntFromString(ticksStr.Substring(6, 2), 0);
          int minutes = Parsing.GetIntFromString(ticksStr.Substring(8, 2), 0);
          int seconds = Parsing.GetIntFromString(ticksStr.Substring(10, 2), 0);

          // Out-of-range parts such as month 13 make this constructor throw, which lands in the
          // catch and yields an empty string.
          DateTime date = new DateTime(yearAdd, month, day, hour, minutes, seconds);
          return date.ToString("yyyy-MM-dd HH:mm");
        }
      }
      catch (Exception ex)
      {
        LogException.AddLog(ex.Message, new StackFrame());
      }

      return "";
    }

    public static bool IsToday(DateTime dt)
    {
      DateTime now = DateTime.Now;
      return dt.Year == now.Year && dt.Month == now.Month && dt.Day == now.Day;
    }

    public static bool IsPastDay(DateTime dt)//Закончился день
    {
      DateTime now = DateTime.Now;
      // Compares against today's midnight, so any time earlier today still counts as not past.
      DateTime todayStart = new DateTime(now.Year, now.Month, now.Day);
      return DateTime.Compare(dt, todayStart) < 0;
    }

    public static bool IsPast(DateTime dt)//Уже наступило
    {
      return DateTime.Compare(dt, DateTime.Now) < 0;
    }

    public static DateTime? GetDataTimeFromStr(string value)
    {
      try
      {
        DateTime res = DateTime.ParseExact(value, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        return res;
      }
      catch (Exception ex)
      {
        // A null or mismatched value ends here; the value is logged with the message and null is
        // returned.
        LogException.AddLog(ex.Message, () => value, new StackFrame());
      }

      return null;
    }

    public static string GetTimeStr(DateTime dt)
    {
      // Pads each part to two digits, so 9:05 becomes "09:05".
      string hour = GetWith0(dt.Hour.ToString());
      string minute = GetWith0(dt.Minute.ToString());
      string res = string.Format("{0}:{1}", hour, minute);

      return res;
    }

    public static string GetDateTimeStr(DateTime? dt)
    {
      if (dt == null) return "";

      return "" + dt;
    }

    public static string GetDateStr(DateTime dt)
    {
      // The year is not padded, so 2 January of year 5 gives "5-01-02".
      string year = dt.Year.ToString();
      string month = GetWith0(dt.Month.ToString());
      string day = GetWith0(dt.Day.ToString());

      string res = string.Format("{0}-{1}-{2}", year, month, day);

      return res;
    }

    private static string GetWith0(string s)
    {
      if (s.Length == 1) s = "0" + s;

      return s;
    }

    public static bool IsDateInRange(DateTime dt, DateTime? dateStart, DateTime? dateLimit)
    {
      if (dateStart == null && dateLimit == null) return true;

      // Both bounds are inclusive and a null bound is open, e.g. a start of 2024-01-01 with no
      // limit accepts any date from then on.
      bool starts = dateStart == null ? true : dt >= dateStart;
      bool limit = dateLimit == null ? true : dt <= dateLimit;

      if (!starts) return false;
      if (!limit) return false;

      return true;
    }

    public static bool IsDateInRange(int year, int month, DateTime? dateStart, DateTime? dateLimit)
    {
      if (dateStart == null && dateLimit == null) return true;

      // The month passes if it overlaps the range: midnight of its last day must not precede the
      // start and its first day must not follow the limit, e.g. March 2024 with start 2024-03-15
      // passes because 2024-03-31 is later.
      int day = DateTime.DaysInMonth(year, month);
      DateTime last = new DateTime(year, month, day);
      DateTime first = new DateTime(year, month, 1);

      bool starts = dateStart == null ? true : last >= dateStart;
      bool limit = dateLimit == null ? true : first <= dateLimit;

      if (!starts) return false;
      if (!limit) return false;

      return true;
    }

    public static string GetStrDateOnly(string s)
    {
      if (!string.IsNullOrEmpty(s))
      {
        DateTime? dt = GetDateTime(s);
        if (dt != null) return dt.ToStringShort();
      }

      // Falls back to the original string when it matches none of the known formats.
      return s;
    }

    public static string GetStrNoSec(string s)
    {
      if (!string.IsNullOrEmpty(s))
      {
        DateTime? dt = GetDateTime(s);
        if (dt != null) return dt.ToStringNoSeconds();
      }

      return s;
    }

    public static DateTime GetDateTimeNotNullable(DateTime? dtNullable, DateTime dt)
    {
      if (dtNullable != null)
      {
        DateTime dtnotNul = dtNullable.Value;
        // Rebuilding from parts keeps milliseconds but drops finer ticks and resets Kind to
        // Unspecified.
        DateTime dtNotNullNoMillisec = new DateTime(dtnotNul.Year, dtnotNul.Month, dtnotNul.Day, dtnotNul.Hour, dtnotNul.Minute, dtnotNul.Second, dtnotNul.Millisecond);

        return dtNotNullNoMillisec;
      }
      else
      {
        return dt;
      }
    }

    public static DateTime? GetDateTime(string str)
    {
      try
      {
        if (str.Length > 16)
        {
          // Strips a "d:" prefix in any case and everything after the 14 digits, e.g.
          // "D:20240315143025+03'00'" becomes "20240315143025" to match yyyyMMddHHmmss.
          if (str.Substring(0, 2).ToLower() == "d:" && str.Contains("+")) str = str.Substring(2, 14);
        }

        DateTime res;

        List<string> formats = GetListFormat();

        // The first format that matches exactly wins; a null str throws at the Length check and is
        // logged as null.
        foreach (string format in formats)
        {
          bool isParsed = DateTime.TryParseExact(str, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out res);
          if (isParsed) return res;
        }

        return null;
      }
      catch (Exception ex)
      {
        LogException.AddLog(ex.Message, new StackFrame());
        return null;
      }
    }

    private static List<string> GetListFormat()
    {
      List<string> res = new List<string>{
          "yyyy-MM-dd"
        , "yyyyMMddHHmmss"
        , "yyyy-MM-dd HH:mm:ss"
        , "dd.MM.yyyy"
      };

      return res;
    }

    public static DateTime GetDateTimeNotNull(string str)
    {
      DateTime? dt = GetDateTime(str);
      // MinValue marks a string that could not be parsed, so callers must test for it.
      return dt ?? DateTime.MinValue;
    }

    public static int GetYearNow()
    {
      return Parsing.GetIntFromString(DateTime.Now.ToString("yyyy"), 0);
    }

    public static int GetMonth(string month)
    {
      if (month.Length < 3) return -1;

      CultureInfo enGb = new CultureInfo("en-GB");
      for (int i = 1; i < 13; i++)
      {
        string monthName = enGb.DateTimeFormat.GetMonthName(i);

        // Compares only the first three letters, case-sensitively, against English month names:
        // "Mar" or "March" give 3, while "mar" or "Ma" give -1.
        if (monthName.Substring(0, 3) == month.Substring(0, 3)) return i;
      }

      return -1;
    }
  }
}
