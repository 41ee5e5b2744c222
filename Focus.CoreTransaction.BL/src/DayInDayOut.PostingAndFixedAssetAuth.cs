/*
 * Builds and posts one end-of-day voucher from consolidated posting rows, and separately counts
 * authorization records for a company. PostingEOD turns each row into a body line with its
 * amounts, a sales line holding quantity and rate, optional batch details and optional RMA
 * numbers. It then hands the whole transaction to the transactions layer's PostVoucher and returns
 * that call's Posted flag. It reads the class fields bEnableBatchNo, bRMASupport and m_objCalType.
 * GeFixedAssetAuthCount runs one union query and reports failure through its ref parameters
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Linq;
using System.ServiceModel;

using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.CoreMasters.BL;
using Focus.Transactions.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;

namespace Focus.CoreTransaction.BL
{
    public partial class DayInDayOut : IDayInDayOut
    {
        /// <summary>
        /// All rows go into a single voucher of the given type, dated today and entered by iUserId,
        /// and the method returns true only when PostVoucher reports Posted. With an empty list the
        /// loop never runs, so BodyData is never assigned and a header-only transaction is posted.
        /// </summary>
        private bool PostingEOD(int iVoucherType,int iUserId, List<ConsolidatedPosting> lstConsolidatedPosting,int iCompanyId)
        {
            Transaction voucherTran;
            TransHeader Header;
            List<TransBody> lstAllBody = new List<TransBody>();

            VoucherFlags Flags;

            voucherTran = new Transaction();

            Header = new TransHeader();
            Flags = new VoucherFlags();
            Flags.UpdateFA = false;
            Flags.UpdateInv = false;
            Header.Flags = Flags;
            Header.VoucherType = iVoucherType;
            // Today's date is taken in the class calendar type and stored in the header as an int.
            Header.Date = (int)(new Date().GetToday(m_objCalType));
            Header.EnteredBy = iUserId;
            voucherTran.Header = Header;

            List<ConsolidatedPosting> lstRMAConsolidatedPosting=new List<ConsolidatedPosting>();

            for(int i=0;i<lstConsolidatedPosting.Count;i++)
            {
                List<string> lstRMANos = new List<string>();

                // Amounts and OriginalAmounts are given the same array instance, so a later change
                // to one array is seen through both properties.
                decimal[] Amounts = new decimal[] { lstConsolidatedPosting[i].Amount1, lstConsolidatedPosting[i].Amount2 };

                TransBody Body = new TransBody();
                Body.Code = lstConsolidatedPosting[i].Code;
                Body.Book = lstConsolidatedPosting[i].BookNo;
                Body.Amounts = Amounts;
                Body.OriginalAmounts = Amounts;
                Body.CurrencyId = lstConsolidatedPosting[i].CurrencyId;
                Body.FATag = lstConsolidatedPosting[i].FATag;
                Body.InvTag = lstConsolidatedPosting[i].InvTag;
                Body.ExchangeRate = lstConsolidatedPosting[i].ExchangeRate;
                Body.Tags = lstConsolidatedPosting[i].arrIdNamePair;

                TransSales objTranSales = new TransSales();
                objTranSales.Product = lstConsolidatedPosting[i].Product;
                // Quantities are stored as absolute values, so a QtyInBase of -4 becomes 4 and any
                // sign stays only in the amounts.
                objTranSales.BaseQuantity = Math.Abs(lstConsolidatedPosting[i].QtyInBase);
                objTranSales.Quantity = Math.Abs(lstConsolidatedPosting[i].QtyInBase);
                objTranSales.Unit = lstConsolidatedPosting[i].BaseUnit;

                // A zero quantity would make the division below fail, so the rate falls back to
                // the absolute Amount1. Otherwise the rate is the absolute unit price: for
                // example, Amount1 -120 with QtyInBase 4 gives 30.
                if (lstConsolidatedPosting[i].QtyInBase == 0)
                {
                    objTranSales.Rate = Math.Abs(lstConsolidatedPosting[i].Amount1);
                    objTranSales.OrigRate = Math.Abs(lstConsolidatedPosting[i].Amount1);
                }
                else
                {
                    objTranSales.Rate = Math.Abs(lstConsolidatedPosting[i].Amount1 / lstConsolidatedPosting[i].QtyInBase);
                    objTranSales.OrigRate = Math.Abs(lstConsolidatedPosting[i].Amount1 / lstConsolidatedPosting[i].QtyInBase);
                }

                // Batch details are attached only when batch numbers are enabled. The manufacture
                // and expiry dates are built in the class calendar type.
                if (bEnableBatchNo == true)
                {
                    BatchData _objBatchNo = new BatchData();
                    _objBatchNo.BatchId = (int)lstConsolidatedPosting[i].BatchId;
                    _objBatchNo.BatchNo = (string)lstConsolidatedPosting[i].BatchNo;

                    _objBatchNo.MfgDate = new Common.DataStructs.Date(lstConsolidatedPosting[i].MfgDate, m_objCalType);
                    _objBatchNo.ExpDate = new Common.DataStructs.Date(lstConsolidatedPosting[i].ExpiryDate, m_objCalType);

                    _objBatchNo.BatchRate = lstConsolidatedPosting[i].fRate;
                    _objBatchNo.Value1 = lstConsolidatedPosting[i].fValue1;
                    _objBatchNo.Value2 = lstConsolidatedPosting[i].fValue2;
                    objTranSales.BatchNo = _objBatchNo;
                }
                // When RMA support is on, the RMA number of every row in the whole list that
                // matches this row on code, book, unit, currency, product, quantity, tag id and
                // tag value is collected, including the current row's own. As a result, rows that
                // share these values each carry the same RMA list.
                if (bRMASupport == true)
                {
                    lstRMAConsolidatedPosting = lstConsolidatedPosting.Where(
                       p => p.Code == Convert.ToInt32(lstConsolidatedPosting[i].Code) &&
                       p.BookNo == Convert.ToInt32(lstConsolidatedPosting[i].BookNo) &&
                       p.BaseUnit == Convert.ToInt32(lstConsolidatedPosting[i].BaseUnit) &&
                       p.CurrencyId == Convert.ToInt32(lstConsolidatedPosting[i].CurrencyId) &&
                       p.Product == Convert.ToInt32(lstConsolidatedPosting[i].Product) &&
                       p.QtyInBase == Convert.ToInt32(lstConsolidatedPosting[i].QtyInBase) &&
                       p.TagId == Convert.ToInt32(lstConsolidatedPosting[i].TagId) &&
                       p.TagValue == Convert.ToInt32(lstConsolidatedPosting[i].TagValue)                       
                       ).ToList();


                    for (int k = 0; k < lstRMAConsolidatedPosting.Count(); k++)
                    {
                        lstRMANos.Add(lstRMAConsolidatedPosting[k].RMANo);
                    }

                    objTranSales.RMANos = lstRMANos.ToArray();
                }

                Body.Sales = objTranSales;
                lstAllBody.Add(Body);
                // BodyData is rebuilt from the growing list on each pass, so after the loop it
                // holds one body per input row, in input order.
                voucherTran.BodyData = lstAllBody.ToArray();
            }

            Focus.Transactions.BL.Transactions m_objTran = new Focus.Transactions.BL.Transactions();
            string strError = "";
            m_objTran.bInfPresent = true;

            bool bStatus;
            // Any message PostVoucher writes into strError is not passed back to the caller; only
            // the Posted flag leaves this method.
            VoucherPostStatus printVoucherStatus = m_objTran.PostVoucher(voucherTran, 0, iCompanyId, iUserId, ref strError, false, false,0);

            bStatus = printVoucherStatus.Posted;
            return bStatus;


        }
    }

    /// <summary>
    /// Reads authorization counts from a company database; m_objDB is replaced on every call.
    /// </summary>
    public class FAAuthorization
    {
        Database m_objDB;
        /// <summary>
        /// Returns the counts in query order, for document ids 1, 5, 6, 7, 3 and 4. On success
        /// iErrorNo is 0 and strErrorMsg is left untouched. On an exception, strErrorMsg gets the
        /// message, iErrorNo is set to -1, and the list holds only the counts read before the
        /// failure, which may be none.
        /// </summary>
        public List<int> GeFixedAssetAuthCount(Int32 iCompanyId, ref string strErrorMsg, ref int iErrorNo)
        {
            List<int> lstAuthCount = new List<int>();

            string strMasterType = string.Empty;            
            try
            {
                m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

                // string.Format puts 5 into every {0}. Each UNION ALL branch yields exactly one
                // row, so the list follows the branch order. ISNULL counts a row whose
                // bMarkDeleted is null as not deleted.
                strMasterType = string.Format(@"
                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 1 and ISNULL(bMarkDeleted, 0) = 0
                    Union all
                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 5 and ISNULL(bMarkDeleted, 0) = 0 
                    Union all
                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 6 and ISNULL(bMarkDeleted, 0) = 0
                    Union all
                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 7 and ISNULL(bMarkDeleted, 0) = 0
                    Union all
                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 3 and ISNULL(bMarkDeleted, 0) = 0
                    Union all
                    select count(*) Count from mCore_Authorization_0 where iAuthorizationType = {0} and iDocumentId = 4 and ISNULL(bMarkDeleted, 0) = 0
                    ", 5);

                DbCommand objCommand = null;

                objCommand = m_objDB.GetSqlStringCommand(strMasterType);

                // A timeout of 0 makes the command wait without a time limit.
                objCommand.CommandTimeout = 0;
                IDataReader objReader = m_objDB.ExecuteReader(objCommand);
                while (objReader.Read())
                {
                    lstAuthCount.Add(Convert.ToInt32(objReader["Count"]));
                }

                objReader.Close();
                iErrorNo = 0;
                return lstAuthCount;
            }
            catch (Exception objEx)
            {
                strErrorMsg = objEx.Message;
                iErrorNo = -1;
                return lstAuthCount;
            }
        }
    }
}
