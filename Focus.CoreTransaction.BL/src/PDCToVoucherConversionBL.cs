/*
 * Builds the pieces of a cheque discounting voucher and runs read-only queries against the company
 * database. One builder makes a header that carries the document number, voucher type, date and
 * user, with its flags set to update FA. The other makes a body line that debits one account and
 * credits another with the same amount. The query methods get a Database for the company id, then
 * check a cheque discounting link, test a module bit for the current year, or list matching
 * voucher types from that year's vouchers table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Linq;
using Focus.Common;
using Focus.CoreMasters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.BL;
using Focus.TranSettings.BL;
using Focus.Transactions.BL;
using Focus.DatabaseFactory;
using Focus.CoreTransaction.BL;
using Focus.CoreMasters.BL;
using Focus.Masters.DataStructs;
using Focus.RD.BL;
using Focus.RD.DataStructs;
using Focus.Printing;
using System.ServiceModel;


namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// Business Logic for Convert PDC to Sales/Receipt Vouchers
    /// </summary>
    public partial class PDCToVoucherConversion : IPDCToVoucherConversion
    {
        #region Public Variables

        public int m_iRecordsPerPage = 20;

        #endregion


        /// <summary>
        /// Builds the TransBody for ChequeDiscounting
        /// </summary>
        /// <param name="iDebitAcc"></param>
        /// <param name="iCreditAcc"></param>
        /// <param name="mDebitAmt"></param>
        /// <param name="iFATag"></param>
        /// <param name="iInvTag"></param>
        /// <returns></returns>
        private Focus.Transactions.DataStructs.TransBody FillBodyDetails_ChequeDiscounting(int iDebitAcc, int iCreditAcc, decimal mDebitAmt, int iFATag, int iInvTag)
        {
            // Index 0 holds the debit amount and index 1 holds its negation, so the line balances
            // to zero: an mDebitAmt of 1500 gives Amounts {1500, -1500}.
            decimal[] arrAmount = new decimal[2];
            TransBody objBody = new TransBody();

            objBody.Code = iDebitAcc;
            arrAmount[0] = mDebitAmt;

            objBody.Book = iCreditAcc;
            arrAmount[1] = arrAmount[0] * decimal.MinusOne;
            // OriginalAmounts is a separate array that starts with the same two values as Amounts.
            objBody.OriginalAmounts = new decimal[] { mDebitAmt, arrAmount[1] };
            objBody.Amounts = arrAmount;
            objBody.FATag = iFATag;
            objBody.InvTag = iInvTag;
            // The due date is not a parameter; it comes from the class member iVoucherDate, so
            // that member must hold the right date before this runs.
            objBody.DueDate = iVoucherDate;
            return objBody;
        }
        /// <summary>
        /// Builds the TransHeader for ChequeDiscounting
        /// </summary>
        /// <param name="iVoucherType"></param>
        /// <param name="iDate"></param>
        /// <param name="iUserId"></param>
        /// <returns></returns>
        private Focus.Transactions.DataStructs.TransHeader FillHeaderDetails_ChequeDiscounting(int iVoucherType, int iDate, string strReassignedVNo, int iUserId)
        {
            TransHeader objTransHeader = new TransHeader();
            VoucherFlags objflags = new VoucherFlags();
            // UpdateFA is the only flag set; all other flags keep their default values.
            objflags.UpdateFA = true;
            objTransHeader.Flags = objflags;
            objTransHeader.DocNo = strReassignedVNo;
            objTransHeader.VoucherType = iVoucherType;
            objTransHeader.Date = iDate;
            objTransHeader.EnteredBy = iUserId;
            return objTransHeader;
        }

        private int CheckOnDeleteVoucher(int iHeaderId, int iUserId, int iCompanyId)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // The header id is formatted straight into the SQL text and looked up as
            // iChangeDiscHeaderId.
            string strSQL = string.Format("select iReverseReceiptHeaderId from cCore_ChequeDiscounting where iChangeDiscHeaderId ={0} ;", iHeaderId);
            // If no row matches, ExecuteScalar returns null and Convert.ToInt32 turns that into 0,
            // so the method returns 0.
            int iCount = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, strSQL));
            if (iCount > 0)
            {
                return 1;// avoid delete vouchers auto generated(Reversing receipt in SRP and Cheque Discouted entry in Law)
            }
            return 0;
        }

        private bool IsSubLedger(int iCompId, Database objDB)
        {
            List<IdNamePair> objList = new List<IdNamePair>();
            // The year comes from FConvert.GetYearId for the company, and the result is true only
            // when bit 524288 is set in iModulesImplemented.
            bool blnIsSubLedger = (Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select iModulesImplemented from tCore_Company_Details with(ReadUnCommitted) where iYearId = {0}", FConvert.GetYearId(iCompId)))) & 524288) > 0;
            objList.Add(new IdNamePair { ID = iCompId, Tag = blnIsSubLedger });
            return blnIsSubLedger;
        }

        /// <summary>
        /// Get PDC VoucherTypes
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="iYearId"></param>
        /// <returns></returns>
        public List<int> GetPDCVoucherTypes(int iCompanyId, int iYearId)
        {
            List<int> arrVoucherTypes = new List<int>();
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                // Each voucher type is masked with 65280, and only types whose masked value is
                // 5888 or 7168 are kept.
                string strQry = string.Format(@"select iVoucherType from cCore_Vouchers_{0} where iVoucherType & {1} in (5888,7168)
                                                    ", iYearId, 65280);
                
                // Rows are read one at a time, and their values are added in the order the reader
                // returns them.
                IDataReader dr = objDB.ExecuteReader(CommandType.Text, strQry);
                while(dr.Read())
                    arrVoucherTypes.Add(Convert.ToInt32(dr["iVoucherType"]));
                dr.Close();
                return arrVoucherTypes;
                
            }
            catch (Exception)
            {
                // On any exception the caller gets whatever was read before the failure, which may
                // be an empty list. No error is raised.
                return arrVoucherTypes;
            }
        }
    }
}
