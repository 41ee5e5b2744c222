/*
 * Lists on-hold inbox/outbox voucher lines for a company, and maps a source transaction into a
 * transaction for another company so it can be posted there. GetHoldTransactions runs one query
 * over the per-year inbox/outbox, header and voucher tables joined to the product and account
 * masters, and turns each row into a Transactions object. GetXMLVoucherDetailsToPost runs a fixed
 * chain of mapping steps on objMapTransaction: voucher, then accounts and products or
 * non-inventory accounts, then tags, extra fields and footer. Each failing step stops the chain
 * with a negative iErrorNo and a message key, while some mandatory-mapping gaps only set a code
 * and let the chain continue.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Xml.XPath;
using System.IO;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.BL;
using Focus.Security.DataStructs;
using Focus.Security.BL;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Synchronization.DataStructs;

namespace Focus.CoreMasters.BL
{
    using Transactions = Focus.CoreMasters.DataStructs.Transactions;
    public partial class DataSyncInboxOutbox : IDataSyncInboxOutbox
    {
        #region Private members
        /// <summary>
        /// When set, the mapped transaction is also written as XML to the temp folder at the end of
        /// GetXMLVoucherDetailsToPost.
        /// </summary>
        bool bWriteLog = FConvert.ContainsLog();
        int iRecordsPerPage = 10;
        #endregion
        #region UserDefined Methods

       
        #endregion

        /// <summary>
        /// Log file used by the FConvert.LogFile calls in GetXMLVoucherDetailsToPost.
        /// </summary>
        private string m_strLogFileName = "InterCompanyPostingLog.txt";       

        /// <summary>
        /// Data sync service method to get Hold Transactions
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        public Transactions[] GetHoldTransactions(int iCompanyId)
        {
            // objDB is reassigned for the given company on every call, and the query below runs
            // through it.
            objDB = DatabaseWrapper.GetDatabase(iCompanyId);

            DbConnection conn = null;
            IDataReader oReader = null;
            List<Transactions> lstRetHeaderVoucherDetails = new List<Transactions>();
            try
            {
                conn = objDB.CreateConnection();
                conn.Open();

                string strExec;

                // {0} becomes the company's year id, so the query reads the year-specific tables.
                // The inner query takes only status 4 rows and names the iCode account
                // DebitAccount; the outer join names the iBookNo account CreditAccount. Because
                // every join is inner, a row is dropped when its product or either account is
                // missing or has iStatus 5.
                strExec = string.Format(@"select D.InboxOutboxId,D.VoucherType, D.VoucherId,D.VoucherNo,
                D.Date,D.Product, D.Quantity, D.Rate ,D.iCode,D.DebitAccount,
                D.iBookNo,a.sName CreditAccount from
                (select iInboxOutboxId InboxOutboxId, v.sName VoucherType, I.iVoucherId VoucherId, h.sVoucherNo VoucherNo,
                I.iDate [Date], p.sName Product, fQuantity Quantity,
                I.mRate Rate ,I.iCode,a.sName DebitAccount,
                I.iBookNo, '' CreditAccount 
                from tCore_InboxOutbox_{0} I inner join
                cCore_Vouchers_{0} v on v.iVoucherType= I.iVoucherTypeId inner join
                mCore_Product p on p.iMasterId=I.iProductId and p.iStatus <> 5 inner join
                tCore_Header_{0} h on h.iHeaderId= I.iVoucherId inner join 
                mCore_Account a on a.iMasterId=I.iCode and a.iStatus <> 5
                where I.iStatus=4) D inner join 
                mCore_Account a on a.iMasterId=D.iBookNo and a.iStatus <> 5", FConvert.GetYearId(iCompanyId));
                oReader = objDB.ExecuteReader(CommandType.Text, strExec);
                while (oReader.Read())
                {
                    Transactions objTransactions = new Transactions();
                    objTransactions.IsChecked = false;
                    // HeaderId comes from VoucherId, which the query matched to the header's
                    // iHeaderId.
                    objTransactions.HeaderId = Convert.ToInt32(oReader["VoucherId"]);
                    objTransactions.VoucherNo = oReader["VoucherNo"].ToString();
                    objTransactions.VoucherType = oReader["VoucherType"].ToString();
                    // The date column is kept as the stored integer, not converted to a DateTime.
                    objTransactions.Date = Convert.ToInt32(oReader["Date"]);
                    objTransactions.Product = oReader["Product"].ToString();
                    objTransactions.Quantity = Convert.ToDecimal(oReader["Quantity"]);
                    objTransactions.Rate = Convert.ToDecimal(oReader["Rate"]);
                    objTransactions.CreditAccount = oReader["CreditAccount"].ToString();
                    objTransactions.DebitAccount = oReader["DebitAccount"].ToString();
                    objTransactions.More = "more..";
                    lstRetHeaderVoucherDetails.Add(objTransactions);
                }
                oReader.Close();
                conn.Close();
                // With no matching rows this returns an empty array, not null.
                return lstRetHeaderVoucherDetails.ToArray();
            }
            catch 
            {
                // Any error is swallowed and the method returns null, so callers can tell a
                // failure from an empty result.
                if (oReader != null && !oReader.IsClosed)
                    oReader.Close();
                if (conn != null)
                    conn.Close();
                return null;
            }
        }

        /// <summary>
        /// To get the mapped transaction dtails
        /// </summary>
        /// <param name="objSrcTransaction"></param>
        /// <param name="iToCompanyId"></param>
        /// <param name="objMappingData"></param>
        /// <param name="iErrorNo"></param>
        /// <param name="strErrorMsg"></param>
        /// <param name="iLanguageId"></param>
        /// <returns></returns>
         public Transaction GetXMLVoucherDetailsToPost(Transaction objSrcTransaction, int iToCompanyId, IOMappingData objMappingData, ref int iErrorNo, ref string strErrorMsg, int iLanguageId)
        {
            // Records the method name and time on every call.
            FConvert.LogFile(m_strLogFileName, string.Format("{0}:{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, DateTime.Now));
            bool bVoucherMapping = false; bool bIsnonInventoryMapping = false;
            Transaction objMapTransaction = new Transaction();
            TransHeader objHeaderData = objSrcTransaction.Header;
            List<TransBody> lstMapTransactionBodyData = new List<TransBody>();
            // Auth data and header documents are taken over from the source transaction, but hire
            // purchase data is cleared.
            objMapTransaction.AuthData = objSrcTransaction.AuthData;
            objMapTransaction.HeaderDocs = objSrcTransaction.HeaderDocs;
            objMapTransaction.HeaderDocs = objSrcTransaction.HeaderDocs;
            objMapTransaction.HirePurchaseData = null;
            try
            {

                //Mapping is Not Done
                if (objMappingData == null)
                {
                    strErrorMsg = "msgIONoMapping";
                    iErrorNo = -1;
                    return null;
                }


                // objMapTransaction is passed by ref, and its Header is read only after this step.
                if (!MappingVoucherDetails(objMappingData, objSrcTransaction, ref objMapTransaction, ref strErrorMsg))
                {
                    iErrorNo = -2;
                    return null;
                }
                // Masking with 0xff00 keeps only the high byte of the type, e.g. 4101 & 0xff00 =
                // 4096. For this pair of source and target type groups, only a source with a
                // single body line is accepted, otherwise -8 is returned.
                if ((objSrcTransaction.Header.VoucherType & 0xff00) == 4096 && (objMapTransaction.Header.VoucherType & 0xff00) == 3584)
                {
                  
                    if (objSrcTransaction.BodyData.Length > 1)
                    {
                        strErrorMsg = "msgIONoCNtoJnVchr";
                        iErrorNo = -8;
                        return null;
                    }
                }

                // Types that FConvert.IsItSales accepts go through account and product mapping.
                // All other types go through non-inventory account mapping, which sets its own
                // error number and message on failure.
                if (FConvert.IsItSales(objSrcTransaction.Header.VoucherType))//issales.
                {
                    // Cleared first so that a -9 after the call can only come from the helper,
                    // meaning a unit mapping failed. Any other failure is reported as -3.
                    iErrorNo = 0;

                    if (!MappingAccProdDetails(0, iToCompanyId, objMappingData, objSrcTransaction.BodyData.ToList(), ref lstMapTransactionBodyData, objSrcTransaction.Header.VoucherType, objMapTransaction.Header.VoucherType, ref iErrorNo, true, 0, iLanguageId, 0))
                    {
                        if (iErrorNo == -9)
                        {
                            strErrorMsg = "msgIONoUnitMap";
                            iErrorNo = -9;
                        }
                        else
                        {
                            strErrorMsg = "msgIONoAccProdMap";
                            iErrorNo = -3;
                        }
                        return null;
                    }
                }
                else
                {
                    if (!MappingAccountForNonInventoryVchrs(0, iToCompanyId, objMappingData, objSrcTransaction, ref objMapTransaction, ref lstMapTransactionBodyData, ref iErrorNo, ref strErrorMsg, ref bIsnonInventoryMapping, ref bVoucherMapping, 0, iLanguageId, 0))
                    {
                        return null;
                    }
                }
             
                // The mapped body is attached before tag mapping because the later steps work on
                // objMapTransaction.
                objMapTransaction.BodyData = lstMapTransactionBodyData.ToArray();
                bool bTagMandatory = false;
                if (!MappingTagDetails(objMappingData, objSrcTransaction, ref objMapTransaction, iToCompanyId, ref bTagMandatory, iLanguageId, 0))
                {
                    strErrorMsg = "msgIONoTagMap";
                    iErrorNo = -4;
                    return null;
                }
                // A missing mandatory tag mapping is not fatal here: it sets -11 and mapping goes
                // on.
                if (bTagMandatory)
                {
                    iErrorNo = -11;
                    strErrorMsg = "msgIONoMandTagMap";
                }
                // Reset so the next flag reflects only mandatory extra fields.
                bTagMandatory = false;

                if (!MappingExtraFields(iToCompanyId, objMappingData, objSrcTransaction, ref objMapTransaction, ref bTagMandatory, ref iErrorNo, bIsnonInventoryMapping, bVoucherMapping, iLanguageId))
                {
                    // Only -10 from the helper stops the mapping. Other failures log the problem,
                    // set -5 and go on.
                    if (iErrorNo == -10)
                    {
                        strErrorMsg = "msgIOInvalidVchrFieldMap";
                        return null;
                    }
                    iErrorNo = -5;
                    strErrorMsg = "msgIONoExtraFldMap";
                    FConvert.LogFile(m_strLogFileName, string.Format("{0}({1}):Voucher ExtraFields Mapping data does not exists.",
                  System.Reflection.MethodBase.GetCurrentMethod().Name, DateTime.Now));
                }
                if (bTagMandatory)
                {
                    iErrorNo = -7;
                    strErrorMsg = "msgIONoMandExtraFldMap";
                }

                if (!MappingFooterData(objMappingData, objSrcTransaction, ref objMapTransaction, ref strErrorMsg, iToCompanyId, iLanguageId))
                {
                    strErrorMsg = "msgIONoFooterMap";
                    iErrorNo = -6;
                    return null;
                }
             // Reaching this line clears iErrorNo, so a -11, -5 or -7 set above is not returned to
             // the caller, while strErrorMsg keeps its last message key.
             iErrorNo = 0;
             if (bWriteLog)
             {
                 try
                 {
                     SyncCommon objSync = new SyncCommon();
                     // The name is built as temp path + voucher type + "_MapTransaction_" +
                     // today's calendar value + "_.xml", e.g. "4101_MapTransaction_<today>_.xml"
                     // under the temp folder.
                     string strFileName = System.IO.Path.GetTempPath() + objMapTransaction.Header.VoucherType + "_MapTransaction_" + (new Date().GetToday(m_objCalType).Value) + "_.xml";
                     objSync.WriteToXML<Transaction>(objMapTransaction, strFileName, ref strFileName);
                 }
                 catch 
                 {
                 }

             }

                return objMapTransaction;
            }
            catch (Exception ex)
            {
                // An unexpected exception returns its message text and -1, the same number used
                // when no mapping exists.
                strErrorMsg = ex.Message;
                iErrorNo = -1;
                return null;
            }
        }
    }
}
