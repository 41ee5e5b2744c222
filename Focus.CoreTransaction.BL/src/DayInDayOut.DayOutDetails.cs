/*
 * Gathers the figures shown when a POS counter or user closes its day. It finds the latest open
 * day-in record, then totals the sales posted since that day's opening transaction.
 * GetDayOutDetails drives the flow: it calls the private helpers in turn and copies their results
 * into one DayInStruct. The sales helpers reset the shared m_Db field for the same company. They
 * count only rows after the opening transaction id whose upper 32 bits equal the location id.
 * Failures are swallowed: helpers return null or zero, and GetDayOutDetails logs and returns null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.BL;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Focus.CoreMasters.BL;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using System.ServiceModel;
using Focus.Transactions.BL;

namespace Focus.CoreTransaction.BL
{
    public partial class DayInDayOut : IDayInDayOut
    {
        #region GetDayOutDetails For Day Out functionality
        /// <summary>
        /// Builds the day-out summary for the open day of a user or counter. Returns null on any
        /// exception, including when no open day-in row exists, so callers must test the result
        /// before use.
        /// </summary>
        public DayInStruct GetDayOutDetails(bool bUserWise, int iUserId, int iCounterId,int iOutletId, int iCompanyId, int iLocationId)
        {
            // Picks which EOD column identifies the open day. The matching id (user or counter) is
            // chosen the same way in the format call below, so both must change together.
            string sColName = bUserWise ? "iUserId" : "iCounterId";

            // Declared outside the try so it is in scope across the separate query steps; it is
            // closed explicitly after its single read.
            IDataReader dr = null;
            // m_Db is a shared field, not a local; the helpers called below reassign it for the
            // same company, so it must be set here before the first query runs.
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            
            try
            {
                DayInStruct dayInOut = null;

                //Opening Balance, VoucherRefNo, EODId, iFirstCashInId,iStartDate
                string query = string.Format("select Top 1 iOpeningTransactionId, mOpeningCashBal,\r\n" +
                "iVoucherRefNo,iEODId,iFirstCashInId,iStartDate,iStartTime " +
                " from tCore_EOD_{2} with (readUncommitted) " +
                " where bDayOut=0 and {0}={1} order by \r\n" +
                "iEODId desc", sColName, bUserWise ? iUserId : iCounterId, FConvert.GetYearId(iCompanyId));


                // The yearly EOD table takes the company's year id as its name suffix; only rows
                // with bDayOut=0, still open, are considered, and the newest by iEODId wins.
                dr = m_Db.ExecuteReader(CommandType.Text, query);

                // TOP 1 means at most one iteration. If no open row exists, dayInOut stays null,
                // and the first member assignment below throws into the catch, which returns null.
                while (dr.Read())
                {
                    dayInOut = new DayInStruct
                    {
                        EODId = Convert.ToInt32(dr["iEODId"]),
                        VoucherRefNo = dr["iVoucherRefNo"].ToString(),
                        OpeningBalance = Convert.ToDecimal(dr["mOpeningCashBal"]),
                        FirstCashInId = Convert.ToInt32(dr["iFirstCashInId"]),
                        TransactionId = Convert.ToInt64(dr["iOpeningTransactionId"]),
                        StartDate = Convert.ToInt32(dr["iStartDate"]),
                        StartTime = Convert.ToInt32(dr["iStartTime"])
                    };
                }
                // The reader is closed before the next ExecuteReader so the following queries do
                // not run while this result set is still open.
                dr.Close();
                dr.Dispose();


                // The counter name is always looked up by iCounterId, even when bUserWise selected
                // the EOD row by user.
                string queryCounterName = string.Format("select sName as CounterName from mPos_Counter with (readUncommitted) where iMasterId={0} ", iCounterId);
                using (IDataReader dR1 = m_Db.ExecuteReader(CommandType.Text, queryCounterName))
                {
                    // If the counter id has no master row, CounterName is simply left unset.
                    while (dR1.Read())
                    {
                        dayInOut.CounterName = Convert.ToString(dR1["CounterName"]);
                    }
                    dR1.Close();
                    dR1.Dispose();
                }



                //Closing Transaction Id
                string queryClosingTransId = string.Format("select Max(iTransactionId) ClosingTransId  \r\n" +
                                             " from tCore_Data_{0}  where (iTransactionId & 0xFFFFFFFF00000000)/4294967296 = {1} ", FConvert.GetYearId(iCompanyId), iLocationId);

                // Takes the highest transaction id for this location in the yearly data table. The
                // masked division keeps the upper 32 bits: for id 21474836497, which is 5 ×
                // 4294967296 + 17, it yields location 5.
                object ClosingTransId = m_Db.ExecuteScalar(CommandType.Text, queryClosingTransId);
                // MAX over no matching rows returns NULL, which arrives as DBNull and is stored as
                // 0 instead of failing the conversion.
                dayInOut.ClosingTransId = Convert.ToInt64(ClosingTransId != DBNull.Value ? ClosingTransId : 0);



                //Currency Details
                List<DenominationStruct> lstCurrency = GetCurrencyDetails(iCompanyId,iOutletId);
                // GetCurrencyDetails returns null when its query fails; CurrencyDetails is then
                // left unset rather than set to an empty array.
                if (lstCurrency != null)
                {
                    dayInOut.CurrencyDetails = lstCurrency.ToArray();
                }

                //Opening Balance
                dayInOut.OpeningBalance = dayInOut.OpeningBalance;

                //Void item value
                dayInOut.VoidItemVal = GetVoidAndComplementoryItemVal(iCounterId, 3331, 0, dayInOut.TransactionId, iLocationId, iCompanyId);

                //Comp item value
                dayInOut.CompItemVal = GetVoidAndComplementoryItemVal(iCounterId, 3331, 1, dayInOut.TransactionId, iLocationId, iCompanyId);

                //Dine In
                dayInOut.DineIn = GetVoidAndComplementoryItemVal(iCounterId, 3331, 2, dayInOut.TransactionId, iLocationId, iCompanyId);

                //Take Away
                dayInOut.TakeAway = GetVoidAndComplementoryItemVal(iCounterId, 3331, 3, dayInOut.TransactionId, iLocationId, iCompanyId);

                //Home Delivery
                dayInOut.HomeDelivery = GetVoidAndComplementoryItemVal(iCounterId, 3331, 4, dayInOut.TransactionId, iLocationId, iCompanyId);


                // If this helper hits an error it returns null, and reading obj below throws into
                // the outer catch, so the whole method returns null.
                OtherEODDetails obj = GetOtherEODDetails(iOutletId, iCounterId, 3331, dayInOut.TransactionId, iLocationId, iCompanyId);
                //Start BillNo
                dayInOut.StartBillNo = obj.StartBillNo;
                //End BillNo
                dayInOut.EndBillNo = obj.EndBillNo;
                //No Of Invoice
                dayInOut.TotalNoOfInvoice = obj.TotalNoOfInvoice;

                //Sales Qty
                dayInOut.TotalQtySold = obj.TotalSalesQty;

                //Discount
                dayInOut.TotalDiscount = obj.TotalDiscount;

                    // Footer totals are fetched directly here for the result's lstFooterDetails;
                    // GetOtherEODDetails also stores its own copy in its return object, which this
                    // method does not read.
                    EODFooterDetails[] EodDet = GetFooterDetails(iOutletId, iCounterId, 3331, dayInOut.TransactionId, iLocationId, iCompanyId);
                    var list = new List<IdNamePair>();
                    for (int i=0; i< EodDet.Length;i++)
                    {
                        // Each footer field becomes a pair whose Tag is a one-element double array
                        // holding the decimal amount converted to double.
                        list.Add(new IdNamePair { Name = EodDet[i].FooterFieldName, Tag = new double[] { Convert.ToDouble(EodDet[i].Amount) } });
                     }
                    dayInOut.lstFooterDetails = list;

                return dayInOut;
            }
            catch (Exception curEx)
            {
                // Logs to EODLog.txt with the timestamp, the exception message and this method's
                // name; the stack trace is not kept.
                FConvert.LogFile("EODLog.txt", String.Format("EOD-Log:\t{0}\t ERROR:{1}\t BLMethod:{2},", DateTime.Now,
                curEx.Message, "GetDayOutDetails"));
                // A null return is the only failure signal reaching the caller.
                return null;
            }
        }

        #endregion

        #region Methods Called By GetDayOutDetails

        private void GetMultipleCurrencyCashAmt(int iCompnayId, int iAccountId, int iVoucherType, int iOutletId, int iCounterId, int iUserid, int lOpeningTransId)
        {
            string query = String.Format(@"Select   iCurrencyId,SUM(mFXAmount1) mFXAmount1
                                         From     tCore_Data_{0}  join 
                                                  tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                                  tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId join 
                                                  tCore_Data{2}_{0}  on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId join 
                                                  tCore_HeaderData{2}_{0} with (readUncommitted) on tCore_Header_{0}.iHeaderId = tCore_HeaderData{2}_{0}.iHeaderId left join 
                                                  tCore_Data_FX_{0}  on tCore_Data_FX_{0}.iBodyId = tCore_Data_{0}.iBodyId                           
                                         Where    iCode in ({1})  and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {9} and {13} ={3} and tCore_Data{2}_{0}.iPaymentType={7}
                                                  and iVoucherType in ({2})   and tCore_Data_Tags_{0}.iTag1101 = {4} {5}
                                                  and bUpdateFA = 1  and  {10}<0 and sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{0} WHERE iVoucherType*0xff00 = {8}*0xff00  )+'%'
                                        Union All
                                        Select    isnull(abs(sum({11})),0) amt 
                                        From      tCore_Data_{0}  join 
                                                  tCore_Header_{0}  on tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId join 
                                                  tCore_Data_Tags_{0}  on tCore_Data_{0}.iBodyId = tCore_Data_Tags_{0}.iBodyId                             
                                                  {12}  join 
                                                  tCore_Data{2}_{0} with (readUncommitted) on tCore_Data_{0}.iBodyId=tCore_Data{2}_{0}.iBodyId join 
                                                  tCore_HeaderData{2}_{0} with (readUncommitted) on tCore_Header_{0}.iHeaderId=tCore_HeaderData{2}_{0}.iHeaderId                           
                                        Where     iBookNo in ({1}) and iTransactionId > {6} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {9} and {13} ={3} and tCore_Data{2}_{0}.iPaymentType={7}
                                                  and iVoucherType in ({2})  and tCore_Data_Tags_{0}.iTag1101 = {4} {5}
                                                  and bUpdateFA = 1   and  {11}<0 and sBillReferenceNo like (SELECT sAbbr FROM cCore_Vouchers_{0} WHERE iVoucherType*0xff00 = {8}*0xff00  )+'%'
                                        )a
                                        ");
        }

        /// <summary>
        /// Lists the currencies an outlet accepts, base currency first. Returns an empty list when
        /// the outlet has none, and null when the query or the local-currency check throws.
        /// </summary>
        private List<DenominationStruct> GetCurrencyDetails(int iCompanyId,int iOutletId)
        {
            try
            {
                // Starts empty so the optional base-currency part can be prefixed before the
                // always-present detail query is appended.
                string query = string.Empty;

                // With local currency enabled, the outlet's own currency is added as a row flagged
                // IsBaseCurrency 1. The trailing UNION joins it to the detail query appended next.
                if (EnableLocalCurrency(iCompanyId))
                {
                    query = String.Format(@"                 
                   SELECT MPO.iCurrencyId [iCurrencyId], MC.sName, MC.sCode, MC.sSymbol, 1 [IsBaseCurrency] 
                   FROM   muPos_Outlet MPO with (readUncommitted) JOIN 
                          mCore_Currency MC with (readUncommitted) ON MC.iCurrencyId = MPO.iCurrencyId 
                   WHERE  MPO.iMasterId = {0}
                   UNION ", iOutletId);
                }

                // The detail rows are flagged 0, so ORDER BY IsBaseCurrency DESC puts the base row
                // first. UNION drops exact duplicate rows only, so a currency listed both ways
                // still appears twice, once per flag value.
                query += String.Format(@"SELECT MPOD.iCurrencyList [iCurrencyId], MC.sName, MC.sCode, MC.sSymbol, 0 [IsBaseCurrency] 
                   FROM  muPos_Outlet_Details MPOD with (readUncommitted)  JOIN 
                         mCore_Currency MC with (readUncommitted) ON MC.iCurrencyId = MPOD.iCurrencyList 
                   WHERE MPOD.iMasterId ={0}
                   ORDER BY IsBaseCurrency DESC ", iOutletId);

                List<DenominationStruct> lstCurrencyDetails = new List<DenominationStruct>();

                using (IDataReader dr = m_Db.ExecuteReader(CommandType.Text, query))
                {
                    while (dr.Read())
                    {
                        // Only id, base flag and name are copied; the code and symbol columns
                        // selected above are not mapped.
                        lstCurrencyDetails.Add(new DenominationStruct
                        {
                            CurrencyId = Convert.ToInt32(dr["iCurrencyId"]),
                            IsBaseCurrency = Convert.ToBoolean(dr["IsBaseCurrency"]),
                            Currencyname = Convert.ToString(dr["sName"])
                        });
                    }
                    dr.Close();
                }

                return lstCurrencyDetails;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns one sales total for a counter since the opening transaction, selected by iType.
        /// Every query wraps its sum in IsNull and abs, so a result is never null and is reported
        /// as a positive amount even when stored as negative.
        /// </summary>
        private Decimal GetVoidAndComplementoryItemVal(int iCounterId, int iVoucherType, Int16 iType, long iOpeningTransId, int iLocationId, int iCompanyId)
        {
            // Reassigns the shared m_Db for the company, like the other helpers.
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);


            using (DbConnection conn = m_Db.CreateConnection())
            {
                try
                {
                    conn.Open();
                    // Stays empty when iType is outside 0 to 4, since no branch below assigns it.
                    string queryItemVal = "";

                    //Void item value
                    if (iType == 0)
                    {
                        // Void total: sums mAmount2 over line rows flagged bVoid, joined to the
                        // inventory data table. Suspended, cancelled and non-stock-updating
                        // headers are excluded. The counter is matched through the tag column
                        // iTag1101.
                        queryItemVal = String.Format(@" Select IsNull(abs(Sum(mAmount2)),0) 'Void items value'  
                                                    from   tCore_Data_{0} D  join 
                                                           tCore_Indta_{0} IND  ON IND.iBodyId =D.iBodyId JOIN 
                                                           tCore_Header_{0} H  on H.iHeaderId =D.iHeaderId  join 
                                                           tCore_Data_Tags_{0} T  on D.iBodyId = T.iBodyId  
                                                    Where  iTransactionId > {3} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {4} and 
                                                           iVoucherType = {1} and bVoid = 1  and T.iTag1101 = {2} AND H.bSuspended  = 0 and 
                                                           H.bCancelled=0 and H.bUpdateStocks = 1   ", FConvert.GetYearId(iCompanyId), iVoucherType, iCounterId, iOpeningTransId, iLocationId);
                    }
                    //Comp item value
                    else if (iType == 1)
                    {
                        // Complimentary total: lines whose product type is 3 in the
                        // voucher-specific data table, named by the voucher type as suffix, under
                        // the same header filters as the void query.
                        queryItemVal = String.Format(@" Select IsNull(abs(Sum(mAmount2)),0) 'Comp items value'  
                                                    From   tCore_Data_{0} D  join 
                                                           tCore_Indta_{0} IND  ON IND.iBodyId =D.iBodyId JOIN 
                                                           tCore_Header_{0} H  on H.iHeaderId =D.iHeaderId join
                                                           tCore_Data{1}_{0} DD with (readUncommitted) ON DD.iBodyId  = D.iBodyId  join 
                                                           tCore_Data_Tags_{0} T  on D.iBodyId = T.iBodyId  
                                                    Where  iTransactionId > {3} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {4} and 
                                                           iVoucherType = {1} and iProductType  = 3  and T.iTag1101 = {2} AND 
                                                           H.bSuspended  = 0 and H.bCancelled=0 and H.bUpdateStocks = 1   ", FConvert.GetYearId(iCompanyId), iVoucherType, iCounterId, iOpeningTransId, iLocationId);
                    }
                    //Dine In Value
                    else if (iType == 2)
                    {
                        // Dine-in total: orders with iOrderType 0 in the voucher's header
                        // extension table. This query matches the counter through the
                        // iTagId/iTagValue pair rather than the iTag1101 column used elsewhere.
                        queryItemVal = String.Format(@"Select isnull(abs(sum(mAmount2)),0) Amt 
			                                           From   tCore_Data_{0} D  join 
                                                              tCore_Header_{0} H  on D.iHeaderId = H.iHeaderId join 
                                                              tCore_Data_Tags_{0} Tag  on D.iBodyId = Tag.iBodyId join 
                                                              tCore_HeaderData{1}_{0} HEx with (readUncommitted) on H.iHeaderId = HEx.iHeaderId                           
                                                   Where  iTransactionId > {3} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {4} and 
                                                          iVoucherType = {1}  and Tag.iTagId = 1101 and Tag.iTagValue = {2}  and 
                                                          bUpdateFA = 1  and iOrderType = 0  AND bSuspended  = 0 and bCancelled=0 and bUpdateStocks = 1", FConvert.GetYearId(iCompanyId), iVoucherType, iCounterId, iOpeningTransId, iLocationId);
                    }
                    //Take Away Value
                    else if (iType == 3)
                    {
                        // Take-away total: same shape as dine in, with iOrderType 1.
                        queryItemVal = String.Format(@"Select isnull(abs(sum(mAmount2)),0) Amt 
			                                            From   tCore_Data_{0} D  join 
                                                           tCore_Header_{0} H  on D.iHeaderId = H.iHeaderId join 
                                                           tCore_Data_Tags_{0} Tag  on D.iBodyId = Tag.iBodyId join 
                                                           tCore_HeaderData{1}_{0} HEx  on H.iHeaderId = HEx.iHeaderId                           
                                                    Where  iTransactionId > {3} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {4} and 
                                                           iVoucherType = {1}   and Tag.iTag1101 = {2}  and 
                                                           bUpdateFA = 1  and iOrderType = 1  AND bSuspended  = 0 and bCancelled=0 and bUpdateStocks = 1", FConvert.GetYearId(iCompanyId), iVoucherType, iCounterId, iOpeningTransId, iLocationId);
                    }
                    //Home Delivery value
                    else if (iType == 4)
                    {
                        // Home-delivery total: same shape, with iOrderType 2.
                        queryItemVal = String.Format(@"Select isnull(abs(sum(mAmount2)),0) Amt 
			                                            From   tCore_Data_{0} D  join 
                                                           tCore_Header_{0} H  on D.iHeaderId = H.iHeaderId join 
                                                           tCore_Data_Tags_{0} Tag  on D.iBodyId = Tag.iBodyId join 
                                                           tCore_HeaderData{1}_{0} HEx with (readUncommitted) on H.iHeaderId = HEx.iHeaderId                           
                                                    Where  iTransactionId > {3} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {4} and 
                                                           iVoucherType = {1}   and Tag.iTag1101 = {2}  and 
                                                           bUpdateFA = 1  and iOrderType = 2  AND bSuspended  = 0 and bCancelled=0 and bUpdateStocks = 1", FConvert.GetYearId(iCompanyId), iVoucherType, iCounterId, iOpeningTransId, iLocationId);

                    }
                    // ExecuteScalar is called on m_Db, not on conn, so the query does not run on
                    // the connection opened above.
                    return Convert.ToDecimal(m_Db.ExecuteScalar(CommandType.Text, queryItemVal));
                }
                catch (Exception)
                {
                    // Any database or conversion error is reported as a zero amount,
                    // indistinguishable from a real zero.
                    return Decimal.Zero;
                }
                finally
                {
                    // Closes the connection only if Open succeeded; the using block disposes it
                    // either way.
                    if (conn != null)
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                }

            }
            
        }
        
        /// <summary>
        /// Fills the bill range, invoice count, quantity, discount and footer details for a counter
        /// since the opening transaction. Returns null after logging if any query fails, so partial
        /// results are discarded.
        /// </summary>
        private OtherEODDetails GetOtherEODDetails(int iOutletId, int iCounterId, int iVoucherType, long iOpeningTransId, int iLocationId, int iCompanyId)
        {
            m_Db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            OtherEODDetails objOtherDetails = new OtherEODDetails();

            using (DbConnection conn = m_Db.CreateConnection())
            {
                // Declared outside the try so the catch can log the text of whichever query
                // failed.
                string query = "";
                try
                {
                    conn.Open();

                    //StartBillNo
                    query = String.Format(@"Select   Top 1 sVoucherNo
							               From     tCore_Data_{0} D  join 
                                                    tCore_Header_{0} H  on D.iHeaderId = H.iHeaderId join 
                                                    tCore_Data_Tags_{0} Tag  on D.iBodyId = Tag.iBodyId
                                               Where    iTransactionId > {3} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {4} and 
                                                        iVoucherType = {1}   and Tag.iTag1101 = {2} and 
                                                        bUpdateFA = 1  AND bSuspended  = 0 and bCancelled=0 and bUpdateStocks = 1
                                               Order By iDate Asc,iCreatedTime Asc", FConvert.GetYearId(iCompanyId), iVoucherType, iCounterId, iOpeningTransId, iLocationId);

                    // Start bill: the earliest voucher number by date then creation time.
                    // Convert.ToString turns a missing row into an empty string, not null.
                    objOtherDetails.StartBillNo =Convert.ToString(m_Db.ExecuteScalar(CommandType.Text, query));

                   

                    //EndBillNo
                    query = "";
                    // End bill: the same filter ordered descending, so it picks the latest voucher
                    // number.
                    query = String.Format(@"Select   Top 1 sVoucherNo
							               From     tCore_Data_{0} D  join 
                                                    tCore_Header_{0} H  on D.iHeaderId = H.iHeaderId join 
                                                    tCore_Data_Tags_{0} Tag  on D.iBodyId = Tag.iBodyId
                                               Where    iTransactionId > {3} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {4} and 
                                                        iVoucherType = {1}   and Tag.iTag1101 = {2} and 
                                                        bUpdateFA = 1  AND bSuspended  = 0 and bCancelled=0 and bUpdateStocks = 1
                                               Order By iDate Desc,iCreatedTime Desc", FConvert.GetYearId(iCompanyId), iVoucherType, iCounterId, iOpeningTransId, iLocationId);

                    objOtherDetails.EndBillNo = Convert.ToString(m_Db.ExecuteScalar(CommandType.Text, query));


                    //No Of Invoice
                    query = "";
                    // Counts distinct headers, because the join yields one row per line item;
                    // counting rows would multiply an invoice by its line count.
                    query = String.Format(@"Select   Count(distinct H.iHeaderId) iHeaderId
							               From     tCore_Data_{0} D  join 
                                                    tCore_Header_{0} H  on D.iHeaderId = H.iHeaderId join 
                                                    tCore_Data_Tags_{0} Tag  on D.iBodyId = Tag.iBodyId
                                               Where    iTransactionId > {3} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {4} and 
                                                        iVoucherType = {1}   and Tag.iTag1101 = {2} and 
                                                        bUpdateFA = 1  AND bSuspended  = 0 and bCancelled=0 and bUpdateStocks = 1", FConvert.GetYearId(iCompanyId), iVoucherType, iCounterId, iOpeningTransId, iLocationId);

                    DbCommand dBCmd = m_Db.GetSqlStringCommand(query);
                    // A timeout of 0 lets the command wait without limit. This and the following
                    // aggregate queries use it, while the bill-number queries above keep the
                    // default.
                    dBCmd.CommandTimeout = 0;
                    dBCmd.CommandType = System.Data.CommandType.Text;

                    objOtherDetails.TotalNoOfInvoice = Convert.ToInt32(m_Db.ExecuteScalar(dBCmd));


                    //Total Sales Qty
                    query = "";
                    // Sums the base-unit quantity of inventory lines. IsNull makes an empty period
                    // return 0 rather than DBNull, which Convert.ToDecimal would reject.
                    query = String.Format(@"Select   IsNull(Sum(fQuantityInBase),0) fQuantity
							               From     tCore_Data_{0} D  join 
                                                    tCore_Header_{0} H  on D.iHeaderId = H.iHeaderId join 
                                                    tCore_Data_Tags_{0} Tag  on D.iBodyId = Tag.iBodyId join
	                                                tCore_Indta_{0} I ON I.iBodyId = D.iBodyId  
                                                Where   iTransactionId > {3} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {4} and 
                                                        iVoucherType = {1}   and Tag.iTag1101 = {2} and 
                                                        bUpdateFA = 1  AND bSuspended  = 0 and bCancelled=0 and bUpdateStocks = 1", FConvert.GetYearId(iCompanyId), iVoucherType, iCounterId, iOpeningTransId, iLocationId);

                    dBCmd = m_Db.GetSqlStringCommand(query);
                    dBCmd.CommandTimeout = 0;
                    dBCmd.CommandType = System.Data.CommandType.Text;

                    objOtherDetails.TotalSalesQty = Convert.ToDecimal(m_Db.ExecuteScalar(dBCmd));



                    //Discount
                    query = String.Format(@"Declare @TEMPLATEID INT = 0, @CNT INT = 1, @COLCOUNT INT = 0, 
			                                           @BodyDiscountFlds nvarchar(max) = '', @FooterDiscountFlds nvarchar(max) = '', @Query nvarchar(max) = '', 
			                                           @BodyDiscount decimal(18,7), @FooterDiscount decimal(18,7)

	                                                   Select @TEMPLATEID = iTemplate From muPos_Counter with (readUncommitted) Where iMasterId = {2}
	                                                   Select @COLCOUNT = COUNT(*) FROM cPos_BodyPanel with (readUncommitted) WHERE iTemplateId = @TEMPLATEID AND 
                                                              iVoucherType = {1} AND bDiscountField = 1  AND iType = 1
	                                                    IF @COLCOUNT > 0
	                                                    BEGIN	
		                                                    SELECT @BodyDiscountFlds = STUFF((
		                                                    SELECT ' SUM(ISNULL(mVal' + CAST(iColMap AS VARCHAR(2)) + ',0)) +'
		                                                    FROM cPos_BodyPanel with (readUncommitted) WHERE iTemplateId = @TEMPLATEID AND iVoucherType = {1} AND bDiscountField = 1 AND iType = 1
		                                                    FOR XML PATH('')
		                                                    ), 1, 1, '')	
	                                                    END

	                                                    SELECT @COLCOUNT = COUNT(*) FROM cPos_BodyPanel with (readUncommitted) WHERE iTemplateId = @TEMPLATEID AND 
                                                               iVoucherType = {1} AND bDiscountField = 1  AND iType = 2
	                                                    IF @COLCOUNT > 0
	                                                    BEGIN
		                                                    SELECT @FooterDiscountFlds = STUFF((
		                                                    SELECT ' SUM(ISNULL(mVal' + CAST(iColMap AS VARCHAR(2)) + ',0)) +'
		                                                    FROM cPos_BodyPanel with (readUncommitted) WHERE iTemplateId = @TEMPLATEID AND iVoucherType = {1} AND bDiscountField = 1 AND iType = 2
		                                                    FOR XML PATH('')
		                                                    ), 1, 1, '') 	
	                                                    END

	                                                    SELECT @BodyDiscountFlds = @BodyDiscountFlds + ' SUM(0)'
	                                                    SELECT @FooterDiscountFlds = @FooterDiscountFlds + ' SUM(0)'

                                                    SET @Query = 'SELECT @BodyDiscount = ' + @BodyDiscountFlds + ' 
                                                                  FROM   tCore_IndtaBodyScreenData_{0} A with (readUncommitted) Join 
			                                                             tCore_Data_{0} D  On D.iBodyId = A.iBodyId and iType = 0 Join 
                                                                         tCore_Data_Tags_{0} Tag  On Tag.iBodyId = D.iBodyId Join
                                                                         tCore_Header_{0} H  On H.iHeaderId = D.iHeaderId
                                                                  Where  iTransactionId > {3} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {4} and 
                                                                          Tag.iTag1101 = {2} and H.iVoucherType = {1} and bUpdateFA = 1 AND H.bSuspended = 0 and H.bCancelled = 0 and H.bUpdateStocks = 1 '
                                                    EXEC sp_executesql @Query, N'@BodyDiscount decimal(18,7) OUTPUT', @BodyDiscount = @BodyDiscount output;


                                                    SET @Query = 'SELECT @FooterDiscount = ' + @FooterDiscountFlds + ' 
                                                                  FROM   tCore_IndtaFooterScreenData_{0} A with (readUncommitted) Join 
					                                                             tCore_Header_{0} H  On H.iHeaderId = A.iHeaderId Join  
			                                                             tCore_Data_{0} D  On D.iHeaderId  = H.iHeaderId AND iSerialNo =0  Join 
                                                                         tCore_Data_Tags_{0} Tag  On Tag.iBodyId = D.iBodyId 
                                                                  Where  iTransactionId > {3} and cast((iTransactionId&0xffffffff00000000)/4294967296 as int) = {4} and 
                                                                         Tag.iTag1101 = {2} and H.iVoucherType = {1} and bUpdateFA = 1 AND H.bSuspended = 0 and H.bCancelled = 0 and H.bUpdateStocks = 1 '
                                                    EXEC sp_executesql @Query, N'@FooterDiscount decimal(18,7) OUTPUT', @FooterDiscount = @FooterDiscount output;


                                                    Select ISNULL(@BodyDiscount, 0) + ISNULL(@FooterDiscount, 0)"
					, FConvert.GetYearId(iCompanyId), iVoucherType, iCounterId, iOpeningTransId, iLocationId);


                    // Runs the whole batch as one text command, with no timeout.
                    dBCmd = m_Db.GetSqlStringCommand(query);
                    dBCmd.CommandTimeout = 0;
                    dBCmd.CommandType = System.Data.CommandType.Text;

                    objOtherDetails.TotalDiscount = Convert.ToDecimal(m_Db.ExecuteScalar(dBCmd));
                    // Footer details for the same voucher type and period are stored alongside the
                    // other figures.
                    objOtherDetails.EODFooterDetails = GetFooterDetails(iOutletId, iCounterId, iVoucherType, iOpeningTransId, iLocationId, iCompanyId);

                    return objOtherDetails;
                   
                }
                catch (Exception curEx)
                {
                    // The Index slot repeats the exception message; the Qury slot holds the last
                    // query assigned, which identifies the step that failed.
                    FConvert.LogFile("EODLog.txt", String.Format("EOD-Log:\t{0}\t ERROR:{1}\t Index:{2} Qury:{3},", DateTime.Now,
                   curEx.Message, curEx.Message.ToString(), query));
                    return null;
                }
                finally
                {
                    // The same close-if-open guard as in GetVoidAndComplementoryItemVal.
                    if (conn != null)
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                }
            }
        }

        
        #endregion
    }
       
}
