using System;
using System.Diagnostics;

namespace refSql.SqlMod
{
    /// <summary>
    /// Conexão Strings for class SqlSelect.
    /// </summary>
    public class ConnStr
    {
        private string _DataSource;
        private string _InitialCatalog;
        private string _UserId;
        private string _Password;
        private bool _IsSaveCmd = false;
        /// <summary>
        /// Caller frame that can be stored alongside the connection settings.
        /// </summary>
        private StackFrame _sf;

        /// <summary>
        /// DataSource
        /// </summary>
        public string DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }

        /// <summary>
        /// InitialCatalog
        /// </summary>
        public string InitialCatalog
        {
            get { return _InitialCatalog; }
            set { _InitialCatalog = value; }
        }

        /// <summary>
        /// UserId
        /// </summary>
        public string UserId
        {
            get { return _UserId; }
            set { _UserId = value; }
        }

        /// <summary>
        /// Password
        /// </summary>
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        /// <summary>
        /// Mar se é para salvar os commandos no original.
        /// </summary>
        public bool IsSaveCmd
        {
            get { return _IsSaveCmd; }
            set { _IsSaveCmd = value; }
        }

        /// <summary>
        /// StackFrame
        /// </summary>
        public StackFrame Sf
        {
            get { return _sf; }
            set { _sf = value; }
        }

        /// <summary>
        /// the string is for new SqlConnection.
        /// </summary>
        /// <returns></returns>
        public string GetConnStr()
        {
            // A non-empty UserId selects SQL authentication with MARS enabled; otherwise Windows
            // integrated security is used, without MARS.
            if (!String.IsNullOrEmpty(UserId))
            {
                return string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3};MultipleActiveResultSets=True;", DataSource, InitialCatalog, UserId, Password);
            }
            else
                return string.Format("Data Source={0};Initial Catalog={1};Integrated Security=True", DataSource, InitialCatalog);
        }
    }
}
