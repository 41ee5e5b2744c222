/*
 * Runs SQL text through positional parameters: Cmd binds each value to @p0, @p1 … by its array
 * position, and Scalar, Execute and Table build their commands through Cmd. A given transaction is
 * used for the command, and with none the command runs on its own. InTransaction opens one
 * connection and one transaction and hands the transaction to the work, which passes it on to
 * these methods. InList grows a shared value list, so a query's text and values stay numbered
 * alike. ToInt and ToDec read null and DBNull as 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.DatabaseFactory
{
    /// <summary>
    /// Runs SQL text whose values are the parameters @p0, @p1 … given in order, inside the
    /// caller's transaction when one is given; and reads the numbers it returns (null and DBNull
    /// read as 0).
    /// </summary>
    public static class ParameterizedSql
    {
        public static DbCommand Cmd(Database objDb, string strSql, params object[] arrValues)
        {
            DbCommand objCmd = objDb.GetSqlStringCommand(strSql);
            for (int i = 0; i < arrValues.Length; i++)
            {
                // Null is sent as DBNull.Value, which DbTypeOf maps to String, since it matches no
                // other case.
                object objValue = arrValues[i] ?? DBNull.Value;
                objDb.AddInParameter(objCmd, "@p" + i, DbTypeOf(objValue), objValue);
            }
            return objCmd;
        }

        private static DbType DbTypeOf(object objValue)
        {
            // Short and byte widen to Int32; anything not matched here, such as DateTime, goes as
            // String.
            if (objValue is int || objValue is short || objValue is byte) return DbType.Int32;
            if (objValue is long) return DbType.Int64;
            if (objValue is decimal) return DbType.Decimal;
            if (objValue is double) return DbType.Double;
            if (objValue is bool) return DbType.Boolean;
            if (objValue is byte[]) return DbType.Binary;
            return DbType.String;
        }

        public static object Scalar(Database objDb, DbTransaction objTran, string strSql, params object[] arrValues)
        {
            DbCommand objCmd = Cmd(objDb, strSql, arrValues);
            // With no transaction the Database runs the command on its own connection.
            return objTran == null ? objDb.ExecuteScalar(objCmd) : objDb.ExecuteScalar(objCmd, objTran);
        }

        public static int Execute(Database objDb, DbTransaction objTran, string strSql, params object[] arrValues)
        {
            DbCommand objCmd = Cmd(objDb, strSql, arrValues);
            return objTran == null ? objDb.ExecuteNonQuery(objCmd) : objDb.ExecuteNonQuery(objCmd, objTran);
        }

        public static DataTable Table(Database objDb, DbTransaction objTran, string strSql, params object[] arrValues)
        {
            DataTable dt = new DataTable();
            DbCommand objCmd = Cmd(objDb, strSql, arrValues);
            using (IDataReader dr = objTran == null ? objDb.ExecuteReader(objCmd) : objDb.ExecuteReader(objCmd, objTran))
            {
                dt.Load(dr);
            }
            return dt;
        }

        /// <summary>
        /// Runs the work in one transaction of a new connection: committed when the work ends,
        /// rolled back when it throws. Empty on success, else the error.
        /// </summary>
        public static string InTransaction(Database objDb, Action<DbTransaction> work)
        {
            using (DbConnection objCon = objDb.CreateConnection())
            {
                objCon.Open();
                // The work must run its commands through this transaction, since the connection is
                // otherwise unreachable to it.
                DbTransaction objTran = objCon.BeginTransaction();
                try
                {
                    work(objTran);
                    objTran.Commit();
                    return "";
                }
                catch (Exception ex)
                {
                    // The error is returned rather than thrown, so callers must test for a
                    // non-empty result.
                    objTran.Rollback();
                    return ex.Message;
                }
            }
        }

        /// <summary>"@pN, …" for the values, which are appended to lstValues.</summary>
        public static string InList(IEnumerable<object> arrIds, List<object> lstValues)
        {
            // Numbering continues after the values already in lstValues: with two there, ids (7,
            // 9) give "@p2, @p3". string.Join enumerates the lazy Select here, so the values are
            // added before this returns, and lstValues must then go to Cmd in the same order.
            return string.Join(", ", arrIds.Select(o => { lstValues.Add(o); return "@p" + (lstValues.Count - 1); }));
        }

        public static int ToInt(object objValue)
        {
            return objValue == null || objValue == DBNull.Value ? 0 : Convert.ToInt32(objValue);
        }

        public static decimal ToDec(object objValue)
        {
            return objValue == null || objValue == DBNull.Value ? 0 : Convert.ToDecimal(objValue);
        }
    }
}
