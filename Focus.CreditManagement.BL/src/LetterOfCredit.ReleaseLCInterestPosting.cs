/*
 * Posts the interest vouchers that build up on a letter of credit, and undoes the postings made
 * when a margin or release voucher is deleted. ReleaseLCInterestPosting loads the LC, works out
 * the principal and the days for the first period, and then loops one period at a time up to the
 * posting date. Each pass posts a voucher through Transactions and records its transaction id in
 * tCore_LCPostingDetails inside the class-level objTrans. It relies on the class fields objDB,
 * objTrans, m_objCalType and bInfPresent. DeleteReleaseLCVoucher works out the type of the voucher
 * being deleted from preference values, then resets or deletes the LC posting rows to match.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security;
using System.Collections.Generic;

using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Synchronization.DataStructs;

using Focus.CreditManagement.DataStructs;
using Focus.DatabaseFactory;
namespace Focus.CreditManagement.BL
{
    public partial class LetterOfCredit : ILetterOfCredit
    {
        /// <summary>
        /// Method To Release LC Interest Posting For LC Release
        /// </summary>
        /// <param name="iLCId"></param>
        /// <param name="strLCVoucherNo"></param>
        /// <param name="iCompanyId"></param>
        /// <param name="iLoginId"></param>
        /// <param name="iLanguageId"></param>
        /// <param name="iBankPaymentType"></param>
        /// <param name="strErrorMsg"></param>
        /// <param name="dInterestAmount"></param>
        /// <param name="bMarginPosting"></param>
        /// <param name="iPostingDate"></param> 
        /// <returns></returns>
        public bool ReleaseLCInterestPosting(int iLCId, string strLCVoucherNo, int iCompanyId, int iLoginId, int iLanguageId, int iBankPaymentType, ref string strErrorMsg, decimal dInterestAmount, 
            bool bMarginPosting, int iPostingDate)
        {
                // objDB and objTrans are fields of the class, not locals, so this call replaces
                // whatever database another method last stored there.
                objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
           
            // The connection is disposed when this block ends, including on the early returns
            // below that skip the Commit.
            using (DbConnection pooledConnection = objDB.CreateConnection())
            {
                pooledConnection.Open();
                // Only the tCore_LCPostingDetails update inside the loop is passed objTrans. The
                // reads and scalar queries in this method go through objDB without it.
                objTrans = pooledConnection.BeginTransaction();
                try                    
                {
                    LetterOfCreditStruct objLOCStruct = new LetterOfCreditStruct();

                    // Every later step reads element [0] of lstLCReleaseDetails and
                    // LCVoucherDetails. If either list is empty, the index throws, and the catch
                    // rolls back and returns the exception message.
                    objLOCStruct = LoadLCVoucherDetails(iCompanyId, iLCId, strLCVoucherNo);

                    // A zero rate means there is nothing to post, so the method succeeds at once
                    // with an empty message and writes no voucher.
                    if (objLOCStruct.lstLCReleaseDetails[0].dInterestRate == 0)
                    {
                        strErrorMsg = string.Empty;
                        return true;
                    }

                    int iNoOfDays = 0;
                    int iClosingDate = 0;
                    decimal dInterestRate = objLOCStruct.lstLCReleaseDetails[0].dInterestRate;
                    int iReleaseDate = objLOCStruct.DateOfIssue;
                    int iPostingDay = 0;
                    decimal dVoucherAmount = 0;
                    decimal dNegotiationVoucherAmount = 0;
                    // iBookBeginningYear starts as the company id and is shifted by the gap
                    // between the current year id and the year held in the LC voucher's
                    // transaction id. It is later passed to LoadVoucherById to find the original
                    // voucher.
                    int iBookBeginningYear = iCompanyId;
                    // Dividing by 2^56 and truncating keeps only the bits of the transaction id
                    // from bit 56 upward, and that value is used as the voucher's year id.
                    double iYearId = Math.Truncate(objLOCStruct.LCVoucherDetails[0].iVoucherTransId / Math.Pow(2, 56));
                    if (iYearId > -1)
                    {
                    // Worked example: if GetYearId returns 5 and the voucher's year id is 3, then
                    // 2 is subtracted from iBookBeginningYear.
                    iBookBeginningYear -= (Focus.Common.DataStructs.FConvert.GetYearId(Convert.ToInt32(iCompanyId)) - (int)iYearId);
                    }
                    if (iPostingDate == 0)
                    {
                        // A posting date of 0 means the caller wants today's date, in the calendar
                        // type held by m_objCalType.
                        iPostingDate = new Focus.Common.DataStructs.Date().GetToday(m_objCalType).Value;
                    }
                    if (!bMarginPosting)
                    {
                        // dInterestAmount acts as the principal that interest is charged on.
                        // Unless this is a margin posting, the margin is taken off first, so
                        // 100000 with a 20000 margin leaves 80000.
                        dInterestAmount = dInterestAmount - objLOCStruct.MarginAmount;
                    }
                    // iDueDate adds TRNOfDays days to a Date built from m_objCalType alone. The
                    // monthly branches compare it with month-end posting days.
                    int iDueDate = (int)new Date(m_objCalType).Add(objLOCStruct.lstLCReleaseDetails[0].TRNOfDays, DateAdd.Day);
                    Focus.Transactions.BL.Transactions objTransactions;
                    Transaction objTransaction;
                    VoucherPostStatus objVoucherStatus;
                    List<TransBody> objBody;

                    // A positive iInterestTransId means interest was already posted. The date of
                    // that voucher becomes both the closing date and the new start, so the next
                    // period begins after it.
                    if (objLOCStruct.lstLCReleaseDetails[0].iInterestTransId > 0)
                    {
                        string strClosingDate = string.Format("select H.iDate from tCore_Data_{0} D Inner Join\r\n                                                                tCore_Header_{0} H On H.iHeaderId=D.iHeaderId Inner Join\r\n                                                                tCore_LCPostingDetails LC on LC.iInterestTransId = D.iTransactionId  where iLCId={1}",
                                                                    Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), iLCId);
                        iClosingDate = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strClosingDate));
                        iReleaseDate = iClosingDate;
                    }
                    if (objLOCStruct.lstLCReleaseDetails[0].iPostingFrequency == 1)//Daily Posting
                    {
                        // Daily posting starts the day after the release or closing date, and each
                        // pass covers a single day.
                        iPostingDay = (int)new Date(iReleaseDate, m_objCalType).Add(1, DateAdd.Day);
                        if (objLOCStruct.lstLCReleaseDetails[0].dTRAmount > 0)
                        {
                            // The query sums the absolute amounts of rows with iType 0 that are
                            // dated before the given date, from the payment or receipt voucher
                            // linked to the LC. It adds only the post-dated amounts of the TR PDC
                            // voucher. Each part is wrapped in IsNull, so the union always gives a
                            // number.
                            string strTRAmount = string.Format(@"Declare @iPayOrRecTransId bigint,@iTRPDCTransId BIGINT
                                                                Set @iPayOrRecTransId =0
                                                                SET @iTRPDCTransId=0

                                                                select  @iPayOrRecTransId=Isnull(iPayOrRecTransId,0),@iTRPDCTransId=iTRPDCTransId from 
		                                                                tCore_LCPostingDetails where iLCId={1}

                                                                Select Sum(AMT) from
                                                                (
                                                                Select Isnull(Abs(Sum(mAmount1)),0) AMT   from tCore_Data_{0} D join tCore_Header_{0} H On H.iHeaderId =D.iHeaderId  
                                                                where D.iHeaderId in (select iHeaderId  from tCore_Data_{0} where iTransactionId  =@iPayOrRecTransId) and iType=0 
                                                                and iDate < {2}
                                                                UNION ALL
                                                                Select IsNull(Abs(Sum(Case When bPdc =0 THEN 0 ELSE mAmount1 END)),0)AMT from tCore_Data_{0} D join tCore_Header_{0} H On 
                                                                H.iHeaderId =D.iHeaderId  
                                                                where D.iHeaderId in (select iHeaderId  from tCore_Data_{0} where iTransactionId  =@iTRPDCTransId) and iType=0
                                                                and iDate < {2}
                                                                ) A",
                                                                Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), iLCId, new Focus.Common.DataStructs.Date().GetToday(m_objCalType).Value);
                            // The sum goes through Convert.ToInt32, so a fractional total is
                            // rounded to a whole number before it is taken off the principal. This
                            // branch measures the TR amount up to today.
                            decimal dTRAmount = (decimal)Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strTRAmount));
                            dInterestAmount = dInterestAmount - dTRAmount;
                        }
                        // For one day the day-weighted principal is the principal itself, for
                        // example 80000 × 1.
                        dNegotiationVoucherAmount = dInterestAmount * 1;
                    }
                    else if (objLOCStruct.lstLCReleaseDetails[0].iPostingFrequency == 2)//Monthly Posting
                    {
                        // Monthly posting starts the day after the release or closing date and
                        // ends at the last day of that month.
                        iReleaseDate = (int)new Date(iReleaseDate, m_objCalType).Add(1, DateAdd.Day);
                        //Monthend date
                        iPostingDay = (int)new Date(iReleaseDate, m_objCalType).Add(System.DateTime.DaysInMonth(new Date(m_objCalType).IntToDate(iReleaseDate).Year, new Date(m_objCalType).IntToDate(iReleaseDate).Month) -
                            new Date(m_objCalType).IntToDate(iReleaseDate).Day, DateAdd.Day);
                        // The LC's release date falls inside this first month, so interest is
                        // counted only up to that release date. For example, a start of 11 March
                        // and a release on 20 March give 20 − 11 + 1 = 10 days.
                        if (iPostingDay > objLOCStruct.lstLCReleaseDetails[0].iReleasedDate
                            && new Date(m_objCalType).IntToDate(iPostingDay).Month == new Date(m_objCalType).IntToDate(objLOCStruct.lstLCReleaseDetails[0].iReleasedDate).Month)
                        {
                            //Same Month but LC it is Don't give the interest for the release month
                            iNoOfDays = Math.Abs(Convert.ToInt32(
                                (new Date(m_objCalType).IntToDate(objLOCStruct.lstLCReleaseDetails[0].iReleasedDate) - new Date(m_objCalType).IntToDate(iReleaseDate)
                                ).TotalDays)) + 1;
                            // dNegotiationVoucherAmount holds principal × days, and the percentage
                            // rate is applied to it later. With 80000 over 10 days it is 800000.
                            dNegotiationVoucherAmount = dInterestAmount * iNoOfDays;
                            //Purchase Month it is
                            if (iPostingDay > iDueDate && new Date(m_objCalType).IntToDate(iPostingDay).Month == new Date(m_objCalType).IntToDate(iDueDate).Month)
                            {
                                // The due date also falls in this month after the release, so the
                                // days from the release date to the due date (both counted) are
                                // added on, using a principal reduced by the TR amount measured up
                                // to the due date.
                                iNoOfDays = Math.Abs(Convert.ToInt32(
                                    (new Date(m_objCalType).IntToDate(iDueDate) - new Date(m_objCalType).IntToDate(objLOCStruct.lstLCReleaseDetails[0].iReleasedDate)
                                    ).TotalDays)) + 1;
                                if (objLOCStruct.lstLCReleaseDetails[0].dTRAmount > 0)
                                {
                                    string strTRAmount = string.Format(@"Declare @iPayOrRecTransId bigint,@iTRPDCTransId BIGINT
                                                                Set @iPayOrRecTransId =0
                                                                SET @iTRPDCTransId=0

                                                                select  @iPayOrRecTransId=Isnull(iPayOrRecTransId,0),@iTRPDCTransId=iTRPDCTransId from 
		                                                                tCore_LCPostingDetails where iLCId={1}

                                                                Select Sum(AMT) from
                                                                (
                                                                Select Isnull(Abs(Sum(mAmount1)),0) AMT   from tCore_Data_{0} D join tCore_Header_{0} H On H.iHeaderId =D.iHeaderId  
                                                                where D.iHeaderId in (select iHeaderId  from tCore_Data_{0} where iTransactionId  =@iPayOrRecTransId) and iType=0 
                                                                and iDate < {2}
                                                                UNION ALL
                                                                Select IsNull(Abs(Sum(Case When bPdc =0 THEN 0 ELSE mAmount1 END)),0)AMT from tCore_Data_{0} D join tCore_Header_{0} H On 
                                                                H.iHeaderId =D.iHeaderId  
                                                                where D.iHeaderId in (select iHeaderId  from tCore_Data_{0} where iTransactionId  =@iTRPDCTransId) and iType=0
                                                                and iDate < {2}
                                                                ) A",
                                                                Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), iLCId, iDueDate);
                                    // This TR query measures up to iDueDate, not today.
                                    decimal dTRAmount = (decimal)Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strTRAmount));
                                    dInterestAmount = dInterestAmount - dTRAmount;
                                }
                                // The first portion keeps the principal from before the TR
                                // reduction. This portion uses the reduced principal because
                                // dInterestAmount was just lowered.
                                dNegotiationVoucherAmount = dNegotiationVoucherAmount + dInterestAmount * iNoOfDays;
                            }
                        }
                        else if (iPostingDay > iDueDate && new Date(m_objCalType).IntToDate(iPostingDay).Month == new Date(m_objCalType).IntToDate(iDueDate).Month)
                        {
                            //Purchase Month it is
                            iNoOfDays = Math.Abs(Convert.ToInt32(
                                        (new Date(m_objCalType).IntToDate(iDueDate) - new Date(m_objCalType).IntToDate(iReleaseDate)
                                        ).TotalDays)) + 1;
                            if (objLOCStruct.lstLCReleaseDetails[0].dTRAmount > 0)
                            {
                                string strTRAmount = string.Format(@"Declare @iPayOrRecTransId bigint,@iTRPDCTransId BIGINT
                                                                Set @iPayOrRecTransId =0
                                                                SET @iTRPDCTransId=0

                                                                select  @iPayOrRecTransId=Isnull(iPayOrRecTransId,0),@iTRPDCTransId=iTRPDCTransId from 
		                                                                tCore_LCPostingDetails where iLCId={1}

                                                                Select Sum(AMT) from
                                                                (
                                                                Select Isnull(Abs(Sum(mAmount1)),0) AMT   from tCore_Data_{0} D join tCore_Header_{0} H On H.iHeaderId =D.iHeaderId  
                                                                where D.iHeaderId in (select iHeaderId  from tCore_Data_{0} where iTransactionId  =@iPayOrRecTransId) and iType=0 
                                                                and iDate < {2}
                                                                UNION ALL
                                                                Select IsNull(Abs(Sum(Case When bPdc =0 THEN 0 ELSE mAmount1 END)),0)AMT from tCore_Data_{0} D join tCore_Header_{0} H On 
                                                                H.iHeaderId =D.iHeaderId  
                                                                where D.iHeaderId in (select iHeaderId  from tCore_Data_{0} where iTransactionId  =@iTRPDCTransId) and iType=0
                                                                and iDate < {2}
                                                                ) A",
                                                                Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), iLCId, iDueDate);
                                decimal dTRAmount = (decimal)Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strTRAmount));
                                dInterestAmount = dInterestAmount - dTRAmount;
                            }
                            dNegotiationVoucherAmount = dInterestAmount * iNoOfDays;
                        }
                        else
                        {
                            // In an ordinary month every day from the start to the month end
                            // counts, so 11 to 31 March is 21 days.
                            iNoOfDays = Math.Abs(Convert.ToInt32(
                                    (new Date(m_objCalType).IntToDate(iPostingDay) - new Date(m_objCalType).IntToDate(iReleaseDate)
                                    ).TotalDays)) + 1;
                            if (objLOCStruct.lstLCReleaseDetails[0].dTRAmount > 0)
                            {
                                string strTRAmount = string.Format(@"Declare @iPayOrRecTransId bigint,@iTRPDCTransId BIGINT
                                                                Set @iPayOrRecTransId =0
                                                                SET @iTRPDCTransId=0

                                                                select  @iPayOrRecTransId=Isnull(iPayOrRecTransId,0),@iTRPDCTransId=iTRPDCTransId from 
		                                                                tCore_LCPostingDetails where iLCId={1}

                                                                Select Sum(AMT) from
                                                                (
                                                                Select Isnull(Abs(Sum(mAmount1)),0) AMT   from tCore_Data_{0} D join tCore_Header_{0} H On H.iHeaderId =D.iHeaderId  
                                                                where D.iHeaderId in (select iHeaderId  from tCore_Data_{0} where iTransactionId  =@iPayOrRecTransId) and iType=0 
                                                                and iDate < {2}
                                                                UNION ALL
                                                                Select IsNull(Abs(Sum(Case When bPdc =0 THEN 0 ELSE mAmount1 END)),0)AMT from tCore_Data_{0} D join tCore_Header_{0} H On 
                                                                H.iHeaderId =D.iHeaderId  
                                                                where D.iHeaderId in (select iHeaderId  from tCore_Data_{0} where iTransactionId  =@iTRPDCTransId) and iType=0
                                                                and iDate < {2}
                                                                ) A",
                                                                Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), iLCId, iPostingDay);
                                decimal dTRAmount = (decimal)Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strTRAmount));
                                dInterestAmount = dInterestAmount - dTRAmount;
                            }
                            dNegotiationVoucherAmount = dInterestAmount * iNoOfDays;
                        }
                    }
                    else//Yearly Posting
                    {
                        // Any frequency other than 1 or 2 reaches this branch. It uses a single
                        // period ending on the posting date and counted from DateOfIssue, with no
                        // +1, so 1 to 31 January gives 30 days.
                        iPostingDay = iPostingDate;
                        iNoOfDays = Math.Abs(Convert.ToInt32(
                             (new Date(m_objCalType).IntToDate(iPostingDate) - new Date(m_objCalType).IntToDate(objLOCStruct.DateOfIssue)
                             ).TotalDays));
                        if (objLOCStruct.lstLCReleaseDetails[0].dTRAmount > 0)
                        {
                            string strTRAmount = string.Format(@"Declare @iPayOrRecTransId bigint,@iTRPDCTransId BIGINT
                                                                Set @iPayOrRecTransId =0
                                                                SET @iTRPDCTransId=0

                                                                select  @iPayOrRecTransId=Isnull(iPayOrRecTransId,0),@iTRPDCTransId=iTRPDCTransId from 
		                                                                tCore_LCPostingDetails where iLCId={1}

                                                                Select Sum(AMT) from
                                                                (
                                                                Select Isnull(Abs(Sum(mAmount1)),0) AMT   from tCore_Data_{0} D join tCore_Header_{0} H On H.iHeaderId =D.iHeaderId  
                                                                where D.iHeaderId in (select iHeaderId  from tCore_Data_{0} where iTransactionId  =@iPayOrRecTransId) and iType=0 
                                                                and iDate < {2}
                                                                UNION ALL
                                                                Select IsNull(Abs(Sum(Case When bPdc =0 THEN 0 ELSE mAmount1 END)),0)AMT from tCore_Data_{0} D join tCore_Header_{0} H On 
                                                                H.iHeaderId =D.iHeaderId  
                                                                where D.iHeaderId in (select iHeaderId  from tCore_Data_{0} where iTransactionId  =@iTRPDCTransId) and iType=0
                                                                and iDate < {2}
                                                                ) A",
                                                                Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), iLCId, iPostingDay);
                            // This TR reduction is measured up to the posting date itself.
                            decimal dTRAmount = (decimal)Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strTRAmount));
                            dInterestAmount = dInterestAmount - dTRAmount;
                        }
                        dNegotiationVoucherAmount = dInterestAmount * iNoOfDays;
                    }

                    // If the first computed posting day does not fall after an interest voucher
                    // already posted, the method returns false without posting. The transaction is
                    // left uncommitted when the connection is disposed.
                    if (iClosingDate > 0 && iPostingDay <= iClosingDate)
                        return false;

                    // Each pass posts one period and then moves iPostingDay on. A monthly period
                    // whose month end falls after iPostingDate is not posted, so a partly elapsed
                    // month waits for a later run.
                    while (iPostingDay <= iPostingDate)
                    {
                        // The annual rate is read again on every pass, so the division below never
                        // builds on the previous pass's result.
                        dInterestRate = objLOCStruct.lstLCReleaseDetails[0].dInterestRate;
                        // Comput appropriate Interest rate based on Interest Calculation method and year
                        if (objLOCStruct.lstLCReleaseDetails[0].iInterestCal == 2) //Pea Rate
                        {
                            // Method 2 spreads the rate over the days in the posting day's month,
                            // so 12 in a 31-day month becomes about 0.387 per day.
                            dInterestRate = dInterestRate / DateTime.DaysInMonth(new Date(m_objCalType).IntToDate(iPostingDay).Year, new Date(m_objCalType).IntToDate(iPostingDay).Month);
                        }
                        else if (objLOCStruct.lstLCReleaseDetails[0].iInterestCal == 3) //LibroTypeRate
                        {
                            // Method 3 divides by the days between the current system time and
                            // three months after it, for example 92. The divisor follows the
                            // clock, not the posting day.
                            int iMonthDays = Convert.ToInt32((new Date(m_objCalType).IntToDate(Date.DateToInt(System.DateTime.Now.AddMonths(3)))
                                                                - new Date(m_objCalType).IntToDate(Date.DateToInt(System.DateTime.Now))
                                                                ).TotalDays);
                            dInterestRate = dInterestRate / iMonthDays;
                        }
                        else if(objLOCStruct.lstLCReleaseDetails[0].iInterestCal == 4) //Actual by 365
                        {
                            // Method 4 divides by 366 or 365 according to whether the current
                            // system year is a leap year, not the posting day's year. Any other
                            // iInterestCal value leaves the rate as it is.
                            if(DateTime.IsLeapYear(System.DateTime.Now.Year))
                            {
                                dInterestRate = dInterestRate / 366;
                            }
                            else
                            {
                                dInterestRate = dInterestRate / 365;
                            }
                        }
                        // Worked example: with principal-days 80000, rate 12 and method 4 in a
                        // common year, 80000 × (12/365) / 100 ≈ 26.30.
                        dVoucherAmount = (dNegotiationVoucherAmount * dInterestRate) / 100;
                        // A zero or negative amount ends the loop through the break below, and the
                        // vouchers already posted in this call are still committed.
                        if(dVoucherAmount > 0)
                        {
                            objTransactions = new Focus.Transactions.BL.Transactions();
                            objTransaction = new Transaction();
                            objVoucherStatus = new VoucherPostStatus();
                            objBody = new List<TransBody>();

                            objTransactions.bInfPresent = bInfPresent;
                            // The document fields of the bank payment type are fetched on every
                            // pass and passed to both extra-field fillers.
                            VWVoucherFields[] objFields = new VoucherWiz().GetDocFields(iBankPaymentType, iCompanyId, iLoginId, iLanguageId);
                            string strRemarks = string.Empty;
                            // The high byte of the LC voucher type picks the remark prefix that
                            // goes in front of the invoice number.
                            if ((objLOCStruct.LCVoucherDetails[0].iVouchertype & 0xFF00) == 0x0A00)
                            {
                                strRemarks = "PO No:" + objLOCStruct.LCVoucherDetails[0].InvoiceNo;
                            }
                            else
                            {
                                strRemarks = "PV No:" + objLOCStruct.LCVoucherDetails[0].InvoiceNo;
                            }
                            objTransaction.Header = FillReleaseLCInterestHeader(iBankPaymentType, iPostingDay, objLOCStruct.LCType, iLoginId, objLOCStruct.VoucherID);
                            // This new flags object replaces the one that
                            // FillReleaseLCInterestHeader put on the header, so the posted header
                            // carries only what is set here.
                            VoucherFlags objFlag = new VoucherFlags();
                            objFlag.Suspended = false;
                            objTransaction.Header.Flags = objFlag;
                            objBody = new List<TransBody>();
                            // When the high byte of the payment type matches, a single line is
                            // written with the interest account and the issuing bank and a
                            // negative amount. Otherwise two lines are written, the bank with the
                            // positive amount and the interest account with the negative one, so
                            // they net to zero.
                            if (Convert.ToInt32(iBankPaymentType & 0xFF00) == 0x1300)
                            {
                                objBody.Add(FillReleaseLCBody(objLOCStruct.lstLCReleaseDetails[0].iInterestAccount, objLOCStruct.IssuingBank, -dVoucherAmount, 0, 0, false, 0, iPostingDay, objLOCStruct.CurrencyID, Convert.ToDecimal(objLOCStruct.ExchangeRate)));
                            }
                            else
                            {
                                objBody.Add(FillReleaseLCBody(objLOCStruct.IssuingBank, 1, dVoucherAmount, 0, 0, false, 0, iPostingDay, objLOCStruct.CurrencyID, Convert.ToDecimal(objLOCStruct.ExchangeRate)));
                                objBody.Add(FillReleaseLCBody(objLOCStruct.lstLCReleaseDetails[0].iInterestAccount, 1, -dVoucherAmount, 0, 0, false, 0, iPostingDay, objLOCStruct.CurrencyID, Convert.ToDecimal(objLOCStruct.ExchangeRate)));
                            }
                            objTransaction.BodyData = objBody.ToArray();

                            // The header and every body line get the same "Interest Payment" extra
                            // fields and remarks.
                            objTransaction.HeaderExtra = FillReleaseLCHeaderExtra(iBankPaymentType, "Interest Payment", objFields, strRemarks);
                            for (int i = 0; i < objTransaction.BodyData.Count(); i++)
                            {
                                objTransaction.BodyData[i].BodyExtra = FillReleaseLCBodyExtra(iBankPaymentType, "Interest Payment", objFields, strRemarks);
                            }

                            //Tag purpose
                            Transaction objTag;
                            objTag = new Transaction();
                            // The original LC voucher is loaded only to copy its tags. It is
                            // looked up with the book-beginning year worked out earlier, and it
                            // must have at least one body line because element [0] is read.
                            objTag = objTransactions.LoadVoucherById(objLOCStruct.LCVoucherDetails[0].iVouchertype, objLOCStruct.LCVoucherDetails[0].iHeaderId, 0, iBookBeginningYear, iLoginId, false, false, true);
                            //Body Details
                            for (int j = 0; j < objTransaction.BodyData.Count(); j++)
                            {
                                // An FA tag set on the LC itself wins. Otherwise the first line of
                                // the original voucher supplies it, while the inventory tag and
                                // other tags always come from the original voucher.
                                if (objLOCStruct.FATag > 0)
                                {
                                    objTransaction.BodyData[j].FATag = objLOCStruct.FATag;
                                }
                                else
                                {
                                    objTransaction.BodyData[j].FATag = objTag.BodyData[0].FATag;
                                }
                                objTransaction.BodyData[j].InvTag = objTag.BodyData[0].InvTag;
                                objTransaction.BodyData[j].Tags = objTag.BodyData[0].Tags;

                                objTransaction.BodyData[j].Sales = new TransSales();
                            }
                            // PostVoucher receives strErrorMsg by ref, so on failure it holds
                            // whatever message the posting code set.
                            objVoucherStatus = objTransactions.PostVoucher(objTransaction, 0, iCompanyId, iLoginId, ref strErrorMsg, false, false, 0);

                            if (objVoucherStatus != null && objVoucherStatus.Posted)
                            {
                                // Only the first transaction id of the new voucher is stored. The
                                // update runs inside objTrans, so it commits or rolls back
                                // together with the rest of this call.
                                objLOCStruct.lstLCReleaseDetails[0].iInterestTransId = objVoucherStatus.TransIds[0];
                                string strUpdateLCVoucher = string.Format(@"Update tCore_LCPostingDetails Set iInterestTransId={0}
                                    where iLCId = {1}", objLOCStruct.lstLCReleaseDetails[0].iInterestTransId, iLCId);
                                objDB.ExecuteNonQuery(objTrans, CommandType.Text, strUpdateLCVoucher);
                                // On success strErrorMsg is overwritten with the voucher number,
                                // so after the loop the caller gets the number of the last voucher
                                // posted.
                                strErrorMsg = objVoucherStatus.VoucherNo;

                                //Nextdate set for Looping
                                if (objLOCStruct.lstLCReleaseDetails[0].iPostingFrequency == 1)
                                {
                                    iPostingDay = (int)new Date(iPostingDay, m_objCalType).Add(1, DateAdd.Day);
                                    // Later daily passes reuse the principal as already reduced.
                                    // The TR amount is not queried again inside the loop.
                                    dNegotiationVoucherAmount = dInterestAmount * 1;
                                }
                                else if (objLOCStruct.lstLCReleaseDetails[0].iPostingFrequency == 2)
                                {
                                    // The next month starts the day after the month end just
                                    // posted, and its month end becomes the new iPostingDay. The
                                    // release-month and due-month checks used before the loop are
                                    // repeated here.
                                    iReleaseDate = (int)new Date(iPostingDay, m_objCalType).Add(1, DateAdd.Day);
                                    //Monthend date
                                    iPostingDay = (int)new Date(iReleaseDate, m_objCalType).Add(System.DateTime.DaysInMonth(new Date(m_objCalType).IntToDate(iReleaseDate).Year, new Date(m_objCalType).IntToDate(iReleaseDate).Month) -
                                        new Date(m_objCalType).IntToDate(iReleaseDate).Day, DateAdd.Day);
                                    if (iPostingDay > objLOCStruct.lstLCReleaseDetails[0].iReleasedDate)
                                    {
                                        //Same Month but LC Not Release it is Don't give the interest for the release month
                                        if (new Date(m_objCalType).IntToDate(iPostingDay).Month == new Date(m_objCalType).IntToDate(objLOCStruct.lstLCReleaseDetails[0].iReleasedDate).Month)
                                        {
                                            // Days counted only up to the LC's release date, as in
                                            // the first period.
                                            iNoOfDays = Math.Abs(Convert.ToInt32(
                                                (new Date(m_objCalType).IntToDate(objLOCStruct.lstLCReleaseDetails[0].iReleasedDate) - new Date(m_objCalType).IntToDate(iReleaseDate)
                                                ).TotalDays)) + 1;
                                            dNegotiationVoucherAmount = dInterestAmount * iNoOfDays;
                                            //Purchase Month it is
                                            if (iPostingDay > iDueDate && new Date(m_objCalType).IntToDate(iPostingDay).Month == new Date(m_objCalType).IntToDate(iDueDate).Month)
                                            {
                                                iNoOfDays = Math.Abs(Convert.ToInt32(
                                                    (new Date(m_objCalType).IntToDate(iDueDate) - new Date(m_objCalType).IntToDate(objLOCStruct.lstLCReleaseDetails[0].iReleasedDate)
                                                    ).TotalDays)) + 1;
                                                dNegotiationVoucherAmount = dNegotiationVoucherAmount + dInterestAmount * iNoOfDays;
                                            }
                                            // continue goes back to the loop test, so this day
                                            // count is used for the next voucher and the general
                                            // count further down is skipped.
                                            continue;
                                        }
                                    }
                                    //Purchase Month it is
                                    if (iPostingDay > iDueDate)
                                    {
                                        if (new Date(m_objCalType).IntToDate(iPostingDay).Month == new Date(m_objCalType).IntToDate(iDueDate).Month)
                                        {
                                            // The due date falls in the month being posted, so the
                                            // days are counted only up to it.
                                            iNoOfDays = Math.Abs(Convert.ToInt32(
                                                        (new Date(m_objCalType).IntToDate(iDueDate) - new Date(m_objCalType).IntToDate(iReleaseDate)
                                                        ).TotalDays)) + 1;
                                            dNegotiationVoucherAmount = dInterestAmount * iNoOfDays;
                                            continue;
                                        }
                                    }
                                    // In an ordinary month the days run from the day after the
                                    // last month end up to this month end.
                                    iNoOfDays = Math.Abs(Convert.ToInt32(
                                        (new Date(m_objCalType).IntToDate(iPostingDay) - new Date(m_objCalType).IntToDate(iReleaseDate)
                                        ).TotalDays)) + 1;
                                    dNegotiationVoucherAmount = dInterestAmount * iNoOfDays;
                                }
                                else
                                {
                                    // After one single-period voucher, the next day is set after
                                    // the posting date, which ends the loop.
                                    iPostingDay = (int)new Date(iPostingDate, m_objCalType).Add(1, DateAdd.Day);
                                }
                            }
                            else
                            {
                                // A failed or null post status rolls back every voucher and link
                                // update made in this call.
                                objTrans.Rollback();
                                return false;
                            } 
                        }
                        else
                        {
                            break;
                        }
                    }
                    // The commit runs only while the connection is still open. The return paths
                    // earlier in the method never reach it.
                    if (pooledConnection.State != ConnectionState.Closed)
                    {
                        objTrans.Commit();
                        pooledConnection.Close();
                    }
                }
                catch (Exception e)
                {
                    // Any exception rolls back the whole run, and the caller receives only the
                    // exception message.
                    objTrans.Rollback();
                    strErrorMsg = e.Message.ToString();
                    return false;
                }
            }
            // Reached after a commit, including when the loop posted nothing because the first
            // amount was not positive.
            return true;
        }
        #region  VoucherPosting For ReleaseLC Interest
        /// <summary>
        ///  Create transaction head for posting in release LC voucher
        /// </summary>
        /// <param name="iVoucherType"></param>
        /// <param name="iDate"></param>
        /// <param name="iLCNo"></param>
        /// <param name="iLoginID"></param>
        /// <param name="iLCType"></param>
        /// <returns></returns>
        private TransHeader FillReleaseLCInterestHeader(int iVoucherType, int iDate, short iLCType, int iLoginID, int iLCNo)
        {
            // Fills only the fields the interest voucher needs. The iLCNo argument receives the
            // LC's VoucherID from the caller, DocNo is left blank, and the flags set here are
            // later replaced by the caller.
            TransHeader objHead = new TransHeader();
            VoucherFlags objFlags = new VoucherFlags();
            objFlags.UpdateFA = true;
            //Initiliaze value
            objHead.Flags = objFlags;
            objHead.DocNo = "";
            objHead.VoucherType = iVoucherType;
            objHead.Date = iDate;
            objHead.EnteredBy = iLoginID;
            objHead.LC = iLCNo;
            return objHead;
        }
        #endregion
        #region Delete Release LC Voucher
        /// <summary>
        /// Works out whether the voucher being deleted is the LC's margin receipt or release
        /// receipt, then clears the LC posting rows and status that point to it. It returns false
        /// with a message when a TR PDC transaction still uses the LC.
        /// </summary>
        public bool DeleteReleaseLCVoucher(long iTransactionId,int iUserId, int iCompanyId,
                                       ref string strErrMsg, Database objDB)
        {
            try
            {
                // This parameter hides the class's objDB field, so a null argument leads to a
                // local database and leaves the field untouched.
                if (objDB == null)
                {
                    objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                // The header id comes from the year's data table, and the voucher type, number and
                // preference values are then read with it.
                string strVouchertypeQuery = string.Format(@"Select iHeaderId from tCore_Data_{0} where iTransactionId={1};",
                                                Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), iTransactionId);
                int iHeaderId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strVouchertypeQuery));
                strVouchertypeQuery = string.Format(@"Select iVoucherType from tCore_Header_{0}  
                                                             where iHeaderId={1};",
                                                             Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), iHeaderId);
                int iVoucherType = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strVouchertypeQuery));
                // The preference value gives the voucher type used for margin receipts. The
                // release receipt type below is read the same way, and the voucher's type is
                // compared with both.
                strVouchertypeQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                                                Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId),
                //to get the LC Module id and not the year id
                Convert.ToInt32(PreferenceCategories.LetterOfCredit), Convert.ToInt32(Focus.TranSettings.DataStructs.LetterOfCredit.MarginReceiptType));
                int iMarginVoucherType = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strVouchertypeQuery));
                strVouchertypeQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};",
                                                Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId),
                //to get the LC Module id and not the year id
                Convert.ToInt32(PreferenceCategories.LetterOfCredit), Convert.ToInt32(Focus.TranSettings.DataStructs.LetterOfCredit.ReleaseReceiptType));
                int iReleaseVoucherType = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strVouchertypeQuery));
                string strVoucherNo = string.Format(@"Select sVoucherNo sVoucherNo from tCore_Header_{0}  
                                                            where iHeaderId={1};",
                                                            Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), iHeaderId);
                string voucherNo = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strVoucherNo));
                // The margin receipt type is checked first, so if both preferences hold the same
                // type, only this branch runs.
                if (iMarginVoucherType == iVoucherType)
                {
                    // The LC is found through the posting row whose iPayOrRecTransId equals the
                    // deleted transaction.
                    strVouchertypeQuery = string.Format(@"select iLCId from tCore_LCPostingDetails where iPayOrRecTransId = {0};", iTransactionId);
                    int iLCId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strVouchertypeQuery));

                    strVouchertypeQuery = string.Format(@"select iTRPDCTransId from tCore_LCPostingDetails where iLCId = {0}", iLCId);
                    // Convert.ToInt64 turns a missing row into 0, so an LC with no TR PDC
                    // transaction recorded gets its posting row deleted and its status set back to
                    // 0.
                    if (Convert.ToInt64(objDB.ExecuteScalar(CommandType.Text, strVouchertypeQuery)) == 0)
                    {
                        strVouchertypeQuery = string.Format(@"delete from tCore_LCPostingDetails where iLCId = {0}", iLCId);
                        objDB.ExecuteNonQuery(CommandType.Text, strVouchertypeQuery);

                        strVouchertypeQuery = string.Format(@"update mCore_LetterOfCredit set iStatusID=0 where iLetterOfCreditId= {0}", iLCId);
                        objDB.ExecuteNonQuery(CommandType.Text, strVouchertypeQuery);
                    }
                    else
                    {
                        // A recorded TR PDC transaction blocks the delete, and nothing has been
                        // changed by this point.
                        strErrMsg = "Voucher Can't be Deleted as it is used in other Transaction";
                        return false;
                    }
                }
                else if (iReleaseVoucherType == iVoucherType)
                {
                    // In the release case the LC is matched on iMarginTransId.
                    strVouchertypeQuery = string.Format(@"select iLCId from mCore_LetterOfCredit where iMarginTransId = {0};", iTransactionId);
                    int iLCId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strVouchertypeQuery));
                    strVouchertypeQuery = string.Format(@"select Count(*) from tCore_LCPostingDetails where iLCId = {0}", iLCId);
                    // With no posting row for the LC, only the LC's link to the transaction is
                    // cleared.
                    if (Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strVouchertypeQuery)) == 0)
                    {
                        strVouchertypeQuery = string.Format(@"update mCore_LetterOfCredit set iMarginTransId=0 where iLetterOfCreditId= {0}", iLCId);
                        objDB.ExecuteNonQuery(CommandType.Text, strVouchertypeQuery);
                    }
                    else
                    {
                        // The payment or receipt transaction is read before the posting row is
                        // deleted, because its voucher number is needed to delete that voucher.
                        strVouchertypeQuery = string.Format(@"select iPayOrRecTransId from tCore_LCPostingDetails where iLCId = {0}", iLCId);
                        long iPayOrRecTransId = Convert.ToInt64(objDB.ExecuteScalar(CommandType.Text, strVouchertypeQuery));
                        strVouchertypeQuery = string.Format(@"select iTRPDCTransId from tCore_LCPostingDetails where iLCId = {0}", iLCId);
                        if (Convert.ToInt64(objDB.ExecuteScalar(CommandType.Text, strVouchertypeQuery)) == 0)
                        {
                            strVoucherNo = string.Format(@"Select sVoucherNo sVoucherNo from tCore_Header_{0} H Inner Join 
                                                            tCore_Data_{0} D On D.iHeaderId=H.iHeaderId  
                                                            where D.iTransactionId={1};",
                                                            Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), iPayOrRecTransId);
                            voucherNo = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, strVoucherNo));
                            Focus.Transactions.BL.Transactions objtran = new Focus.Transactions.BL.Transactions(); 
                            // The linked voucher is deleted under the margin receipt type before
                            // the posting row and the LC status are reset.
                            objtran.DeleteVoucher(iMarginVoucherType, voucherNo, 0,iCompanyId, iUserId);
                            strVouchertypeQuery = string.Format(@"delete from tCore_LCPostingDetails where iLCId = {0}", iLCId);
                            objDB.ExecuteNonQuery(CommandType.Text, strVouchertypeQuery);
                            // Status and margin link are both cleared, so the LC is back to its
                            // state before the margin or release was posted.
                            strVouchertypeQuery = string.Format(@"update mCore_LetterOfCredit set iStatusID=0, iMarginTransId=0 where iLetterOfCreditId= {0}", iLCId);
                            objDB.ExecuteNonQuery(CommandType.Text, strVouchertypeQuery);
                        }
                        else
                        {
                            strErrMsg = "Voucher Can't be Deleted as it is used in other Transaction";
                            return false;
                        }
                    }
                }
                // A voucher whose type matches neither preference changes nothing and still
                // returns true.
                return true;
            }
            catch (Exception)
            {
                // Each statement above runs without a shared transaction, so changes made before
                // an exception stay in place. The method returns false and leaves strErrMsg
                // untouched.
                return false;
            }
        }
        #endregion
    }
}
