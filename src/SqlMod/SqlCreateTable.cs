/*
 * Creates a dbo table named after T when IsTableExists gives a definite false, mapping string
 * properties to nvarchar(200) NULL and int properties to int NULL in the order GetProperties
 * returns them. Properties of any other type are left out, and when T has no string or int
 * property nothing is executed. For example, a class Item with string Name, int Count and DateTime
 * Added yields CREATE TABLE [dbo].[Item]([Name] [nvarchar](200) NULL, [Count] [int] NULL).
 */
using System.Text;
using System.Reflection;

namespace refSql.SqlMod
{
    public class SqlCreateTable
    {
        public static void CreateTable<T>(SqlSelect sqlSelect)
        {
            string tableName = typeof(T).Name;
            bool? isTableExists = SqlCommon.IsTableExists(tableName, sqlSelect._strConnection);
            if(isTableExists != null && isTableExists == false)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append($"CREATE TABLE [dbo].[{tableName}](");
                PropertyInfo[] props = typeof(T).GetProperties();

                string strVal = "";
                string table = "";
                string propName;
                foreach(PropertyInfo pr in props)
                {
                    propName = pr.Name;
                    if (pr.PropertyType == typeof(string))
                    {
                        if(strVal.Length == 0)
                            strVal += $"[{propName}] [nvarchar](200) NULL";
                        else
                            strVal += $", [{propName}] [nvarchar](200) NULL";
                    }
                    else if (pr.PropertyType == typeof(int))
                    {
                        if (strVal.Length == 0)
                            strVal += $"[{propName}] [int] NULL";
                        else
                            strVal += $", [{propName}] [int] NULL";
                    }
                }
                if (strVal.Length == 0) return;

                table = $"CREATE TABLE [dbo].[{tableName}]({strVal})";
                sqlSelect.Exe(table);
            }
        }
    }
}
