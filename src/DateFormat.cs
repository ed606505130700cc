namespace refSql
{
    /// <summary>
    /// How ReflectingCopy writes a date as text.
    /// </summary>
    public enum DateFormat
    {
        Full,
        NoSecond,
        Short,
        MonthPl,
        DayShortPl
    }
}
