/*
 * Reads master-related data from a company database: preference and currency-decimal lookups, the
 * user-visible fields of a master type, a record's authorisation history, info-panel data and a
 * customer's pending receivable total. Most public methods create the shared m_db field from the
 * company id on first use and then reuse it. Year-specific table names are built by appending a
 * year id to the table name. Each query is built with string.Format and run through the Enterprise
 * Library Database, and the finally blocks close the command's connection if it is still open.
 * Public methods report failures through the ref strErrorMsg together with a null or zero result,
 * while the private helpers return 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using Focus.Common.Constants;
using Focus.Masters;
using Focus.Common;
using Focus.Masters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using System.Data.SqlClient;
using Focus.RD.DataStructs;
using System.Data.Common;

namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        /// <summary>
        /// Reads iValue for a category and field pair from the preference table of the given year,
        /// so iYearId 5 queries cCore_PreferenceVal_5. If no row is found the scalar is null and
        /// Convert.ToInt32 gives 0. A DBNull value or any exception also ends in 0, so callers
        /// cannot tell a missing preference from a stored 0.
        /// </summary>
        private int GetPreferenceValue(int iCategory,int iField, ref Database m_db, int iYearId)
        {
            DbCommand oSQLCmd = null;
            try
            {
                int retVal = 0;
                string sql = string.Format("Select iValue from cCore_PreferenceVal_{2}  With (ReadUncommitted)  where iCategory={0} and iFieldId={1}", iCategory,iField, iYearId);
                oSQLCmd = m_db.GetSqlStringCommand(sql);
                retVal = Convert.ToInt32(m_db.ExecuteScalar(oSQLCmd));
                return retVal;
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                if (oSQLCmd != null && oSQLCmd.Connection != null && oSQLCmd.Connection.State == ConnectionState.Open)
                    oSQLCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Returns the number of decimals configured for the currency. As with the preference
        /// lookup, a missing row and a failed query both yield 0.
        /// </summary>
        private int GetCurrencyDecimal(int iCurrencyId, ref Database m_db)
        {
            DbCommand oSQLCmd = null;
            try
            {
                int retVal = 0;
                string sql = string.Format("Select iNoOfDecimals from mCore_Currency  With (ReadUncommitted) where iCurrencyId={0}", iCurrencyId);
                oSQLCmd = m_db.GetSqlStringCommand(sql);
                retVal = Convert.ToInt32(m_db.ExecuteScalar(oSQLCmd));
                return retVal;
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                if (oSQLCmd != null && oSQLCmd.Connection != null && oSQLCmd.Connection.State == ConnectionState.Open)
                    oSQLCmd.Connection.Close();
            }
        }
        

        /// <summary>
        /// Lists the caption and variable name of each field of the master type. It leaves out
        /// internal standard fields, data types 7 and 10, the captions 'File Name' and 'File Size',
        /// and rows whose bTableType is not 0. Each pair carries the master type id in ID, the
        /// caption in Name and the variable name in Tag. When no rows match, the result is an empty
        /// array; on an error it is null.
        /// </summary>
        public IdNamePair[] GetMasterVariables(int iMasterTypeid, int iCompanyId, ref string strErrorMsg)
        {
            // m_db is created only once and then reused, so a later call with a different
            // iCompanyId still queries the database chosen by the first call.
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);                
            }
            DbCommand oSQLCmd = null;
            
            List<IdNamePair> retValues = new List<IdNamePair>();
            
            try
            {
                string sql = string.Format("select sVariableName as Code,sCaption Name from vmuCore_MasterFields With (ReadUncommitted)  where iMasterId={0} and bInternalStdField=0 and  iDataTypeId not in(7,10)  and sCaption not in ('File Name','File Size') and bTableType=0\r\n", iMasterTypeid);
                oSQLCmd = m_db.GetSqlStringCommand(sql);
                using (IDataReader reader = m_db.ExecuteReader(oSQLCmd))
                {
                    while (reader.Read())
                    {
                        var item = new IdNamePair
                        {
                            ID = iMasterTypeid,
                            Name = reader["Name"].ToString(),
                            Tag = reader["Code"].ToString()
                        };
                        retValues.Add(item);
                    }
                }

                return retValues.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (oSQLCmd != null && oSQLCmd.Connection != null && oSQLCmd.Connection.State == ConnectionState.Open)
                    oSQLCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Returns the authorisation history as a jagged array. Element 0 holds the column names
        /// AuthorisedBy, iAuthDate, iAuthTime and Status, and each later element is one row,
        /// ordered by date and then time. When no rows match, the result still contains the header
        /// row.
        /// </summary>
        public object[][] GetAutherizationIPanel(int iMasterTypeId, int iMasterId, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            int iYearId = FConvert.GetYearId(iCompanyId);
            DbCommand oSQLCmd = null;
            
            string sql = string.Empty;
            object[] sqlData = null;
            try
            {
                List<object[]> retvalue = new List<object[]>();
                // The outer string.Format gets no arguments, so it only turns {{0}} and {{1}} into
                // {0} and {1}; the second Format fills in the ids. Status gives priority to the
                // header: a header iStatus of 1 means Authorised. Otherwise the per-user status
                // maps 0 to Pending, 1 to Authorised, 3 to Stopped and anything else to Rejected.
                // AuthorisedBy falls back from the login name to the role name to an empty string,
                // and bRole decides which of the two joins can match.
                sql = string.Format(string.Format(@"Select isnull(sLoginName, isnull(mSec_RoleHeader.sRoleName, '')) AuthorisedBy , cast(dbo.IntToDate(iAuthDate) as varchar(11)) iAuthDate, dbo.fCore_IntToTime(iAuthTime)iAuthTime , case  when tCore_MasterAuth.iStatus=1 then 'Authorised' when  tCore_MasterAuthUsers.iStatus=0 then 'Pending'  when tCore_MasterAuthUsers.iStatus=1 then  'Authorised' when tCore_MasterAuthUsers.iStatus=3 then 'Stopped' else 'Rejected' end Status from tCore_MasterAuth
                inner join tCore_MasterAuthUsers on tCore_MasterAuth.iAuthId = tCore_MasterAuthUsers.iAuthId
                left join mSec_Users on tCore_MasterAuthUsers.iRoleOrUserId = mSec_Users.iUserId and bRole = 0
                left join mSec_RoleHeader on tCore_MasterAuthUsers.iRoleOrUserId = mSec_RoleHeader.iRoleId and bRole = 1
                where iMasterTypeId = {{0}} and iMasterId = {{1}} and tCore_MasterAuth.bInActive=0
                order by iMasterTypeId, iMasterId, iAuthDate asc, iAuthTime asc"));
                sql = string.Format(sql, iMasterTypeId, iMasterId);
                oSQLCmd = m_db.GetSqlStringCommand(sql);
                
                List<object> colTexts = new List<object>();
                using (IDataReader reader = m_db.ExecuteReader(oSQLCmd))
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        colTexts.Add(reader.GetName(i));
                    }
                    retvalue.Add(colTexts.ToArray());
                    object[] rowdata = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        // A fresh array is needed for each row, because GetValues fills the array
                        // it is given and the list stores references; reusing one array would make
                        // every row equal to the last one.
                        rowdata = new object[reader.FieldCount];
                        reader.GetValues(rowdata);
                        retvalue.Add(rowdata);
                    }
                }
                return retvalue.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (oSQLCmd != null && oSQLCmd.Connection != null && oSQLCmd.Connection.State == ConnectionState.Open)
                    oSQLCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Builds one IPData per panel, in input order. Panels with the Credit History or Ageing
        /// Analysis captions get null Data and copy the panel's RecordId, and GetIPData is not
        /// called for them. All other panels get their Data from GetIPData and leave RecordId
        /// unset. The same strErrorMsg is passed to every GetIPData call. An empty panel array
        /// gives an empty result.
        /// </summary>
        public IPData[] GetInfoPanelData(InfoPanelParam[] arrPanels, int iRecordId, int iCompanyId, int iUserId, ref string strErrorMsg)
        {
            List<IPData> retList = new List<IPData>();
            for (int i = 0; i < arrPanels.Length; i++)
            {
                if (arrPanels[i].Caption == "Credit History" || arrPanels[i].Caption == "Ageing Analysis" || arrPanels[i].Caption == "Ageing Analysis Base"|| arrPanels[i].Caption == "Ageing Analysis Local")
                {
                    retList.Add(new IPData()
                    {
                        PanelId = arrPanels[i].PanelId,
                        Data = null,
                        RecordId = arrPanels[i].RecordId,
                    });
                    continue;
                }
                retList.Add(new IPData()
                {
                    PanelId = arrPanels[i].PanelId,
                    Data = GetIPData(arrPanels[i], iCompanyId, iUserId, ref strErrorMsg)
                });
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Sums mBaseAmount over the customer's reference rows of the current year. It counts
        /// negative amounts with iRefType below 2 and positive amounts with iRefType 2, then
        /// returns the absolute value cast to two decimals. For example, rows of -500 and -200 give
        /// 700.00. With iTagId above 0 only that iFaTag is counted; with 0 or less iFaTag is
        /// compared with itself, which keeps every row whose iFaTag is not NULL.
        /// </summary>
        public decimal GetAmountReceivableDue(int iCustomerAccountId,int iTagId, ref string strErrorMsg, int iCompanyId)
        {
            int yearId = FConvert.GetYearId(iCompanyId);
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            DbCommand oSQLCmd = null;
            try
            {
                string sql = "";
                // The {3} placeholder adds the ReadUncommitted hint to tCore_Data only when
                // m_IsMemory is false, while tCore_Refrn always gets the hint.
                sql = string.Format(@"select cast(abs(isnull(sum(mBaseAmount), 0)) as decimal(18,2)) mPendingAmt from tCore_Refrn_{0}  With (ReadUncommitted) 
                                            inner join tCore_Data_{0} {3} on tCore_Data_{0}.iBodyId=tCore_Refrn_{0}.iBodyId
                                            where tCore_Refrn_{0}.iCode = {1} and ((mBaseAmount < 0 and iRefType <2 ) or 
                                            (mBaseAmount > 0 and iRefType =2)) and tCore_Data_{0}.iFaTag= case when {2}>0 then {2} else tCore_Data_{0}.iFaTag end",yearId,iCustomerAccountId,iTagId,m_IsMemory?" ":" With (ReadUncommitted) ");
                object retVal = new object();
                oSQLCmd = m_db.GetSqlStringCommand(sql);
                retVal = m_db.ExecuteScalar(oSQLCmd);
                // isnull already keeps the sum from being NULL; this check still turns a null or
                // DBNull scalar into 0.00. Because errors also return 0.00, only strErrorMsg
                // separates a real zero from a failure.
                decimal retDecVal = retVal != DBNull.Value && retVal != null ? Convert.ToDecimal(retVal) : 0.00m;
                return retDecVal;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return 0.00m;
            }
            finally
            {
                if (oSQLCmd != null && oSQLCmd.Connection != null && oSQLCmd.Connection.State == ConnectionState.Open)
                    oSQLCmd.Connection.Close();
            }
        }

  }
}
