/*
 * Builds SQL text for end-of-day counter reports, saves end-of-day stock, wastage, currency and
 * denomination rows, and reads day-in and day-out state from the tCore_EOD table. Table names
 * carry a year suffix, taken either from a passed year id or from FConvert.GetYearId(iCompanyId).
 * The save methods store the company database in the shared m_Db field and open a local
 * connection, but run every insert through the caller's dbTrans, so commit and rollback belong to
 * the caller. The status readers log failures to EODLog.txt and return null. The two query
 * builders log their text to EOD.txt and return it without running it.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Transactions.BL;
using Focus.Common.DataStructs;
using Focus.Common;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;

#endregion

namespace Focus.CoreTransaction.BL
{
    public partial class DayInDayOut : IDayInDayOut
    {
        /// <summary>
        /// Returns SQL that counts distinct sales-return headers; it does not run the query. {0} is
        /// the year suffix, and {2} is the voucher type, used both as the tCore_Data{2} table
        /// suffix and as the filter. The column named by strOutlet ({9}) must equal iOutletId, and
        /// tag 1101 must hold the counter id. strUserIdCond is pasted raw right after the
        /// transaction bound, so it must be empty or begin with a connective such as "and".
        /// </summary>
        private string GetSalesReturnInvCount(int iYearId, int iCashActId, int iVoucherType, int iOutletId, int iCounterId, long iDayInTransId, int iLocationId, int iUserId, string strUserIdCond, string strOutlet, int iPaymentType)
        {
            try
            {
                // The cast keeps the upper 32 bits of iTransactionId and compares them with
                // iLocationId. For example, 0x0000000500000010 masked and divided by 4294967296
                // (2^32) gives 5. Only transactions numbered above iDayInTransId are counted.
                string strReturnQry = string.Format(
                @" Select    IsNull(Count(Distinct  tCore_Header_{0}.iHeaderId),0) iHeaderid
                                                               From     tCore_Data_{0}  join 
                                                                        tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                                                        tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId join 
                                                                        tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId
                                                               Where    iTransactionId > {6} {5} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {8} and 
                                                                        {9} ={3} and iVoucherType = {2}  and tCore_Data_Tags_{0}.iTagId = 1101 
                                                                        and tCore_Data_Tags_{0}.iTagValue = {4} and bUpdateFA = 1 ",
                                                                        iYearId, iCashActId, iVoucherType, iOutletId, iCounterId, strUserIdCond, iDayInTransId, iPaymentType, iLocationId, strOutlet);
                // Logs the full query text, with a timestamp, to EOD.txt so the exact SQL can be
                // checked later.
                FConvert.LogFile(@"EOD.txt", string.Format("Method : {1} Preference Starts at {0} Query: {2}",
                       DateTime.Now, "GetSalesReturnInvCount", strReturnQry));
                return strReturnQry;
            }
            catch (System.Exception)
            {
                // Callers get null rather than an exception, so they must check for null before
                // running the text.
                return null;
            }
        }
        /// <summary>
        /// Returns SQL with two result sets joined by UNION ALL, each giving per-currency totals
        /// (sCode, iCurrencyId, amt). The first sums mFXAmount1 over rows whose iCode is in
        /// strAccId and where the strAmount1 expression is negative. The second sums mFxAmount2
        /// over rows whose iBookNo is in strAccId and where strAmount2 is negative. Abs(Sum())
        /// makes both totals positive. strAccId is a comma-separated id list placed inside IN (). A
        /// null objVoucherDetails throws and yields null.
        /// </summary>
        private string GetStringforMultipleCurrencyAmt(int iCompanyId, string strAccId, VoucherDetails objVoucherDetails, int iOutletId, int iCounterId, string strUserIdCond, long lOpeningTransId, int iPaymentType, int iPosVoucher, int iLocationId, string strAmount1, string strAmount2, string strEnableLocalCurrency, string strOutlet, int iVoucher)
        {
            try
            {
                // Both halves keep only bills whose sBillReferenceNo starts with the sAbbr of the
                // voucher type matching iPosVoucher. The FX table is left-joined, so rows without
                // FX data still match. Argument {7} is the literal 1 and {12} is an empty string,
                // so the payment-type filter is always iPaymentType=1 and no extra join text is
                // added.
                string strReturnQry = string.Format
                (@"
                                         Select    mCore_Currency.sCode,tCore_Data_{0}.iCurrencyId,IsNull(Abs(Sum(mFXAmount1)),0) amt 
                                         From      tCore_Data_{0}  join 
                                                   tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                                   tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                                   {12} join 
                                                   tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId join 
                                                   tCore_HeaderData{2}_{0} with (readUncommitted) on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId
                                                   left join tCore_Data_FX_{0}  on tCore_Data_FX_{0}.iBodyId = tCore_Data_{0}.iBodyId join 
                                                   mCore_Currency with (readUncommitted) on mCore_Currency.iCurrencyId=tCore_Data_{0}.iCurrencyId
                                         Where     iCode in ({1})  and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {9} and 
                                                   {13} ={3} and tCore_Data{2}_{0}.iPaymentType={7} and iVoucherType in ({2}) and tCore_Data_Tags_{0}.iTagId = 1101 and 
                                                   tCore_Data_Tags_{0}.iTagValue = {4} {5} and bUpdateFA = 1  and  {10}<0 and 
                                                   sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{0} WHERE iVoucherType*0xff00 = {8}*0xff00  )+'%'
                                         Group By  tCore_Data_{0}.iCurrencyId, mCore_Currency.sCode
                                         Union All
                                         Select     mCore_Currency.sCode,mCore_Currency.iCurrencyId,isnull(abs(sum(mFxAmount2)),0) amt from tCore_Data_{0} join 
                                                   tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                                   tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                                   {12} join 
                                                   tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId
                                                   left join tCore_Data_FX_{0}  on tCore_Data_FX_{0}.iBodyId = tCore_Data_{0}.iBodyId join 
                                                   tCore_HeaderData{2}_{0} with (readUncommitted) on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId  join
                                                   mCore_Currency with (readUncommitted) on mCore_Currency.iCurrencyId=tCore_Data_{0}.iCurrencyId                         
                                         Where     iBookNo in ({1}) and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {9} and 
                                                   {13} ={3} and tCore_Data{2}_{0}.iPaymentType={7} and iVoucherType in ({2}) and 
                                                   tCore_Data_Tags_{0}.iTagId = 1101 and tCore_Data_Tags_{0}.iTagValue = {4} {5} and bUpdateFA = 1  and  {11}<0 and 
                                                   sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{0} WHERE iVoucherType*0xff00 = {8}*0xff00  )+'%'
                                         Group By  mCore_Currency.iCurrencyId, mCore_Currency.sCode
                                        ",
                                        FConvert.GetYearId(iCompanyId), strAccId, objVoucherDetails.VoucherType, iOutletId, iCounterId, strUserIdCond, lOpeningTransId, 1, iPosVoucher, iLocationId, strAmount1, strAmount2, "", strOutlet);
                // Logs the generated SQL with a timestamp to EOD.txt, the same way as the
                // sales-return builder.
                FConvert.LogFile(@"EOD.txt", string.Format("Method : {1} Preference Starts at {0} Query: {2}",
                     DateTime.Now, "GetStringforMultipleCurrencyAmt", strReturnQry));
                return strReturnQry;
            }
            catch (System.Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Inserts stock lines into tCore_EODProductDetail for the given iEODId inside the caller's
        /// transaction, numbering iRowId from 1. It returns true when the last insert's result is
        /// greater than -1. If no insert runs, result stays 0 and the method also returns true.
        /// </summary>
        public bool SaveStockEnty(ref DbTransaction dbTrans, List<StockEntryStruct> lstStockEntry, int iEODId, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            // m_Db is a shared field that every method here resets, so it always points at the
            // database of the company being processed.
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId);


            using (DbConnection sqlConn = m_Db.CreateConnection())
            {
                try
                {
                    int result = 0;
                    sqlConn.Open();
                    int rowid = 0;
                    // rowid = count + 1 gives 1-based row numbers: the entry at index 0 is saved
                    // with iRowId 1.
                    for (int count = 0; count < lstStockEntry.Count - 1; count++)
                    {
                        string Busqry = string.Format(@"insert into tCore_EODProductDetail_{5}(iEODId,iProductId,
                    fQuantity,iUnitId,iRowId)values({0},{1},{2},{3},{4}) ",
                                                                       iEODId, lstStockEntry[count].ProductId, lstStockEntry[count].Quntity, lstStockEntry[count].UnitId, rowid = count + 1, FConvert.GetYearId(iCompanyId));

                        // The command runs on dbTrans, not on sqlConn, so these rows commit or
                        // roll back with the rest of the caller's end-of-day save.
                        result = Convert.ToInt32(m_Db.ExecuteNonQuery(dbTrans, CommandType.Text, Busqry));


                    }
                    sqlConn.Close();

                    // Only the result of the final insert is tested. Earlier inserts that fail
                    // throw, and those throws are handled by the catch below.
                    if (result > -1)
                        return true;
                    return false;

                }
                catch (Exception ex)
                {
                    // A null list or a failed insert lands here. The caller gets -1 and the
                    // message through the ref parameters, and the error is logged to EODLog.txt.
                    iErrorNo = -1;
                    strErrorMsg = ex.Message;
                    FConvert.LogFile(@"EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now, ex.Message, "SaveStockEnty"));
                    return false;
                }
                finally
                {
                    // Makes sure the local connection is closed on both the success path and the
                    // failure path.
                    if (sqlConn != null && sqlConn.State == ConnectionState.Open) sqlConn.Close();
                }
            }
        }
        /// <summary>
        /// Saves wastage lines into tCore_EODWastage the same way as SaveStockEnty. It stores both
        /// fQuantity and the wasted fWQuantity, with a 1-based iRowId, on the caller's transaction.
        /// </summary>
        public bool SaveWastageEnty(ref DbTransaction dbTrans, List<WastageEntryStruct> lstWastageEntry, int iEODId, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId);


            using (DbConnection sqlConn = m_Db.CreateConnection())
            {
                try
                {
                    int result = 0;
                    sqlConn.Open();
                    int rowid = 0;
                    for (int count = 0; count < lstWastageEntry.Count - 1; count++)
                    {
                        string Busqry = string.Format(@"insert into tCore_EODWastage_{6}
                                                                     (iEODId,iProductId,fQuantity,fWQuantity,iUnitId,iRowId)
                                                              values({0},{1},{2},{3},{4},{5}) ",
                                                              iEODId, lstWastageEntry[count].ProductId, lstWastageEntry[count].Quantity, lstWastageEntry[count].WQuantity, lstWastageEntry[count].UnitId, rowid = count + 1, FConvert.GetYearId(iCompanyId));

                        // The insert joins dbTrans, so the wastage rows share the fate of the
                        // caller's end-of-day transaction.
                        result = Convert.ToInt32(m_Db.ExecuteNonQuery(dbTrans, CommandType.Text, Busqry));


                    }
                    sqlConn.Close();

                    // As with stock entries, only the last insert's return value decides the
                    // result.
                    if (result > -1)
                        return true;
                    return false;

                }
                catch (Exception ex)
                {
                    // The error is reported through iErrorNo = -1 and strErrorMsg, and logged
                    // under the method name.
                    iErrorNo = -1;
                    strErrorMsg = ex.Message;
                    FConvert.LogFile(@"EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now, ex.Message, "SaveWastageEnty"));
                    return false;
                }
                finally
                {
                    if (sqlConn != null && sqlConn.State == ConnectionState.Open) sqlConn.Close();
                }
            }
        }


        /// <summary>
        /// For each currency entry, writes one tCore_EODCurrency row flagged with bDayIn (1 or 0).
        /// It then writes one tCore_EODDenomination row for each selected denomination, all on
        /// dbTrans. An empty array runs no insert and returns true.
        /// </summary>
        private bool SaveDenomination(ref DbTransaction dbTrans, DenominationStruct[] arrDenomination, int iEODId, bool bDayIn, ref int iErrorNo, ref string strErrorMsg, int iCompanyId)
        {
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId);


            using (DbConnection sqlConn = m_Db.CreateConnection())
            {
                try
                {
                    sqlConn.Open();
                    int result = 0;
                    string Busqry = string.Empty;
                    // A currency id of zero or below is stored as 0. Total becomes mAmount.
                    for (int count = 0; count < arrDenomination.Count(); count++)
                    {
                        // The remark is bound as the @sRemark parameter, not pasted into the text.
                        // A null remark is stored as an empty string.
                        Busqry = string.Format(@"insert into tCore_EODCurrency_{4}(iEODId,iCurrencyId,mAmount,sRemark,bDayIn)values({0},{1},{2},@sRemark,{3})",
                                                                        iEODId, (arrDenomination[count].CurrencyId > 0) ? arrDenomination[count].CurrencyId : 0, arrDenomination[count].Total, (bDayIn) ? 1 : 0, FConvert.GetYearId(iCompanyId));

                        using (DbCommand sqlComnd = m_Db.GetSqlStringCommand(Busqry))
                        {
                            m_Db.AddInParameter(sqlComnd, "@sRemark", DbType.String, arrDenomination[count].Remarks ?? "");
                            result = m_Db.ExecuteNonQuery(sqlComnd, dbTrans);
                        }
                        // Denomination rows are written only when a selection exists. Each one
                        // stores the denomination ID and its count, taken from Tag.
                        if (arrDenomination[count].SelectedDenominations != null && arrDenomination[count].SelectedDenominations.Count() > 0)
                        {
                            foreach (IdNamePair denomination in arrDenomination[count].SelectedDenominations)
                            {
                                Busqry = string.Format(@"insert into tCore_EODDenomination_{3}(iEODId,iDenominationId,iCount)values({0},{1},{2})",
                                                                                        iEODId, denomination.ID, Convert.ToInt32(denomination.Tag), FConvert.GetYearId(iCompanyId));
                                result = m_Db.ExecuteNonQuery(dbTrans, CommandType.Text, Busqry);

                            }
                        }
                    }

                    if (result > -1)
                        return true;
                    return false;

                }
                catch (Exception ex)
                {
                    // Unlike the other save methods, this catch sets only strErrorMsg; iErrorNo
                    // keeps the caller's value.
                    FConvert.LogFile(@"EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now, ex.Message, "SaveDenomination"));
                    strErrorMsg = ex.Message;
                    return false;
                }
                finally
                {
                    if (sqlConn != null && sqlConn.State == ConnectionState.Open) sqlConn.Close();
                }
            }
        }

        /// <summary>
        /// Reports whether an open day exists. It reads the newest tCore_EOD row with bDayOut=0 for
        /// the user (when bUserWise) or for the counter. The result is true if such a row exists,
        /// false if none does, and null on error.
        /// </summary>
        public bool? GetDayInStatus(bool bUserWise, int iUserId, int iCounterId, int iCompanyId)
        {
            bool bDayIn = false;
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader sqlDReader = null;
            try
            {


                // The column and value are chosen together. For example, bUserWise true with
                // iUserId 7 produces "iUserId=7", and false with iCounterId 3 produces
                // "iCounterId=3".
                string strQuery = string.Format("select Top 1 bDayOut from tCore_EOD_{2} with (readUncommitted)  where bDayOut=0 and {0}={1} order by iEODId desc",
                                                (bUserWise) ? "iUserId" : "iCounterId",
                                                (bUserWise) ? iUserId : iCounterId, FConvert.GetYearId(iCompanyId));

                sqlDReader = m_Db.ExecuteReader(CommandType.Text, strQuery);

                while (sqlDReader.Read())
                {
                    // The filter already requires bDayOut=0, so any row read gives true. With no
                    // rows, the loop never runs and false stays.
                    bDayIn = !Convert.ToBoolean(sqlDReader["bDayOut"]);
                }
                sqlDReader.Close();

                sqlDReader.Dispose();

                return bDayIn;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(@"EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now, ex.Message, "GetDayInStatus"));
                ex.ToString();
                // Null signals a failed lookup, which callers can tell apart from "no open day"
                // (false).
                return null;
            }
        }
        /// <summary>
        /// Returns the name of a counter other than iCounterId where this user still has an open
        /// day, meaning bDayOut is 0 or NULL. It returns an empty string when there is none and
        /// null on error.
        /// </summary>
        public string RestrictPosUserToLoginOnAnotherCounter(int iUserId, int iCounterId, int iCompanyId)
        {
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId);

            try
            {
                string strCounterName = string.Empty;

                // TOP 1 has no ORDER BY, so when several other counters are open, any one of their
                // names may come back.
                string strQuery = string.Format(@"Select TOP 1 mPos_Counter.sName From tCore_EOD_{0} with (readUncommitted) Inner Join 
                                                             mPos_Counter with (readUncommitted) on mPos_Counter.iMasterId = tCore_EOD_{0}.iCounterId    
                                                      Where  iUserId = {1} And iCounterId <> {2} And IsNull(bDayOut,0) = 0 ",
                                                FConvert.GetYearId(iCompanyId), iUserId, iCounterId);

                // ExecuteScalar gives null when no row matches, and Convert.ToString turns null
                // into an empty string. So callers test for empty, not null, to mean "not open
                // elsewhere".
                return Convert.ToString(m_Db.ExecuteScalar(CommandType.Text, strQuery));


            }
            catch (Exception ex)
            {
                FConvert.LogFile(@"EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now, ex.Message, "RestrictPosUserToLoginOnAnotherCounter"));
                ex.ToString();
                return null;
            }
        }
        /// <summary>
        /// Returns the bDayOut flag of the newest tCore_EOD row for the chosen user or counter. It
        /// returns false when there are no rows and null on error.
        /// </summary>
        public bool? GetDayEndStatus(bool bUserWise, int iUserId, int iCounterId, int iCompanyId)
        {
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId);
            IDataReader sqlDReader = null;
            try
            {
                bool bDayEnd = false;

                // The choice is the reverse of GetDayInStatus. bUserWise false filters by iUserId,
                // and bUserWise true filters by iCounterId.
                string strQuery = string.Format("select Top 1 bDayOut from tCore_EOD_{2} with (readUncommitted)  where {0}={1} order by iEODId desc",
                                                (!bUserWise) ? "iUserId" : "iCounterId",
                                                (!bUserWise) ? iUserId : iCounterId, FConvert.GetYearId(iCompanyId));

                sqlDReader = m_Db.ExecuteReader(CommandType.Text, strQuery);

                while (sqlDReader.Read())
                {
                    // Rows come ordered by iEODId descending with TOP 1, so only the latest
                    // end-of-day record decides the result.
                    bDayEnd = Convert.ToBoolean(sqlDReader["bDayOut"]);
                }
                sqlDReader.Close();

                sqlDReader.Dispose();

                return bDayEnd;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(@"EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now, ex.Message, "GetDayEndStatus"));
                ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Returns a two-item array: str[0] is "True" or "False", telling whether the counter is
        /// free for this user, and str[1] is a user name. The result is null on error.
        /// </summary>
        public string[] GetUserEODStatus(int iUserId, int iCounterId, int iCompanyId)
        {

            m_Db = DatabaseWrapper.GetDatabase(iCompanyId);

            IDataReader sqlDReader = null;
            try
            {
                string[] str = new string[2];

                bool? bDayEnd = false;
                string strUserName = string.Empty;

                // The batch works in steps. If tCore_EOD is empty, it returns 1 with the calling
                // user's name. If the counter has no rows, it returns 1 with an empty name.
                // Otherwise it takes the counter's newest row. If that row is closed or belongs to
                // iUserId, it returns 1 with an empty name. If not, it returns 0 with the name of
                // the user holding the counter.
                string strQuery = string.Format(@"declare @DayOut varchar(10)=''
                        declare @Count int
                        declare @UserName nvarchar(150)=''
                        select @Count=COUNT(*) from tCore_EOD_{2}  
                        if (@Count<=0)
	                        begin
                                select @UserName=sUserName from mSec_Users with (readUncommitted) where iUserId={0}
		                        select 1 as bDayOut ,@UserName as UserName  
		                        return
	                        end
                        else
	                        begin
		                        set @Count=0
                                declare @UserId int       
		                        select @Count=COUNT(*) from tCore_EOD_{2} with (readUncommitted) where iCounterId={1}	              
		                        IF ( @Count>0)
			                        BEGIN
				                        select Top 1 @UserId=iUserId,@DayOut=bDayOut from tCore_EOD_{2} with (readUncommitted)  where iCounterId={1} order by iEODId desc
				                        if(@DayOut=1 or @UserId={0} )
					                        begin
						                        select 1 as bDayOut,@UserName as UserName                     
					                        end    
				                        else
					                        Begin
                                                select @UserName=sUserName from mSec_Users with (readUncommitted) where iUserId=@UserId
						                        select 0 as bDayOut,@UserName as UserName  
					                        ENd 
			                        END
                        		
		                        ELSE
			                        BEGIN
				                        select 1 as bDayOut,@UserName as UserName                     
			                        END		
	                        end"
                                                , iUserId, iCounterId, FConvert.GetYearId(iCompanyId));

                sqlDReader = m_Db.ExecuteReader(CommandType.Text, strQuery);

                while (sqlDReader.Read())
                {
                    // Example: counter 3's latest row belongs to user 9 and is still open, and
                    // user 5 is asking. The batch returns 0 and user 9's name, so str becomes
                    // ["False", that name].
                    bDayEnd = Convert.ToBoolean(sqlDReader["bDayOut"]);
                    strUserName = Convert.ToString(sqlDReader["UserName"]);
                }
                // bool.ToString gives "True" or "False", so callers must parse str[0] with those
                // exact spellings, not "1" or "0".
                str[0] = bDayEnd.ToString();
                str[1] = strUserName;
                sqlDReader.Close();

                sqlDReader.Dispose();

                return str;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(@"EODLog.txt", string.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now, ex.Message, "GetUserEODStatus"));
                ex.ToString();
                return null;
            }
        }

    }//end class
}//end namespace
