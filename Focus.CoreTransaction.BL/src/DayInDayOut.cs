/*
 * Opens and closes a point-of-sale business day in the per-year table tCore_EOD_<year id> of the
 * company's database, where the year id comes from FConvert.GetYearId. GetOpeningBalAndVoucher
 * reads the next voucher number, the opening transaction id, the cash movement id the day starts
 * after, the last balances, the cash-in, cash-out and collection sums, the currency details and
 * the counter code into a DayInStruct. SaveDayIn recomputes the cash in drawer and, in one
 * transaction, inserts an open EOD row and its denomination rows. SaveDayOut updates a row, chosen
 * by its EODId, with the closing figures and the highest cash movement id, saves card summaries,
 * stock, wastage and denominations in the same transaction, then commits and may post consolidated
 * data. The iLastCashInId that SaveDayOut writes is what GetOpeningBalAndVoucher reads back as the
 * starting point for the next day.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Linq;
namespace Focus.CoreTransaction.BL
{

    public partial class DayInDayOut: IDayInDayOut
    {
        /// <summary>
        /// Every method reassigns this from its company id before use, and the private save helpers
        /// called inside a day-out reassign it too, so it always holds the database of the latest
        /// call.
        /// </summary>
        private Database m_Db;
        /// <summary>
        /// Passed to FDateTime().NowLong to stamp the created and modified dates on EOD rows.
        /// Nothing in this code sets it.
        /// </summary>
        public CalendarType m_objCalType;
        public bool bInfPresent;
        bool bEnableBatchNo;
        bool bRMASupport;
        #region Day In Methods

        /// <summary>
        /// Save Day in Details based on Counter wise(either Counter/User wise)
        /// </summary>
        public int SaveDayIn(DayInStruct objDayIn, bool bUserWise, int iUserId, int iCounterId,
           decimal dTempOpenBal,  ref string strErrorMsg, ref int iErrorNo,int iComapnyId,int iLocationId)
        {
            m_Db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iComapnyId);
            DbTransaction trans = null;
            using (DbConnection conn = m_Db.CreateConnection())
            {
                string sSqlStr = string.Empty;
                try
                {
                    conn.Open();



                    // This value is written into bDayOut, so a new day-in row always starts as an
                    // open day (bDayOut = 0).
                    short iModuleId = 0;//For Day-in

                    // ExecuteScalar returns the iEODId of the first row for this counter, not a
                    // count. When the counter has no row, the null result converts to 0, and the
                    // cash sums below then start from id 0.
                    string sEODCountSql = string.Format("Select iSNULL(iEODId,0) from tCore_EOD_{0} with (readUncommitted)  where iCounterId={1}", FConvert.GetYearId(iComapnyId),iCounterId);
                    int iCount = Convert.ToInt32(m_Db.ExecuteScalar(CommandType.Text, sEODCountSql));


                    string StrSql = string.Empty;
                    string StrCashOutSql = string.Empty;
                    string StrCashCollectionSql = string.Empty;

                    string strId = string.Empty;


                    // In user-wise mode the cash sums are also limited to movements by this user.
                    // Counter-wise mode adds no extra filter.
                    if (bUserWise)
                    {
                        strId = string.Format("and iUserId={0}", iUserId);
                    }
                    else
                    {
                        strId = "";
                    }


                    // Cash received by the counter, converted to base currency as amount times
                    // exchange rate, for movements after FirstCashInId. For example, 100 at rate
                    // 1.5 counts as 150.
                    StrSql = string.Format(@"select isnull(sum(Body.mAmount*Body.mExchangeRate),0) CashIn  
                                        from mPos_CashInOut with (readUncommitted)          
                                        inner join mPos_CashInOutBody Body with (readUncommitted) on mPos_CashInOut.iId=Body.iCashInOutId         
                                        where iTCounterId={0} {1} and iId >{2}", iCounterId, strId, iCount == 0 ? 0 : objDayIn.FirstCashInId);

                    // Cash sent out from the counter. Only movement types 1 and 2 count here, and
                    // type 3 is summed separately as collection.
                    StrCashOutSql = string.Format(@"select isnull(sum(Body.mAmount*Body.mExchangeRate),0) Cashout  
                                        from mPos_CashInOut   with (readUncommitted)                 
                                        inner join mPos_CashInOutBody Body with (readUncommitted) on mPos_CashInOut.iId=Body.iCashInOutId
                                        where  iFCounterId={0} {1} and  iType in (1,2) and iId >{2}", iCounterId, strId, iCount == 0 ? 0 : objDayIn.FirstCashInId);

                    StrCashCollectionSql = string.Format(@"select isnull(sum(Body.mAmount*Body.mExchangeRate),0) CashCollection
                                        from mPos_CashInOut  with (readUncommitted)                 
                                        inner join mPos_CashInOutBody Body with (readUncommitted) on mPos_CashInOut.iId=Body.iCashInOutId
                                        where iFCounterId={0} {1} and  iType=3 and iId >{2}", iCounterId, strId, iCount == 0 ? 0 : objDayIn.FirstCashInId);
                    // This is the highest movement id over the whole table, for every counter and
                    // user. It is stored as the new row's iFirstCashInId.
                    string StrMaxIdSql = string.Format(@"select isnull(Max(iId),0) MaxCashId
                    from mPos_CashInOut with (readUncommitted)  ");


                    object objCashAmt = m_Db.ExecuteScalar(CommandType.Text, StrSql);
                    // The SQL isnull already turns an empty sum into 0. The DBNull check is a
                    // second guard before Convert.ToDecimal.
                    decimal dCashIn = Convert.ToDecimal(objCashAmt != System.DBNull.Value ? objCashAmt : 0);

                    object objCashOutAmt = m_Db.ExecuteScalar(CommandType.Text, StrCashOutSql);
                    decimal dCashOut = Convert.ToDecimal(objCashOutAmt != System.DBNull.Value ? objCashOutAmt : 0);
                    object objCaCollectionAmt = m_Db.ExecuteScalar(CommandType.Text, StrCashCollectionSql);
                    decimal dCashCollection = Convert.ToDecimal(objCaCollectionAmt != System.DBNull.Value ? objCaCollectionAmt : 0);


                    object objCId = m_Db.ExecuteScalar(CommandType.Text, StrMaxIdSql);
                    int iCashId = Convert.ToInt32(objCId != System.DBNull.Value ? objCId : 0);

                    // Worked example: an opening balance of 1000, plus 200 in, minus 50 out, minus
                    // 100 collected, gives 1050. This figure is stored as mOpeningCashBal.
                    decimal dCashInDrawer = dTempOpenBal + dCashIn - dCashOut-dCashCollection;


                   

                    // The transaction starts only after all the reads, so those queries run
                    // outside it and do not lock what they read.
                    trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
                    // The counter and user columns take objDayIn.CountNo and objDayIn.UserId, not
                    // the iCounterId and iUserId parameters. A LocationId of 0 falls back to the
                    // company's location. Created and modified dates both get the current time,
                    // and the sync date and status get 0.
                    sSqlStr = string.Format(@"Insert into tCore_EOD_{12}(iVoucherRefNo,iStartDate,
                    iStartTime,iCounterId,iUserId,mOpeningCashBal,iOpeningTransactionId,iFirstCashInId,bDayOut,
                    iLocationId, bEditedFrom, iCreatedDate, iModifiedDate, iSyncReceivedDate, iEditingLocation, iStatus)
                    values(@VoucherRefNo,{1},{2},{3},{4},{5},{6},{7},{8},
                    case when {9}<>0 then {9} else (select iLocationId from mCore_Company With (ReadUncommitted)) end,{10},{11},{11},0,
                    case when {9}<>0 then {9} else (select iLocationId from mCore_Company With (ReadUncommitted)) end,0) select @@IDENTITY ",

                        objDayIn.VoucherRefNo, objDayIn.StartDate, objDayIn.StartTime, objDayIn.CountNo,
                        objDayIn.UserId, dCashInDrawer, objDayIn.TransactionId, iCashId, iModuleId, objDayIn.LocationId,0,new FDateTime().NowLong(m_objCalType),FConvert.GetYearId(iComapnyId));

                    DbCommand cmdInsert = m_Db.GetSqlStringCommand(sSqlStr);
                    // The voucher reference is bound as a parameter, not formatted into the SQL,
                    // and a null one is stored as DBNull.
                    m_Db.AddInParameter(cmdInsert, "@VoucherRefNo", DbType.String, (object)objDayIn.VoucherRefNo ?? DBNull.Value);
                    // The trailing select @@IDENTITY makes ExecuteScalar return the new iEODId.
                    int iEODId = Convert.ToInt32(m_Db.ExecuteScalar(cmdInsert, trans));

                    if (iEODId > 0)
                    {
                        // Packs the location into the high 32 bits and the EOD id into the low 32.
                        // For example, id 17 at location 5 gives 5 * 4294967296 + 17 =
                        // 21474836497. The queries that read transaction ids unpack values with
                        // the same layout.
                        sSqlStr = string.Format(@"update tCore_EOD_{0} set  iEodTransactionId = ({1} & 0x00000000ffffffff) | cast(({2} * 4294967296) as bigint)
                        where iEODId =  {1}",FConvert.GetYearId(iComapnyId), iEODId, iLocationId);
                        m_Db.ExecuteNonQuery(trans, CommandType.Text, sSqlStr);

                        if (objDayIn.CurrencyDetails != null)
                        {
                            // Denominations are saved in the same transaction with bDayIn false,
                            // so they are stored with bDayIn 0. A failure that sets strErrorMsg
                            // rolls back the EOD row as well and returns -1.
                            if (SaveDenomination(ref trans, objDayIn.CurrencyDetails, iEODId, false, ref iErrorNo, ref strErrorMsg, iComapnyId))
                            {
                                trans.Commit();
                            }
                            else if (strErrorMsg != string.Empty)
                            {
                                trans.Rollback();
                                iEODId = -1;
                            }
                        }
                        else
                        {
                            trans.Commit();
                        }

                        return iEODId;
                    }
                    else
                    {
                        // An identity of 0 or less means the insert gave no usable id, so nothing
                        // is kept.
                        trans.Rollback();
                        return -1;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and its message is returned through strErrorMsg. The
                    // catch does not roll back; the finally block disposes the transaction.
                    FConvert.LogFile("EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", System.DateTime.Now, ex.Message, "SaveDayIn"));
                    strErrorMsg = ex.Message;
                    return -1;
                }
                finally
                {
                    if (conn != null)
                    {
                        if (conn.State == ConnectionState.Open)
                        {
                            // The transaction is disposed only while the connection is still open,
                            // before the connection is closed.
                            if (trans != null)
                            {
                                trans.Dispose();
                            }
                            conn.Close();
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Builds the figures shown before a day-in. It returns null and sets strErrorMsg on any
        /// error. In user-wise mode the status and balance lookups filter by user, otherwise by
        /// counter.
        /// </summary>
        public DayInStruct GetOpeningBalAndVoucher(bool bUserWise, int iUserId, int iCounterId, int iOutletId, int iCompanyId, int iLocationId, ref string strErrorMsg)
        {
            m_Db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
            using (DbConnection conn = m_Db.CreateConnection())
            {
                try
                {
                    DayInStruct objDayInStruct = new DayInStruct();
                    conn.Open();


                    string strId = bUserWise ? "iUserId" : "iCounterId";
                    // Next voucher number is the highest existing number plus 1. For example, 41
                    // gives 42. An empty table gives a null maximum, which the Case turns into 1.
                    string sMaxVoucherNoSql = string.Format(@"Declare @iVoucherRefNo int
                                                          Select @iVoucherRefNo=Max(ISNULL(iVoucherRefNo,0))+1 from tCore_EOD_{0} with (readUncommitted) 
                                                          Select Case when isnull(@iVoucherRefNo,0)=0 then 1 else isnull(@iVoucherRefNo,0) end  as VoucherNo",FConvert.GetYearId(iCompanyId));
                    object maxVouhcerNo = m_Db.ExecuteScalar(CommandType.Text, sMaxVoucherNoSql);
                    objDayInStruct.VoucherRefNo = Convert.ToString(maxVouhcerNo != DBNull.Value ? maxVouhcerNo : 0);

                     
                    // Highest transaction id whose high 32 bits equal this location. SaveDayIn
                    // stores it as iOpeningTransactionId, and the sales queries count only
                    // transactions above it. With no match, the DBNull becomes 0.
                    string sOpeningTransIdSql = string.Format(@"select Max(iTransactionId) OpeningTransId  from tCore_Data_{0}  where (iTransactionId & 0xFFFFFFFF00000000)/4294967296 = {1}",FConvert.GetYearId(iCompanyId),iLocationId);
                    object objTransId = m_Db.ExecuteScalar(CommandType.Text, sOpeningTransIdSql);
                    objDayInStruct.TransactionId = Convert.ToInt64(objTransId != DBNull.Value ? objTransId : 0);

                    #region Get First Sales Int Id
                    // Returns the first row's iEODId, or 0 when the EOD table is empty. It is used
                    // only as a test for whether any day has ever been opened.
                    string sSqlStr = string.Format(@"Select iSNULL(iEODId,0) from tCore_EOD_{0} with (readUncommitted)",FConvert.GetYearId(iCompanyId));
                    object objEODCount = null;
                    int iCount = Convert.ToInt32(m_Db.ExecuteScalar(CommandType.Text, sSqlStr));

                    if (iCount > 0)
                    {
                        sSqlStr = string.Format(@"Select iSNULL(iEODId,0) from tCore_EOD_{0} with (readUncommitted) where iCounterId={1}",FConvert.GetYearId(iCompanyId), iCounterId);
                        objEODCount = m_Db.ExecuteScalar(CommandType.Text, sSqlStr);

                        // This counter has never had a day. The start is set one below its
                        // earliest cash movement so that the later "iId >" filters include that
                        // movement. For example, 120 becomes 119. With no movements, 0 becomes -1.
                        if (objEODCount == null || Convert.ToInt32(objEODCount) == 0)
                        {

                            sSqlStr = string.Format(@"Select IsNull(Min(iId),0) as FirstCashInId from mPos_CashInOut 
                                                                  Where (iFCounterId = {0} and iType in (1,2,3) ) or (iType=1 and iTCounterId={0})", iCounterId);
                            objEODCount = m_Db.ExecuteScalar(CommandType.Text, sSqlStr);
                            objDayInStruct.FirstCashInId = Convert.ToInt32(objEODCount) - 1;

                        }
                        else
                        {

                            // The counter has days already, so the start is the highest
                            // iLastCashInId that SaveDayOut wrote on a closed day for this user or
                            // counter. The result is 0 when none is closed.
                            sSqlStr = string.Format(@"Select isnull(max(iLastCashInId),0) from tCore_EOD_{0} with (readUncommitted) where  bDayOut=1 and {1}={2}",FConvert.GetYearId(iCompanyId), strId, bUserWise ? iUserId : iCounterId);
                            objEODCount = m_Db.ExecuteScalar(CommandType.Text, sSqlStr);
                            objDayInStruct.FirstCashInId = Convert.ToInt32(objEODCount);
                        }
                    }
                    else if (iCount <= 0 || Convert.ToInt32(objDayInStruct.FirstCashInId) <= 0)
                    {
                        string sSqlCashId;

                        // Counter-wise, types 2 and 3 sent from the counter and type 1 received by
                        // it match. User-wise, types 1 to 3 by the user match.
                        if (!bUserWise)
                        {
                            sSqlCashId = string.Format(@"Select IsNull(Max(iId),0) as FirstCashInId from mPos_CashInOut 
                                                                  Where (iFCounterId = {0} and iType in (2,3) ) or (iType=1 and iTCounterId={0})", iCounterId);
                        }
                        else
                        {
                            sSqlCashId = string.Format(@"Select IsNull(Max(iId),0) as FirstCashInId from mPos_CashInOut 
                                                                  Where (iUserId = {0} and iType in (1,2,3) )", iUserId);
                        }                        

                        object objCashId = m_Db.ExecuteScalar(CommandType.Text, sSqlCashId);
                        objDayInStruct.FirstCashInId = Convert.ToInt32(objCashId);
                    }

                    #endregion

                    string sDayOutStatusSql = string.Empty;

                    // Latest bDayOut for this user or counter, or 1 when there is no row, so
                    // DayOut 1 means the last day is closed or none exists.
                    sDayOutStatusSql = string.Format(@"  if not exists (Select Top 1 bDayOut  as bDayOut From tCore_EOD_{2} with (readUncommitted)  Where {0}={1} Order by iEODId desc)
	                Select 1 as bDayOut
	                else
	                Select Top 1 bDayOut  as bDayOut From tCore_EOD_{2} with (readUncommitted)  Where {0}={1} Order by iEODId desc ", strId, bUserWise ? iUserId : iCounterId, FConvert.GetYearId(iCompanyId));

                    object objDayOutStatus = m_Db.ExecuteScalar(CommandType.Text, sDayOutStatusSql);
                    objDayInStruct.DayOut = Convert.ToInt16(objDayOutStatus != DBNull.Value ? objDayOutStatus : 1);
                    string sSqlClosingBal = string.Empty;
                    string sSqlCashInDrawer = string.Empty;
                    // With an open day, ClosingCashBal holds that day's opening balance. With a
                    // closed day, it holds that day's closing balance. Cash in drawer comes from
                    // the same row in both cases.
                    if (!Convert.ToBoolean(objDayInStruct.DayOut))
                    {
                        sSqlClosingBal = string.Format(@"Select Top 1 isnull(mOpeningCashBal,0) as ClosingCashBalance from tCore_EOD_{0} with (readUncommitted) 
                                                                   Where bDayOut=0 and {1}={2} order by iEODId desc",FConvert.GetYearId(iCompanyId), strId, bUserWise ? iUserId : iCounterId);
                        sSqlCashInDrawer = string.Format(@"Select Top 1 isnull(mCashInDrawer,0) as CashInDrawer from tCore_EOD_{0} with (readUncommitted) 
                                                                   Where bDayOut=0 and {1}={2} order by iEODId desc",FConvert.GetYearId(iCompanyId), strId, bUserWise ? iUserId : iCounterId);
                    }
                    else
                    {
                        sSqlClosingBal = string.Format(@"Select Top 1 isnull(mClosingCashBalance,0) as ClosingCashBalance from tCore_EOD_{0} with (readUncommitted)
                                                                   Where bDayOut=1 and {1}={2} order by iEODId desc",FConvert.GetYearId(iCompanyId), strId, bUserWise ? iUserId : iCounterId);
                        sSqlCashInDrawer = string.Format(@"Select Top 1 isnull(mCashInDrawer,0) as CashInDrawer from tCore_EOD_{0} with (readUncommitted)
                                                                   Where bDayOut=1 and {1}={2} order by iEODId desc",FConvert.GetYearId(iCompanyId), strId, bUserWise ? iUserId : iCounterId);
                    }

                    object objCashBal = m_Db.ExecuteScalar(CommandType.Text, sSqlClosingBal);
                    object objCashInDrawer = m_Db.ExecuteScalar(CommandType.Text, sSqlCashInDrawer);
                    // A missing row makes ExecuteScalar return null, which Convert.ToDecimal turns
                    // into 0. The DBNull check covers a null column.
                    objDayInStruct.ClosingCashBal = Convert.ToDecimal(objCashBal != DBNull.Value ? objCashBal : 0);
                    objDayInStruct.CashInDrawer = Convert.ToDecimal(objCashInDrawer != DBNull.Value ? objCashInDrawer : 0);
                    string StrSql = string.Empty;
                    string StrCashOutSql = string.Empty;

                    string StrCashCollectionSql = string.Empty;
                   


                    string sId = string.Empty;


                    if (bUserWise)
                    {
                        sId = string.Format("and iUserId={0}", iUserId);
                    }
                    else
                    {
                        sId = "";
                    }



                    // These are the same three sums that SaveDayIn runs, bounded by the
                    // FirstCashInId worked out above. They start from 0 when the EOD table is
                    // empty.
                    StrSql = string.Format(@"select isnull(sum( Body.mAmount*Body.mExchangeRate),0) CashIn  
                                        from mPos_CashInOut  with (readUncommitted)         
                                        inner join mPos_CashInOutBody Body with (readUncommitted) on mPos_CashInOut.iId=Body.iCashInOutId         
                                        where  iTCounterId={0} {1} and iId >{2}", iCounterId, sId, iCount == 0 ? 0 : objDayInStruct.FirstCashInId);

                    StrCashOutSql = string.Format(@"select isnull(sum(Body.mAmount*Body.mExchangeRate),0) Cashout  
                                        from mPos_CashInOut   with (readUncommitted)                   
                                        inner join mPos_CashInOutBody Body with (readUncommitted) on mPos_CashInOut.iId=Body.iCashInOutId
                                        where  iFCounterId={0} {1} and  iType in (1,2) and iId >{2}", iCounterId, sId, iCount == 0 ? 0 : objDayInStruct.FirstCashInId);

                    StrCashCollectionSql = string.Format(@"select isnull(sum(Body.mAmount*Body.mExchangeRate),0) CashCollection
                                        from mPos_CashInOut  with (readUncommitted)                   
                                        inner join mPos_CashInOutBody Body with (readUncommitted) on mPos_CashInOut.iId=Body.iCashInOutId
                                        where iFCounterId={0} {1} and  iType=3 and iId >{2}", iCounterId, sId, iCount == 0 ? 0 : objDayInStruct.FirstCashInId);

                    List<DenominationStruct> lstStruct = GetCurrencyDetails(iCompanyId,iOutletId);
                    // A null list leaves CurrencyDetails unset, and SaveDayIn then skips saving
                    // denominations.
                    if (lstStruct != null)
                    {
                        objDayInStruct.CurrencyDetails = lstStruct.ToArray();
                    }


                    object objCashAmt = m_Db.ExecuteScalar(CommandType.Text, StrSql);
                    objDayInStruct.CashIn = Convert.ToDecimal(objCashAmt != DBNull.Value ? objCashAmt : 0);

                    object objCashOutAmt = m_Db.ExecuteScalar(CommandType.Text, StrCashOutSql);
                    objDayInStruct.CashOut = Convert.ToDecimal(objCashOutAmt != DBNull.Value ? objCashOutAmt : 0);

                    object objCashCollection = m_Db.ExecuteScalar(CommandType.Text,StrCashCollectionSql);
                    objDayInStruct.CashCollection = Convert.ToDecimal(objCashCollection != DBNull.Value ? objCashCollection : 0);

                    #region Get Counter Name
                    string StrCounterCodeSql = string.Empty;
                    // The counter's sCode is returned as CounterName. It stays empty when the
                    // counter id has no row.
                    StrCounterCodeSql = string.Format(@"select sCode from mPos_Counter with (readUncommitted)  where iMasterId={0}", iCounterId);
                    IDataReader reader = m_Db.ExecuteReader(CommandType.Text, StrCounterCodeSql);
                    objDayInStruct.CounterName = string.Empty;

                    while (reader.Read())
                    {
                        objDayInStruct.CounterName = Convert.ToString(reader["sCode"]);
                    }

                    reader.Close();
                    reader.Dispose();
                    #endregion

                    return objDayInStruct;
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", System.DateTime.Now, ex.Message, "GetOpeningBalAndVoucher"));

                    strErrorMsg = ex.Message;
                    return null;
                }
                finally
                {
                    if (conn != null)
                    {
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                    }                    
                }
            }
        }

       

        /// <summary>
        /// Closes the day recorded under objDayEnd.EODId. It returns true only when the update and
        /// every attempted save succeed with an empty strErrorMsg. The caller must pass strErrorMsg
        /// as string.Empty, because any other value makes the method roll back.
        /// </summary>
        public bool SaveDayOut(EOD objDayEnd, bool bUserWise, int iUserId, int iCounterId, ref string strErrorMsg, ref int iErrorNo,int iComapnyId)
        {
            m_Db = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iComapnyId);
            DbTransaction trans = null;
            using (DbConnection conn = m_Db.CreateConnection())
            {
                try
                {
                    string StrId = string.Empty;
                    StrId = bUserWise ? "iUserId" : "iCounterId";

                    conn.Open();

                    // Unlike SaveDayIn, this transaction uses ReadCommitted, and every save helper
                    // below joins it through ref trans.
                    trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                    // @LastCashInId is the highest movement id in mPos_CashInOut over all counters
                    // and users. It falls back to the open rows' iLastCashInId only when that
                    // table is empty. Actual amounts are derived: mCashActAmt is the closing
                    // balance, and coupons are net of returns, so 500 sold less 50 returned gives
                    // 450.
                    string sSqlStr = string.Format(@"
                    declare @LastTransactionId bigint
                    declare @LastCashInId int        
                    if ('{24}'='iCounterId')
                    Begin
	               if exists (select iId from mPos_CashInOut with (readUncommitted) )
                    Select @LastCashInId=IsNull(Max(iId),0) from mPos_CashInOut  with (readUncommitted) 
                    --Where (iFCounterId = {23} and iType in (2,3) ) or (iType=1 and iTCounterId={23})
                   else 	
                    begin
                    select @LastCashInId= isnull(max(iLastCashInId),0) from tCore_EOD_{25} with (readUncommitted)   where bDayOut=0 and {24}={23}                                            
                    end
                   end
                    if ('{24}'='iUserId')
                    begin
                        if exists (select iId from mPos_CashInOut with (readUncommitted) )
                        Select @LastCashInId=IsNull(Max(iId),0) from mPos_CashInOut with (readUncommitted) 
                        -- Where (iUserId = {23} and iType in (1,2,3) )
                        else
                            begin
                            select @LastCashInId= isnull(max(iLastCashInId),0) from tCore_EOD_{25} with (readUncommitted)   where bDayOut=0 and {24}={23}                            
                            end
                    end                  
   
                    Update  tCore_EOD_{25} 
                            Set mCashInDrawer={0},mGiftVoucherAmt={1},mCardAmt={2},mCouponAmt={3},mChequeAmt={4},
                                mCashSales={5},mCouponSales={6},mVoucherSales={7},mCreditSales={8},mCardSales={9},
                                mCashSalesReturn={10},mCouponSalesReturn={11},mCreditSalesReturn={12},mCashIn={13},
                                mCashOut={14},mRoundOffAmt={15},mClosingCashBalance={16},mDifferenceInCash={17},
                                bConfirmCashBalance={18},iClosingTransactionId={26},bDayOut={19},iEndDate={20},
                                iEndTime={21},iLastCashInId=@LastCashInId,mCashCollection={27},mCashActAmt={28},
                                mCouponActAmt={29},mCardActAmt={30},mGiftVoucherActAmt={31},mChequeActAmt={32},
                                mDisVoucherAmt={33},iModifiedDate = {34},
                                bEditedFrom= case when iLocationId={35} then 0 else 1 end,
                                iEditingLocation=case when {35}<>0 then {35} else (select iLocationId from mCore_Company With (ReadUncommitted)) end,
                                mCreditNoteIssue = {36},mCreditCardAmt = {37},mDebitCardAmt = {38},mTotalDiscount = {39},
                                mTotalQtySold = {40},mPointsRedeem = {41},mHomeDelivery = {42},mTakeAway = {43}, 
                                mComplimentaryValue={44},mVoidValue ={45},iSalesReturnCount ={46},iTotalNoOfInvoice = {47}
                    Where iEODId={22} ", objDayEnd.CashInDrawer, objDayEnd.GiftVoucherAmount, objDayEnd.CardAmount, objDayEnd.CuponAmount,
                                         objDayEnd.CheqAmount, objDayEnd.CashSales, objDayEnd.CuponSales, objDayEnd.VoucherSales, objDayEnd.CreditSales,
                                         objDayEnd.CardSales, objDayEnd.CashSalesReturn, objDayEnd.CuponSalesReturn, objDayEnd.CreditSalesReturn, objDayEnd.CashIn, objDayEnd.CashOut,
                                        objDayEnd.RoundOfAmount, objDayEnd.CloseCashBal, objDayEnd.DiffCashBal, objDayEnd.ConfmCashBal ? 1 : 0,
                                        objDayEnd.DayOut ? 1 : 0, objDayEnd.EndDate, objDayEnd.EndTime, objDayEnd.EODId, bUserWise ? iUserId : iCounterId,StrId,FConvert.GetYearId(iComapnyId),objDayEnd.ClosingTransId,objDayEnd.CashCollection,objDayEnd.CloseCashBal,
                                        objDayEnd.CuponSales-objDayEnd.CuponSalesReturn,objDayEnd.CardSales,objDayEnd.GiftVoucherAmount,objDayEnd.CheqAmount,objDayEnd.DiscVoucherBal,new FDateTime().NowLong(m_objCalType),objDayEnd.LocationId,
                                        objDayEnd.CreditNoteIssue,objDayEnd.CreditCardAmt,objDayEnd.DebitCardAmt,objDayEnd.TotalDiscount,objDayEnd.TotalQtySold,objDayEnd.PointsRedemption,
                                        objDayEnd.HomeDelivery,objDayEnd.TakeAway,objDayEnd.CompItemVal,objDayEnd.VoidItemVal,objDayEnd.SalesReturnCount,objDayEnd.TotalNoOfInvoice
                                        );

                    // ExecuteNonQuery returns the affected-row count, so an update that matches no
                    // EODId gives 0 and still passes the check below.
                    short retUpdEOD = Convert.ToInt16(m_Db.ExecuteNonQuery(trans, CommandType.Text, sSqlStr));

                    bool b = false;

                    #region "Day Out"
                    if (retUpdEOD > -1)
                    {
                        b = true;
                        if (objDayEnd.lstSummary != null && objDayEnd.lstSummary.Count > 0)
                        {
                            // A false result from the card summary save leaves b true. A failure
                            // there stops the day-out only by setting strErrorMsg.
                            if (SaveCardWiseDiffAmt(objDayEnd.lstSummary.ToArray(), objDayEnd.EODId, 
                                                    ref trans, ref iErrorNo, ref strErrorMsg,iComapnyId))
                            {
                                b = true;
                            }
                        }

                        if (objDayEnd.StockEntry != null)
                        {
                            // Each later save runs only while strErrorMsg is empty, and each
                            // overwrites b, so the first failure skips the rest.
                            if (objDayEnd.StockEntry.Count() > 0 && strErrorMsg == string.Empty)
                            {
                                b = SaveStockEnty(ref trans, objDayEnd.StockEntry.ToList(), objDayEnd.EODId, iComapnyId, ref iErrorNo, ref strErrorMsg);
                            }
                        }
                        if (objDayEnd.WastageEntry != null)
                        {
                            if (objDayEnd.WastageEntry.Count() > 0 && strErrorMsg == string.Empty)
                            {
                                b = SaveWastageEnty(ref trans, objDayEnd.WastageEntry.ToList(), objDayEnd.EODId, iComapnyId, ref iErrorNo, ref strErrorMsg);
                            }
                        }
                        if (objDayEnd.CurrencyDetails != null)
                        {
                            if (objDayEnd.CurrencyDetails.Count() > 0 && strErrorMsg == string.Empty)
                            {
                                // Day-out denominations are passed bDayIn true, so they are stored
                                // with bDayIn 1, while day-in ones get 0.
                                b = SaveDenomination(ref trans, objDayEnd.CurrencyDetails, objDayEnd.EODId, true, ref iErrorNo, ref strErrorMsg, iComapnyId);
                            }
                        }
                        // Any message from the helpers forces a rollback, even when b came back
                        // true.
                        if (strErrorMsg != string.Empty)
                        {
                            b = false;
                        }
                        if (b)
                        {
                            // Commit comes before posting, so PostingType and PostConsolidateData
                            // run outside the transaction and their failure cannot undo the
                            // day-out.
                            trans.Commit();
                            if (PostingType(iComapnyId, iCounterId))
                            {
                                PostConsolidateData(iComapnyId, objDayEnd.TransactionId, objDayEnd.ClosingTransId, iUserId);
                            }
                        }
                        else
                        {
                            trans.Rollback();
                        }
                        conn.Close();
                        return b;
                    }
                    else
                    {
                        // A negative count from the update rolls back and skips every detail save.
                        trans.Rollback();
                        return false;
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},",System.DateTime.Now,ex.Message,"SaveDayOut"));

                    strErrorMsg = ex.Message;

                    // The rollback is skipped when trans is null or has no Connection, as with a
                    // transaction that has already been committed or rolled back.
                    if (trans != null && trans.Connection != null)
                    {
                        trans.Rollback();
                    }
                    return false;
                }
                finally
                {
                    // The connection is already closed after a normal return, so in that case this
                    // block neither disposes the transaction nor closes anything.
                    if (conn != null)
                    {
                        if (conn.State == ConnectionState.Open)
                        {
                            if (trans != null)
                            {
                                trans.Dispose();
                            }
                            conn.Close();
                        }
                    }

                }
             }
        }
    }

    #endregion
}
