namespace refSql.SqlMod
{
    public static class SqlConnectionOp
    {
        /// <summary>
        /// Connection string for a data source and catalog, with no user.
        /// </summary>
        public static string GetConnectionStr(string dataSource, string initialCatalog)
        {
            return new ConnStr { DataSource = dataSource, InitialCatalog = initialCatalog }.GetConnStr();
        }
    }
}
