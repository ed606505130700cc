/*
 * Holds one stored-procedure parameter name and its value as text, which SqlStorageProc turns into
 * a SqlParameter when the procedure runs.
 */
namespace refSql.SqlMod
{
    internal class ParamValue
    {
        private string _param;
        private string _value;

        public string Param
        {
            get { return _param; }
            set { _param = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
