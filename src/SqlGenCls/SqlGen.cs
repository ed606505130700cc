/*
 * Brings a target database's schema in line with a source database by comparing the two and
 * running the first pending change. GetSqlGenDataRes reads both schemas and builds an ordered list
 * of change sets: index drops, column changes, views, then index creations. When the target
 * reports a create command instead, it returns only that command, flagged IsMaster. Update repeats
 * compare-and-apply until nothing is pending or 100 rounds have run, while UpdateOne applies a
 * single change. The private Update sends a change set's commands to the target in batches split
 * at "GO".
 */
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
            var res = new SqlGenUPdateRes();

            // Each round reads both schemas again, because the change just applied alters what is
            // still pending. The 100-round cap ends the loop if changes keep being found, and
            // IsNotDone then marks that the target may still differ.
            while (res.IterCount < 100)
            {
                SqlGenDataRes dataRes = GetSqlGenDataRes(connStrFrom, connStrTo, true);
                if (dataRes.Err.IsNullOrEmptyFalse())
                {
                    res.Err = dataRes.Err;
                    return res;
                }
                // Items flagged IsDel, and items with no command, are skipped; when only those
                // remain the loop ends without error.
                var sqlGenRes = dataRes.ListSqlGenRes.FirstOrDefault(x => x.IsDel == false && x.ListCmd.Count > 0);

                // No pending change means the target already matches, and IterCount holds how many
                // change sets were applied.
                if (sqlGenRes == null) return res;
                res.Err = Update(sqlGenRes, connStrTo);
                if (res.Err.IsNullOrEmptyFalse()) return res;
                res.IterCount++;

                System.Threading.Thread.Sleep(5);
            }
            res.IsNotDone = true;
            return res;
        }

        /// <summary>
        /// Update one
        /// </summary>
        /// <returns></returns>
        public static SqlGenUPdateRes UpdateOne(string connStrFrom, string connStrTo)
        {
            // Does the same work as one round of Update, so on success IterCount stays 0 and
            // IsNotDone stays false.
            var res = new SqlGenUPdateRes();

            SqlGenDataRes dataRes = GetSqlGenDataRes(connStrFrom, connStrTo, true);
            if (dataRes.Err.IsNullOrEmptyFalse())
            {
                res.Err = dataRes.Err;
                return res;
            }

            var sqlGenRes = dataRes.ListSqlGenRes.FirstOrDefault(x => x.IsDel == false && x.ListCmd.Count > 0);

            if (sqlGenRes == null) return res;
            res.Err = Update(sqlGenRes, connStrTo);
            if (res.Err.IsNullOrEmptyFalse()) return res;
            return res;
        }

        /// <summary>
        /// Commands are grouped into batches at "GO" entries. The commands between two GOs are
        /// joined with CRLF and sent in one ExeCmd call, and the first error stops the run and is
        /// returned. For example, [A, B, GO, C] runs "A\r\nB" and then "C".
        /// </summary>
        private static string Update(SqlGenRes sqlGenRes, string connStrTo)
        {
            if (sqlGenRes == null) return "";
            string err = "";
            if (sqlGenRes.ListCmd.Count > 0)
            {
                var batch = "";

                // Multi command
                if (sqlGenRes.ListCmd.Count > 1)
                {
                    foreach (var cmd in sqlGenRes.ListCmd)
                    {
                        if (batch.IsNullOrEmptyFalse())
                        {
                            if (cmd == "GO")
                            {
                                err = SqlGenData.ExeCmd(connStrTo, batch, sqlGenRes.IsMaster);
                                if (err.IsNullOrEmptyFalse()) return err;
                                batch = "";
                            }
                            else
                            {
                                batch = batch + "\r\n";
                                batch = batch + cmd;
                            }
                        }
                        else
                        {
                            batch = batch + cmd;
                        }
                    }
                    // A batch left after the last "GO" runs as well.
                    if (batch.IsNullOrEmptyFalse())
                    {
                        err = SqlGenData.ExeCmd(connStrTo, batch, sqlGenRes.IsMaster);
                        if (err.IsNullOrEmptyFalse()) return err;
                    }
                }
                else if (sqlGenRes.ListCmd.Count == 1)
                {
                    // A single command is sent as it is, with no GO splitting.
                    err = SqlGenData.ExeCmd(connStrTo, sqlGenRes.ListCmd[0], sqlGenRes.IsMaster);
                    if (err.IsNullOrEmptyFalse()) return err;
                }
            }

            return "";
        }

        public static SqlGenDataRes GetSqlGenDataRes(string connStrFrom, string connStrTo, bool isCatInitCheckTo)
        {
            DbData dbDataFrom = SqlGenData.GetDbDataComparison(connStrFrom, false);
            if (dbDataFrom.Err.IsNullOrEmptyFalse()) return new SqlGenDataRes { Err = dbDataFrom.Err };
            DbData dbDataTo = SqlGenData.GetDbDataComparison(connStrTo, isCatInitCheckTo);
            if (dbDataTo.Err.IsNullOrEmptyFalse()) return new SqlGenDataRes { Err = dbDataTo.Err };

            // When the target reports a create-database command, it is returned as the only change
            // set and no comparison lists are built. The next round of Update reads the target
            // again after that command has run.
            if (isCatInitCheckTo && dbDataTo.CmdCatInit.IsNullOrEmptyFalse())
            {
                var listCatInit = new System.Collections.Generic.List<SqlGenRes>();
                listCatInit.Add(new SqlGenRes
                {
                    ListCmd = new System.Collections.Generic.List<string>
                    {
                        dbDataTo.CmdCatInit
                    },
                    ListInfo = new System.Collections.Generic.List<string>
                    {
                        "Create database"
                    },
                    IsMaster = true
                });
                return new SqlGenDataRes
                {
                    ListSqlGenRes = listCatInit,
                    DbDataFrom = dbDataFrom,
                    DbDataTo = dbDataTo
                };
            }

            var listSqlGenRes = new System.Collections.Generic.List<SqlGenRes>();

            // Update applies the first item that is not IsDel and has commands, so the order of
            // these AddRange calls is the order in which changes reach the target.
            listSqlGenRes.AddRange(SqlGenIndex.GetListSqlGenResDel(dbDataFrom, dbDataTo));

            listSqlGenRes.AddRange(SqlGenColumn.GetListSqlGenRes(dbDataFrom, dbDataTo));

            listSqlGenRes.AddRange(SqlGenView.GetListSqlGenRes(dbDataFrom, dbDataTo));

            listSqlGenRes.AddRange(SqlGenIndex.GetListSqlGenRes(dbDataFrom, dbDataTo));

            return new SqlGenDataRes
            {
                ListSqlGenRes = listSqlGenRes,

                DbDataFrom = dbDataFrom,
                DbDataTo = dbDataTo
            };
        }
    }

    /// <summary>
    /// Err is empty on success. IterCount counts the applied change sets, and IsNotDone is true
    /// only when the 100-round cap ended Update.
    /// </summary>
    public class SqlGenUPdateRes
    {
        public string Err = "";
        public int IterCount = 0;
        public bool IsNotDone = false;
    }

    /// <summary>
    /// When Err is set, the other fields keep their empty defaults.
    /// </summary>
    public class SqlGenDataRes
    {
        public System.Collections.Generic.List<SqlGenRes> ListSqlGenRes = new System.Collections.Generic.List<SqlGenRes>();
        public DbData DbDataFrom = new DbData();
        public DbData DbDataTo = new DbData();

        public string Err = "";
    }
}
