/*
 * Pairs a stored-procedure parameter name with an untyped value, and SqlStorageProc sends a null
 * value to the database as DBNull.
 */
namespace refSql.SqlMod
{
    internal class ParamValueObj
    {
        private string _param;
        private object _value;

        public string Param
        {
            get { return _param; }
            set { _param = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
