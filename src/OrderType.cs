namespace refSql
{
    /// <summary>
    /// Direction of SqlSelect.SetCmdOrderBy.
    /// </summary>
    public enum OrderType
    {
        Asc,
        Desc
    }
}
