/*
 * Builds the parts of a release voucher for a letter of credit: one bill-adjustment record, the
 * transaction header, a two-sided body line, and the header and body extra fields that carry
 * narration text. The bill record reads two year-specific preferences through the class field
 * objDB to pick its currency. The header uses the class field m_objCalType for the date when the
 * letter is a sales one. The two extra-field builders filter voucher field definitions by bit
 * flags and fill narration fields with the purchase order number joined to the voucher narration.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CreditManagement.DataStructs;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;

namespace Focus.CreditManagement.BL
{
    public partial class LetterOfCredit : ILetterOfCredit
    { 
        #region Private Methods
        /// <summary>
        /// Returns a one-element array holding a bill adjustment against the customer account with
        /// no reference (iRef and iRefType 0). iCompanyId is used only to pick the year-suffixed
        /// preference table.
        /// </summary>
        private BillAdjustment[] BillWiseDetails(int iCompanyId, int iCustAccount, decimal dAmount, int iAccount, int iDueDate,int iInvoiceCurrency)
        {
            string strSql = "";
            BillAdjustment objDRAmount = new BillAdjustment();
            objDRAmount.iRef = 0;
            objDRAmount.iRefType = 0;
            objDRAmount.iCode = iCustAccount;
            objDRAmount.iAccount = iAccount;
            objDRAmount.dDueDate = iDueDate;
            objDRAmount.iProduct = 0;
            objDRAmount.sNarration = "";
            objDRAmount.NegetiveAmount = false;
            bool blnMaintinINVCurrency = false;
            int iCurrency = 0;
            
            strSql = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", FConvert.GetYearId(iCompanyId), (int)eCoreControl.AccountsCombined, (int)eCoreGeneralAC.MaintainInInvoiceCurrency);
            // Convert.ToBoolean on a null result (no preference row) yields false.
            blnMaintinINVCurrency = Convert.ToBoolean(objDB.ExecuteScalar(CommandType.Text, strSql));

            string strCurrency = string.Empty;
            strCurrency = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", FConvert.GetYearId(iCompanyId), (int)eCoreControl.AccountingCore, (int)eCoreAccountingCore.BaseCurrency);
            // Convert.ToInt32 on a null result yields 0, so a missing base-currency preference
            // gives currency 0.
            iCurrency = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strCurrency));

            // The sign is dropped, so an amount of -250 is stored as 250.
            objDRAmount.mBATDBaseCurrency = Convert.ToDecimal(Math.Abs(dAmount));
            objDRAmount.MaintainInInviceCurrency = blnMaintinINVCurrency;
            // Uses the invoice currency when the preference is set, otherwise the base currency
            // read above.
            objDRAmount.iCurrencyId = (blnMaintinINVCurrency == true) ? iInvoiceCurrency : iCurrency;
            objDRAmount.iMasterTypeId = 0;
            objDRAmount.iTag = 0;    
             
            
            return new BillAdjustment[] { objDRAmount};
        }
        /// <summary>
        /// Builds a header with the financial-accounts update flag on, an empty document number,
        /// source LC and the LC number attached.
        /// </summary>
        private TransHeader FillReleaseLCHeader(int iVoucherType, int iDate, short iLCType, int iLoginID,int iLCNo)
        {
            TransHeader objTransHeader = new TransHeader();
            objTransHeader.Flags = new VoucherFlags() { UpdateFA = true };
            objTransHeader.DocNo = "";
            objTransHeader.VoucherType = iVoucherType;
            // Sales letters of credit are dated today in the class calendar type; all other types
            // use the date passed in.
            if (Convert.ToInt32(iLCType) == (int)DefaultLetterOfCredit.Sales)
            {
                objTransHeader.Date = Convert.ToInt32(new Date().GetToday(m_objCalType));
            }
            else
            {
                objTransHeader.Date = iDate;
            }
            objTransHeader.EnteredBy = iLoginID;
            objTransHeader.LC = iLCNo;
            objTransHeader.Source = VoucherSource.LC;
            return objTransHeader;
        }
        /// <summary>
        /// Code receives the debit account and Book the credit account; the amount pair is equal
        /// and opposite, so 500 becomes {500, -500}.
        /// </summary>
        private TransBody FillReleaseLCBody(int iDebitAcc, int iCreditAcc, decimal mDebitAmt, int iFATag, int iInvTag, bool bPDC, int iDueDate, int iReleaseDate,int iCurrencyID,decimal dExchangeRate)
        {
            decimal[] Amount = new decimal[2];
            TransBody objTransBody = new TransBody();
            objTransBody.Code = iDebitAcc;
            objTransBody.Book = iCreditAcc;
            Amount[0] = mDebitAmt;
            Amount[1] = (Amount[0] * (-1));
            // OriginalAmounts holds the same values as Amounts but in its own array instance.
            objTransBody.OriginalAmounts = new decimal[2] { mDebitAmt , Amount[1]};
            objTransBody.Amounts = Amount;
            objTransBody.FATag = iFATag;
            objTransBody.InvTag = iInvTag;
            // A zero due date falls back to the release date.
            objTransBody.DueDate = iDueDate == 0 ? iReleaseDate : iDueDate;
            // Currency and exchange rate are set only for a positive currency id; otherwise they
            // keep the TransBody defaults.
            if (iCurrencyID > 0) 
            {
                objTransBody.CurrencyId = iCurrencyID;
                objTransBody.ExchangeRate = dExchangeRate;
            }
            return objTransBody;
        }
        /// <summary>
        /// Keeps only fields whose iFieldId has the NarrationVal bit of ERP_LC_VoucherFields_Value;
        /// returns null when the field list is null or empty, or when any exception escapes.
        /// </summary>
        private IdNamePair[] FillReleaseLCHeaderExtra(int iVoucherType, string strVoucherNarration, VWVoucherFields[] arrVWVVoucherFields, string strPurchaseOrderNumber)
        {
            try
            {
                IdNamePair[] arrHeaderExtra = null;
                object objTag = null;

                if (arrVWVVoucherFields != null && arrVWVVoucherFields.Length > 0)
                {
                    arrHeaderExtra = arrVWVVoucherFields.ToArray().Where(p => ((p.iFieldId & (int)ERP_LC_VoucherFields_Value.NarrationVal) > 0)).
                       ToArray().Select(p => new IdNamePair { ID = p.iFieldId, Name = p.sFieldName }).ToArray();
                }
               
                if (arrHeaderExtra != null && arrHeaderExtra.Count() > 0)
                {
                    for (int iExtraHdr = 0; iExtraHdr < (arrHeaderExtra.Count()); iExtraHdr++)
                    {
                        try
                        {
                            objTag = null;

                            // Matching is case-insensitive, so "Narration" and "sNarration" both
                            // get "PO12 : Release" for order PO12 and narration Release; other
                            // fields get a null Tag.
                            if (arrHeaderExtra[iExtraHdr].Name.ToUpper() == "NARRATION" || arrHeaderExtra[iExtraHdr].Name.ToUpper() == "SNARRATION")
                            {
                                objTag = strPurchaseOrderNumber + " : " + strVoucherNarration;

                            }
                        }
                        catch
                        {
                            // If reading the name throws, for example on a null Name, the Tag
                            // becomes a plain object instead of text.
                            objTag = new object();
                        }
                        arrHeaderExtra[iExtraHdr].Tag = objTag;
                    }
                }
                return arrHeaderExtra;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as the header version, but the filter uses ERP_LC_FieldsType_Value and keeps fields
        /// carrying either the NarrationAC or the NarrationVal bit.
        /// </summary>
        private IdNamePair[] FillReleaseLCBodyExtra(int iVoucherType, string strVoucherNarration, VWVoucherFields[] arrVWVVoucherFields, string strPurchaseOrderNumber)
        {
            try
            {
                IdNamePair[] arrBodyExtra = null;
                object objTag = null;

                if (arrVWVVoucherFields != null && arrVWVVoucherFields.Length > 0)
                {
                    arrBodyExtra = arrVWVVoucherFields.ToArray().Where(p => (p.iFieldId & (int)ERP_LC_FieldsType_Value.NarrationAC) > 0 || (p.iFieldId & (int)ERP_LC_FieldsType_Value.NarrationVal) > 0).
                        ToArray().Select(p => new IdNamePair { ID = p.iFieldId, Name = p.sFieldName }).ToArray();
                }
                
                // With a null or empty field list arrBodyExtra stays null, Count() throws, and the
                // outer catch returns null.
                for (int iExtraBody = 0; iExtraBody < arrBodyExtra.Count(); iExtraBody++)
                {
                    try
                    {
                        objTag = null;
                        if (arrBodyExtra[iExtraBody].Name.ToUpper() == "NARRATION" || arrBodyExtra[iExtraBody].Name.ToUpper() == "SNARRATION")
                        {
                            objTag = strPurchaseOrderNumber + " : " + strVoucherNarration;

                        }
                    }
                    catch
                    {
                        objTag = new object();
                    }
                    arrBodyExtra[iExtraBody].Tag = objTag;
                }
                return arrBodyExtra;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
    }
}
