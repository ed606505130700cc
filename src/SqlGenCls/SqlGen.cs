using System.Linq;

namespace refSql.SqlGenCls
{
    public class SqlGen
    {
        /// <summary>
        /// Update all
        /// </summary>
        /// <returns></returns>
        public static SqlGenUPdateRes Update(string connStrFrom, string connStrTo)
        {
            var z = new SqlGenUPdateRes();

            // Capped at 100 passes; reaching the cap sets IsNotDone so the caller knows
            // differences may remain.
            while (z.IterCount < 100)
            {
                SqlGenDataRes re = GetSqlGenDataRes(connStrFrom, connStrTo, true);
                if (re.Err.IsNullOrEmptyFalse())
                {
                    z.Err = re.Err;
                    return z;
                }
                // Items flagged IsDel, and items with no command, are skipped; when only those
                // remain the loop ends without error.
                var a1 = re.ListSqlGenRes.FirstOrDefault(x => x.IsDel == false && x.ListCmd.Count > 0);

                if (a1 == null) return z;
                z.Err = Update(a1, connStrTo);
                if (z.Err.IsNullOrEmptyFalse()) return z;
                z.IterCount++;

                System.Threading.Thread.Sleep(5);
            }
            z.IsNotDone = true;
            return z;
        }

        /// <summary>
        /// Update one
        /// </summary>
        /// <returns></returns>
        public static SqlGenUPdateRes UpdateOne(string connStrFrom, string connStrTo)
        {
            var z = new SqlGenUPdateRes();

            SqlGenDataRes re = GetSqlGenDataRes(connStrFrom, connStrTo, true);
            if (re.Err.IsNullOrEmptyFalse())
            {
                z.Err = re.Err;
                return z;
            }

            var a1 = re.ListSqlGenRes.FirstOrDefault(x => x.IsDel == false && x.ListCmd.Count > 0);

            if (a1 == null) return z;
            z.Err = Update(a1, connStrTo);
            if (z.Err.IsNullOrEmptyFalse()) return z;
            return z;
        }

        /// <summary>
        /// Commands are batched until a "GO" entry and then run as one batch, since GO is a client
        /// separator and not T-SQL.
        /// </summary>
        private static string Update(SqlGenRes fd, string connStrTo)
        {
            if (fd == null) return "";
            string e1 = "";
            if (fd.ListCmd.Count > 0)
            {
                var s1 = "";

                // Multi command
                if (fd.ListCmd.Count > 1)
                {
                    foreach (var s2 in fd.ListCmd)
                    {
                        // The first command of a batch is taken as-is with no leading line break;
                        // a "GO" arriving while the batch is empty is appended as text.
                        if (s1.IsNullOrEmptyFalse())
                        {
                            if (s2 == "GO")
                            {
                                e1 = SqlGenData.ExeCmd(connStrTo, s1, fd.IsMaster);
                                if (e1.IsNullOrEmptyFalse()) return e1;
                                s1 = "";
                            }
                            else
                            {
                                s1 = s1 + "\r\n";
                                s1 = s1 + s2;
                            }
                        }
                        else
                        {
                            s1 = s1 + s2;
                        }
                    }
                    // A batch left after the last "GO" runs as well.
                    if (s1.IsNullOrEmptyFalse())
                    {
                        e1 = SqlGenData.ExeCmd(connStrTo, s1, fd.IsMaster);
                        if (e1.IsNullOrEmptyFalse()) return e1;
                    }
                }
                else if (fd.ListCmd.Count == 1)
                {
                    e1 = SqlGenData.ExeCmd(connStrTo, fd.ListCmd[0], fd.IsMaster);
                    if (e1.IsNullOrEmptyFalse()) return e1;
                }
            }

            return "";
        }

        /// <summary>
        /// When the target catalog needs creating, only that command is returned, to run against
        /// master; the comparison happens on the next pass once the database exists.
        /// </summary>
        public static SqlGenDataRes GetSqlGenDataRes(string connStrFrom, string connStrTo, bool isCatInitCheckTo)
        {
            DbData gDbDataFrom = SqlGenData.GetDbDataComparison(connStrFrom, false);
            if (gDbDataFrom.Err.IsNullOrEmptyFalse()) return new SqlGenDataRes { Err = gDbDataFrom.Err };
            DbData gDbDataTo = SqlGenData.GetDbDataComparison(connStrTo, isCatInitCheckTo);
            if (gDbDataTo.Err.IsNullOrEmptyFalse()) return new SqlGenDataRes { Err = gDbDataTo.Err };

            if (isCatInitCheckTo && gDbDataTo.CmdCatInit.IsNullOrEmptyFalse())
            {
                var a1 = new System.Collections.Generic.List<SqlGenRes>();
                a1.Add(new SqlGenRes
                {
                    ListCmd = new System.Collections.Generic.List<string>
                    {
                        gDbDataTo.CmdCatInit
                    },
                    ListInfo = new System.Collections.Generic.List<string>
                    {
                        "Create database"
                    },
                    IsMaster = true
                });
                return new SqlGenDataRes
                {
                    ListSqlGenRes = a1,
                    DbDataFrom = gDbDataFrom,
                    DbDataTo = gDbDataTo
                };
            }

            var b1 = new System.Collections.Generic.List<SqlGenRes>();

            // Index drops come first so later column changes are not blocked by indexes on those
            // columns; new indexes are added last, after columns and views exist.
            System.Collections.Generic.List<SqlGenRes> listSqlGenRes2 = SqlGenIndex.GetListSqlGenResDel(gDbDataFrom, gDbDataTo);
            b1.AddRange(listSqlGenRes2);

            System.Collections.Generic.List<SqlGenRes> listSqlGenRes1 = SqlGenColumn.GetListSqlGenRes(gDbDataFrom, gDbDataTo);
            b1.AddRange(listSqlGenRes1);

            System.Collections.Generic.List<SqlGenRes> listSqlGenRes3 = SqlGenView.GetListSqlGenRes(gDbDataFrom, gDbDataTo);
            b1.AddRange(listSqlGenRes3);

            System.Collections.Generic.List<SqlGenRes> listSqlGenRes4 = SqlGenIndex.GetListSqlGenRes(gDbDataFrom, gDbDataTo);
            b1.AddRange(listSqlGenRes4);

            return new SqlGenDataRes
            {
                ListSqlGenRes = b1,

                DbDataFrom = gDbDataFrom,
                DbDataTo = gDbDataTo
            };
        }
    }

    public class SqlGenUPdateRes
    {
        public string Err = "";
        public int IterCount = 0;
        public bool IsNotDone = false;
    }

    public class SqlGenDataRes
    {
        public System.Collections.Generic.List<SqlGenRes> ListSqlGenRes = new System.Collections.Generic.List<SqlGenRes>();
        public DbData DbDataFrom = new DbData();
        public DbData DbDataTo = new DbData();

        public string Err = "";
    }
}
