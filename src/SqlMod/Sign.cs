namespace refSql.SqlMod
{
    /// <summary>
    /// Comparison of a where clause; SqlSelectWhere.GetSignStr gives its SQL text.
    /// </summary>
    public enum Sign
    {
        Equal,
        NotEqual,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
        IsNotNull
    }
}
