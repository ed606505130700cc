/*
 * Attribute for classes or structs that carries a schema name.
 */
using System;

namespace refSql.SqlMod
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class SqlRefAttribute : Attribute
    {
        public string Schema;
    }
}
