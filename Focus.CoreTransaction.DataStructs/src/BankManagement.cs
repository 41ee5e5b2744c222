/*
 * Holds plain serializable data for bank payment handling, with no methods or shared state, so no
 * call order applies: pending-instruction history rows, a date, account and status filter, a
 * payment row that carries both debit and credit bank fields, bank and account registration
 * records, outgoing payment and reconcile requests with their response shapes, key, corporate,
 * beneficiary and account records, a five-string result and PDC conversion settings. The types are
 * linked only by repeated field names and by FluxPayBeneficiary holding a list of
 * FluxPayBenefAccount. Every class except FPaymentIds and MerchantRegistrationDtls carries
 * [Serializable], and only PDCConversionDetails is a data contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.CoreTransaction.DataStructs;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// [Serializable] lets runtime formatters such as BinaryFormatter write the backing field of
    /// every auto-property; iReqId and sInstrFailErrorCode appear here with the same names and
    /// string type as on IssuePaymentToBankDtls.
    /// </summary>
    [Serializable]
    public class InstructionPendingHistory
    {

        /// <summary>
        /// iReqId and iUTRNumber are strings despite their prefix, so as text "007" and "7" are
        /// different values.
        /// </summary>
        public string iReqId { get; set; }
        public string iUTRNumber { get; set; }
        public string sMessage { get; set; }
        /// <summary>
        /// Creation and modification are each stored as a separate int date and int time, and a new
        /// instance holds 0 in all four until they are set.
        /// </summary>
        public int iCreatedDate { get; set; }
        public int iCreatedTime { get; set; }
        public string sInstrFailErrorCode { get; set; }

        public int iModifiedDate { get; set; }

        public int iModifiedTime { get; set; }
      
    }

    /// <summary>
    /// A new filter holds 0 in every int field and null in sStatus, so a consumer has to tell an
    /// unset value from a real 0 itself; the dates are ints, not DateTime.
    /// </summary>
    [Serializable]
    public class IssuePaymentBankFilter
    {
        public int iStartDate { get; set; }

        public int iEndDate { get; set; }

        public int  iBankAccountId{ get; set; }

        public int  iVendorAccountId { get; set; }

        public string  sStatus { get; set; }

    }

    /// <summary>
    /// Each debit field sits beside its credit counterpart (account number, payee name, IFSC code);
    /// iTransactionId is long while iHeaderId, iId and iBodyId are int, and iReconcileId is a
    /// string despite its prefix.
    /// </summary>
    [Serializable]
    public class IssuePaymentToBankDtls
    {
        public int iHeaderId { get; set; }
        public long iTransactionId { get; set; }
        public string  iReconcileId { get; set; }
        public string iReqId { get; set; }
        public string CustomerId { get; set; }
        public string UserId { get; set; }
        public int iId { get; set; }
        public int iBodyId { get; set; }
        public int iVendorAccountId { get; set; }
        public string sVendorAccountName { get; set; }
        /// <summary>
        /// Amount is decimal, so 0.10 + 0.20 gives exactly 0.30; IssueBankPayments carries its
        /// amount as a string, so moving a value across needs an explicit format, because
        /// decimal.ToString() without arguments follows the current culture.
        /// </summary>
        public Decimal Amount { get; set; }
        public int iDate { get; set; }
        public int iDueDate { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherNo { get; set; }
        public int iCode { get; set; }
        public int iBookNo { get; set; }
        public string sNarration { get; set; }
        public int iStatus { get; set; }


        public string sCreditBankAccountNumber { get; set; }
        public string sDebitBankAccountNumber { get; set; }


        public string sCreditPayeeName { get; set; }
        public string sDebitPayeeName { get; set; }

        
        public string sCreditIFSCCode { get; set; }
        public string sDebitIFSCCode { get; set; }  

        public string sInstrFailErrorCode { get; set; }

        public bool bEnableInsFailed { get; set; } // this flag will be false during create if reqId is not generated.If reqId is generated it will be true - to enable insfailed on manual status change.

        public string TransType { get; set; }

        public bool EnableOtp { get; set; }

        /// <summary>
        /// URN and UniqueId match the URN and UNIQUEID fields of IssueBankPayments and its response
        /// by name, differing only in letter case; VendorId is an int like
        /// IssueBankPayments.Vendor.
        /// </summary>
        public string URN { get; set; }

        public string UniqueId { get; set; }

        public int VendorId { get; set; }

    } 

    /// <summary>
    /// Has the same ids and flags as RegisteredBank plus sPin and sCPin; RegisteredBank lacks those
    /// two and adds sBankAccNo, so copying one into the other has to drop or fill those fields.
    /// </summary>
    [Serializable]
    public class onlineBankDetails
    {

        public int iId { get; set; }

        public int iBankId { get; set; }

        public int iAccountId { get; set; }

        public string sCustomerId { get; set; }

        public string sUserId { get; set; }

        public int iStatus { get; set; }

        public string sLogInId { get; set; }

        public string sPin { get; set; }

        public string sCPin { get; set; }

        public bool bOtp { get; set; }

        public string sEncryptedUserId { get; set; }

        public string sURN { get; set; }
       
   
    }

    [Serializable]
    public class RegisteredBank
    {

        public int iId { get; set; }

        public int iBankId { get; set; }

        public int iAccountId { get; set; }

        public string sCustomerId { get; set; }

        public string sUserId { get; set; }

        public int iStatus { get; set; }

        public string  sLogInId { get; set; }

        public bool bOtp { get; set; }

        public string sEncryptedUserId { get; set; }

        public string sURN { get; set; }

        public string sBankAccNo { get; set; }
        
        
      
    }



    /// <summary>
    /// The amount travels as decimal txAmt with its currency code kept apart in amtCcy; debit and
    /// credit accounts are string codes here, while FPaymentIds holds int ids and an int Currency.
    /// </summary>
    [Serializable]
    public class FPPayment
    {
        public string benfCode { get; set; }

        public string drAcctCode { get; set; }

        public string crAcctCode { get; set; }

        public string amtCcy { get; set; }

        public decimal txAmt { get; set; }

        public string txDesc { get; set; }
        
        public string referenceNumber { get; set; }

        public string sBAN { get; set; }

        public string sBNK { get; set; } 

        public string AccNumber { get; set; }
    }

    /// <summary>
    /// Carries no [Serializable], so running an instance, or any graph that contains it, through
    /// BinaryFormatter throws SerializationException; TransId is long, the same type as
    /// iTransactionId and the response TransId.
    /// </summary>
    public class FPaymentIds
    {
        public int CredAccId { get; set; }

        public int DrAccId { get; set; }

        public int Currency { get; set; }

        public long TransId { get; set; }

    }

    [Serializable]
    public class InsertUpdateDetails
    {
        public int iStatus { get; set; }
        public string ResStatus { get; set; }
    }

    /// <summary>
    /// Role and iStatus are short (-32768 to 32767) while UserId is int; ReGenerateKey defaults to
    /// false and EndDate is an int like the other dates in this file.
    /// </summary>
    [Serializable]
    public class FPGenKey
    {

        public int iId { get; set; }

        public int CorpId { get; set; }

        public string Key { get; set; }

        public short Role { get; set; }

        public int UserId { get; set; }

        public short iStatus { get; set; }

        public string CorpCode { get; set; }

        public string User { get; set; }

        public int EndDate { get; set; }

        public Boolean ReGenerateKey { get; set; }

    }

    /// <summary>
    /// Every field is a string except Vendor, so amounts and accounts go out as text; AGGRID,
    /// AGGRNAME, URN and UNIQUEID have the same names on IssueBankPayments_Response, but CORPID and
    /// USERID appear there as CORP_ID and USER_ID.
    /// </summary>
    [Serializable]
    public class IssueBankPayments
    {

        public string AGGRID { get; set; }

        public string AGGRNAME { get; set; }

        public string CORPID { get; set; }

        public string USERID { get; set; }

        public string URN { get; set; }

        public string Url { get; set; }

        public string OTP { get; set; }

        public string UNIQUEID { get; set; }

        public string DEBITACC { get; set; }

        public string CREDITACC { get; set; }

        public string IFSC { get; set; }

        public string AMOUNT { get; set; }

        public string CURRENCY { get; set; }
        
        public string TXNTYPE { get; set; }

        public string PAYEENAME { get; set; }

        public string REMARKS { get; set; }      

        public string CUSTOMERINDUCED { get; set; } 


        public int Vendor { get; set; }
     
    }

    /// <summary>
    /// TransId (long) and TransSeqId (int) sit beside the text fields; FluxPaymentStatus repeats
    /// TransId, UNIQUEID, TransSeqId, PaymentType and Message with the same names and types, so its
    /// values can be copied field for field.
    /// </summary>
    [Serializable]
    public class IssueBankPayments_Response
    {

        public string Response { get; set; }

        public string CORP_ID { get; set; }

        public string USER_ID { get; set; }

        public string AGGRID { get; set; }

        public string AGGRNAME { get; set; }

        public string URN { get; set; }

        public string REQID { get; set; }

        public string STATUS { get; set; }

        public string UNIQUEID { get; set; }

        public string UTRNUMBER { get; set; }

        public long TransId { get; set; }

        public int TransSeqId { get; set; }

        public string  PaymentType { get; set; }

        public string Message { get; set; }


        public string Errorcode { get; set; }
       
        
        
     
    }

    [Serializable]
    public class FluxPaymentStatus
    {
        public long TransId { get; set; }

        public string UNIQUEID { get; set; }

        public int TransSeqId { get; set; }

        public string PaymentType { get; set; }

        public string Message { get; set; }





    }

    /// <summary>
    /// All six identifiers are strings; REQID, UNIQUEID and URN appear under the same names on
    /// IssueBankPayments_Response.
    /// </summary>
    [Serializable]
    public class ReconcileBankPayments
    {

        public string AGGRID { get; set; }

        public string CORPID { get; set; }

        public string USERID { get; set; }

        public string REQID { get; set; }

        public string UNIQUEID { get; set; }

        public string URN { get; set; }

    }

    /// <summary>
    /// STATUS, URN, UNIQUEID and UTRNUMBER match the names on IssueBankPayments_Response, while
    /// RESPONSE is upper case here but Response there.
    /// </summary>
    [Serializable]
    public class ReconcileBankPayments_Response
    {
        public string RESPONSE { get; set; }

        public string STATUS { get; set; }

        public string URN { get; set; }

        public string UNIQUEID { get; set; }

        public string UTRNUMBER { get; set; }
    }

    /// <summary>
    /// Like FPaymentIds, has no [Serializable], so runtime formatters reject it; Status and Active
    /// are bytes (0 to 255), iType is short, and AccountId and MerchantId are int.
    /// </summary>
    public class MerchantRegistrationDtls
    {

        public int Id { get; set; }


        public string DisplayName { get; set; }


        public string Email { get; set; }


        public int AccountId { get; set; }


        public string IFSCCode { get; set; }


        public string MobileNo { get; set; }


        public string PANNo { get; set; }


        public string BusinessCategory { get; set; }


        public string BusinessAddress { get; set; }


        public string BusinessName { get; set; }


        public string BusinessRegType { get; set; }


        public string PinCode { get; set; }


        public string BankHolderName { get; set; }


        public string WebsiteURL { get; set; }


        public int MerchantId { get; set; }


        public byte Status { get; set; }


        public byte Active { get; set; }


        public string AccountName { get; set; }


        public short iType { get; set; }

        public string APIKey { get; set; }

        public string EndPoint { get; set; }


    }
    
    /// <summary>
    /// iStatus is short here but int on FluxPayBeneficiary, so a value copied across needs a cast;
    /// TransferByBenefOnly and Enabled default to false.
    /// </summary>
    [Serializable]
    public class FluxPayCorporate
    {

        public int iId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public short iStatus { get; set; }

        public string docAuth { get; set; }

        public string docId { get; set; }

        public Boolean TransferByBenefOnly { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public Boolean Enabled { get; set; }

        public string URN { get; set; }
    }

    [Serializable]
    public class FluxPayBeneficiary
    {

        public int iId { get; set; }

        public int CorpId { get; set; }

        public int VendorId { get; set; }

        public string DocAuth { get; set; }

        public string DocId { get; set; }

        public int iStatus { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public string CorpCode { get; set; }

        public string VendorCode { get; set; }

        public string VendorName { get; set; }

        public Boolean Enabled { get; set; }

        /// <summary>
        /// Null on a new beneficiary, so a list must be assigned before accounts are added; binary
        /// serialization of the beneficiary also writes this list, which works because
        /// FluxPayBenefAccount is [Serializable].
        /// </summary>
        public List<FluxPayBenefAccount> lstFluxPayBenefAccount { get; set; }

    }

    /// <summary>
    /// Shares ten fields with FluxPayBenefAccount (iId, BankId, Currency, sIBAN, sBNKCode,
    /// sAccountNo, bPrimary, bEnabled, iStatus, BankCode); this type keys to CorpId and CorpCode,
    /// while the other keys to VendorId, Code and VendorCode.
    /// </summary>
    [Serializable]
    public class FluxPayAccount
    {

        public int iId { get; set; }

        public int CorpId { get; set; }

        public int BankId { get; set; }

        public string Currency { get; set; }

        public string sIBAN { get; set; }

        public string sBNKCode { get; set; }

        public string sAccountNo { get; set; }

        public Boolean bPrimary { get; set; }

        public Boolean bEnabled { get; set; }

        public short iStatus { get; set; }

        public string CorpCode { get; set; }

        public string BankCode { get; set; }
    }

    [Serializable]
    public class FluxPayBenefAccount
    {

        public int iId { get; set; }

        public int VendorId { get; set; }

        public int BankId { get; set; }

        public string Code { get; set; }

        public string Currency { get; set; }

        public string sIBAN { get; set; }

        public string sBNKCode { get; set; }

        public string sAccountNo { get; set; }

        public Boolean bPrimary { get; set; }

        public Boolean bEnabled { get; set; }

        public short iStatus { get; set; }

        public string BankCode { get; set; }
        
        public string VendorCode { get; set; }

    }

    /// <summary>
    /// All five results are strings and stay null until set.
    /// </summary>
    [Serializable]
    public class FPResult
    {

        public string sResStatus { get; set; }

        public string sResCode { get; set; }

        public string sResMoreInfo { get; set; }

        public string sResRef { get; set; }

        public string sResMessage { get; set; }


    }

    #region PDC Vouchers Conversion Class
    //for pdc to voucher conversion
    [Serializable]
    [DataContract]
    public class PDCConversionDetails
    {
        /// <summary>
        /// Every property here carries [DataMember], so DataContractSerializer writes each one
        /// under its property name; renaming a property changes its element name, and a new
        /// property without the attribute is left out.
        /// </summary>
        [DataMember]
        public Boolean Select { get; set; }
        [DataMember]
        public int PDCDocNo { get; set; }
        [DataMember]
        public string PDCDocName { get; set; }
        [DataMember]
        public int ConvertedDocNo { get; set; }
        [DataMember]
        public string ConvertedDocName { get; set; }

        [DataMember]
        public string Prefix { get; set; }
        [DataMember]
        public string sAbbr { get; set; }
        [DataMember]
        public Boolean chkVoucherNo { get; set; }
        [DataMember]
        public Boolean chkVoucherDate { get; set; }
        [DataMember]
        public int BankId { get; set; }
        [DataMember]
        public string BankText { get; set; }
        [DataMember]
        public PDCGridCustomization[] PDCGridCustomization { get; set; }
        // the conversion set-up of one PDC that 008's ConvertPDC looks up by the cheque's header id:
        // the voucher type it converts into, whether its cheque number is reassigned, and the
        // name of its PDC number field (none set: 0, false, null)
        [DataMember]
        public int PDCId { get; set; }
        [DataMember]
        public int Valueint { get; set; }
        [DataMember]
        public bool IsChqReassigned { get; set; }
        [DataMember]
        public string PDCRefFieldNo { get; set; }
    }
    #endregion //PDCToVoucherConversion

}
