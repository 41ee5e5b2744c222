/*
 * Sets allocation status rows for a batch of transactions inside one database transaction, and
 * looks up a master table name from a master type id. The update method opens a connection and
 * runs one conditional SQL update per entry. It adds up the affected rows and commits, or on any
 * exception rolls back, returns -1 and puts the exception text in strErrorMsg. It overwrites the
 * objDB and m_Trans fields on every call.
 */
using System;

using System.Data;
using System.Data.Common;
using System.Data.SqlClient ;
using Focus.DatabaseFactory;
using  Microsoft.Practices.EnterpriseLibrary.Data ;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers: iAllocatedUsers
    {
        /// <summary>
        /// This function used to update assignedUsers.
        /// </summary>       
        /// <returns>Number of updated rows, or -1 on error</returns>
        public int UpdateAllocatedStatusfromDesktop(AllocationBodyProgress[] objLstAssignedUsers, ref string strErrorMsg, int iCompanyId)
        {
            // The database is chosen anew per call, so objDB follows the company passed in.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string strSql = "";
            int retVal = 0;
            
            using (DbConnection cn = objDB.CreateConnection())
            {
                try
                {
                    // Cleared before opening so the catch block rolls back only a transaction
                    // begun in this call; if Open throws, m_Trans stays null and no rollback is
                    // tried.
                    m_Trans = null;
                    cn.Open();
                    m_Trans = cn.BeginTransaction();
                    retVal = 0;
                    //if memorytable then no need to use " with (ReadUncommitted) "
                    string strWith = IsMemoryDb(FConvert.GetYearId(iCompanyId)) ? " " : " with (ReadUncommitted) ";

                    foreach (AllocationBodyProgress objIAssignedUsers in objLstAssignedUsers)
                    {
                        // Entries with a zero or negative TransactionId are skipped and add
                        // nothing to the count.
                        if (objIAssignedUsers.TransactionId > 0)
                        {
                            // The year id is the table suffix. Rows whose source or target id
                            // matches are set to the new status unless already 4 or 5; for
                            // example, TransactionId 12 with Status 3 sets rows with
                            // iTransactionId=12 or iToTransactionId=12 to 3.
                            strSql = string.Format(@"
                        if(select count(*) from tCore_AllocateUserDetails_{0} {3} where (iTransactionId={1} or iToTransactionId={1}) )>0
                        begin                             
		                     update tCore_AllocateUserDetails_{0} set iStatus={2} where (iTransactionId={1} or iToTransactionId={1})
                             and  iStatus not in (4,5)                            
                        end

                        ", FConvert.GetYearId(iCompanyId), objIAssignedUsers.TransactionId, Convert.ToInt32(objIAssignedUsers.Status), strWith);
                            // The total counts rows across all entries, so one row can be counted
                            // twice if two entries match it.
                            retVal = retVal + objDB.ExecuteNonQuery(m_Trans, CommandType.Text, strSql);
                        }
                    }
                    m_Trans.Commit();
                    return retVal;
                }
                catch (Exception ex)
                {
                    if (m_Trans != null) m_Trans.Rollback();                    
                    strErrorMsg = ex.ToString();                                       
                    return -1;
                }
                finally
                {
                    if (cn.State == ConnectionState.Open) cn.Close();        
                }
            }
        }

        /// <summary>
        /// return the master table name based on the master type id 
        /// </summary>
        private string GetTagTableName(int iMasterTypeId, int iCompanyId, ref string strError)
        {
            Database Db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            try
            {
                DbCommand DBCmd;
                string strSql = "";
                strSql = string.Format(@"select 'm'+sModule+'_'+sMasterName sMasterName from cCore_MasterDef  With (ReadUncommitted)   where iMasterTypeId={0}", iMasterTypeId);
                DBCmd = Db.GetSqlStringCommand(strSql);
                DBCmd.CommandTimeout = 0;
                // The name is built as "m" + module + "_" + master name; when no row matches, the
                // null result converts to an empty string.
                return Convert.ToString(Db.ExecuteScalar(DBCmd));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                // A failure also returns an empty string, so only strError tells it apart from a
                // missing master type.
                return "";
            }           
        }

    }
}
