/*
 * Catalog check result: an error text or a CREATE DATABASE command.
 */
namespace refSql.SqlGenCls
{
    public class CmdCatInit
    { 
        public string Err = "";
        public string Cmd = "";
    }
}
