using System;
using System.Data;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DradeVel.BL
{
    /// <summary>
    /// Runs the GST module's SQL text on a company's database (DBFactory's connection). Each call
    /// catches its own exception, logs it, puts the message in strError and returns null (data) or
    /// 0 (execute), which is what the callers test for.
    /// </summary>
    public class BL_Registry
    {
        private Database GetDatabase(int iCompId)
        {
            if (iCompId > 0)
            {
                DBFactory.GetCompanyid(iCompId);
            }
            return DBFactory.GetConnection(iCompId);
        }

        /// <summary>
        /// The rows the query selects, one table per result set.
        /// </summary>
        public DataSet GetData(string strSQL, ref string strError, int iCompId)
        {
            try
            {
                return GetDatabase(iCompId).ExecuteDataSet(CommandType.Text, strSQL);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BL_Registry] GetData : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// As GetData on company id 0 (DBFactory's current company), the form 016's DataImportExportW calls.
        /// </summary>
        public DataSet GetData(string strSQL, ref string strError)
        {
            return GetData(strSQL, ref strError, 0);
        }

        /// <summary>
        /// As GetData, with the query's values as parameters (@name, value pairs).
        /// </summary>
        public DataSet GetData(string strSQL, ref string strError, int iCompId, params object[] arrNameValues)
        {
            try
            {
                Database db = GetDatabase(iCompId);
                using (System.Data.Common.DbCommand cmd = db.GetSqlStringCommand(strSQL))
                {
                    for (int i = 0; i + 1 < arrNameValues.Length; i += 2)
                    {
                        db.AddInParameter(cmd, (string)arrNameValues[i], arrNameValues[i + 1] is int ? DbType.Int32 : arrNameValues[i + 1] is long ? DbType.Int64 : DbType.String, arrNameValues[i + 1]);
                    }
                    return db.ExecuteDataSet(cmd);
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BL_Registry] GetData : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// As GetData, for the long report queries: the command has no time limit.
        /// </summary>
        public DataSet GetBulkData(string strSQL, ref string strError, int iCompId)
        {
            try
            {
                Database db = GetDatabase(iCompId);
                using (System.Data.Common.DbCommand cmd = db.GetSqlStringCommand(strSQL))
                {
                    cmd.CommandTimeout = 0;
                    return db.ExecuteDataSet(cmd);
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BL_Registry] GetBulkData : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Runs a statement: 1 when it ran (whatever rows it touched), 0 when it failed.
        /// </summary>
        public int GetExecute(string strSQL, ref string strError, int iCompId)
        {
            try
            {
                GetDatabase(iCompId).ExecuteNonQuery(CommandType.Text, strSQL);
                return 1;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BL_Registry] GetExecute : " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// The first column of the first row as an int; 0 when it is null or the query failed.
        /// </summary>
        public int GetExecuteScalar(int iCompId, string strSQL, ref string strError)
        {
            try
            {
                object oValue = GetDatabase(iCompId).ExecuteScalar(CommandType.Text, strSQL);
                return oValue == null || oValue == DBNull.Value ? 0 : Convert.ToInt32(oValue);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BL_Registry] GetExecuteScalar : " + ex.Message);
                return 0;
            }
        }
    
        /// <summary>
        /// The B2C report query of a period with many records (the preference's record count
        /// over 10,000): as GetBulkData, the command has no time limit. The period (sSEDate) and
        /// year are already part of the query text.
        /// </summary>
        public DataSet GetB2CData(string strSQL, ref string strError, int iCompId, string sSEDate, int iYearId)
        {
            return GetBulkData(strSQL, ref strError, iCompId);
        }
}
}
