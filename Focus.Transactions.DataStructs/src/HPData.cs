/*
 * Holds the data contracts for one hire-purchase record and its parts. HPData is the root: it has
 * scalar header values and one HPExternalFinance, lists of HPDownPayment and HPExchange, one
 * HPInstallment that in turn holds an HPInstallmentDetails array, and HPMarkDeleted arrays for
 * parts removed. HPData also carries several voucher ids and account values. The constructors in
 * the part classes only set start values for objects made with new; DataContractSerializer skips
 * constructors on deserialization, so members missing from the incoming data keep their type
 * defaults (zero, false or null).
 */
using System;
using System.Collections.Generic; 
using Focus.Common.DataStructs;
using System.Runtime.Serialization;
using Focus.RD.DataStructs;


namespace Focus.Transactions.DataStructs
{
    #region Datastruct For HP

    /// <summary>
    /// The blank line between the attributes and the class does not matter; both attributes still
    /// apply to HPData.
    /// </summary>
    [Serializable]
    [DataContract]

    public class HPData
    {
        [DataMember]
        public int HirePurchaseId
        {
            get;
            set;
        }

        [DataMember]
        public int HeaderId
        {
            get;
            set;
        }

        [DataMember]
        public String VoucherNo
        {
            get;
            set;
        }

        [DataMember]
        public int UserId
        {
            get;
            set;
        }

        [DataMember]
        public int CustomerId
        {
            get;
            set;
        }

        /// <summary>
        /// The date is an int; no conversion or range check happens here.
        /// </summary>
        [DataMember]
        public int Date
        {
            get;
            set;
        }

        [DataMember]
        public Decimal HirePurchaseAmount
        {
            get;
            set;
        }

        [DataMember]
        public Decimal AdavanceAmount
        {
            get;
            set;
        }

        [DataMember]
        public bool ExternalFinance
        {
            get;
            set;
        }

        [DataMember]
        public Decimal Rate
        {
            get;
            set;
        }

        [DataMember]
        public bool MaintainInInviceCurrency
        {
            get;
            set;
        }

        [DataMember]
        public int iCurrencyId
        {
            get;
            set;
        }

        /// <summary>
        /// Int64, unlike the int ids around it.
        /// </summary>
        [DataMember]
        public Int64 iRef
        {
            get;
            set;
        }

        [DataMember]
        public int iTagId
        {
            get;
            set;
        }

        [DataMember]
        public int iMasterTypeId
        {
            get;
            set;
        }

        [DataMember]
        public HPExternalFinance HPExternalFinance
        {
            get;
            set;
        }

        /// <summary>
        /// Both lists start null, since HPData has no constructor, and a deserialized instance also
        /// has null wherever the member was absent.
        /// </summary>
        [DataMember]
        public List<HPDownPayment> listHPDownPaymentStruct
        {
            get;
            set;
        }

        [DataMember]
        public List<HPExchange> listHPExchangeStruct
        {
            get;
            set;
        }

        /// <summary>
        /// Deleted parts travel in separate HPMarkDeleted arrays beside the live lists and objects,
        /// so one HPData can carry both current and removed entries.
        /// </summary>
        [DataMember]
        public HPMarkDeleted[] DeletedExchangeDetails { get; set; }

        [DataMember]
        public HPMarkDeleted[] DeletedInstalmentDetails { get; set; }

        [DataMember]
        public HPMarkDeleted[] DeletedDownpaymentDetails { get; set; }

        [DataMember]
        public HPMarkDeleted[] DeletedExternalFinaceDetails { get; set; }

        [DataMember]
        public HPInstallment objHPInstallmentStruct
        {
            get;
            set;
        }

        [DataMember]
        public int CashReceiptVoucherId
        {
            get;
            set;
        }

        [DataMember]
        public int CardReceiptVoucherId
        {
            get;
            set;
        }

        [DataMember]
        public int ChequeReceiptVoucherId
        {
            get;
            set;
        }

        [DataMember]
        public int GiftCardReceiptVoucherId
        {
            get;
            set;
        }

        [DataMember]
        public int GifCouponReceiptVoucherId
        {
            get;
            set;
        }

        [DataMember]
        public int ExternalFinanceVoucherId
        {
            get;
            set;
        }

        [DataMember]
        public int ExchangeDetailsVoucherId
        {
            get;
            set;
        }

        [DataMember]
        public int IntrestDetailsVoucherId
        {
            get;
            set;
        }

        [DataMember]
        public int GiftCardAccount
        {
            get; set;
        }

        [DataMember]
        public int GiftCouponAccount
        {
            get; set;
        }
    }

    /// <summary>
    /// KnownType registers IdNameTag with the serializer for this contract, so instances of it are
    /// accepted when this type is read or written.
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType(typeof(Focus.Common.DataStructs.IdNameTag))]
    public class HPExternalFinance
    {
        /// <summary>
        /// Book and ExternalFinanceAmount are set to 0, which is their default anyway. Only the
        /// three strings change from their defaults, empty instead of null, and only for objects
        /// made with new. After deserialization a missing string is null.
        /// </summary>
        public HPExternalFinance()
        {
            Book = 0;
            ApprovalNumber = string.Empty;
            ContactPersonName = string.Empty;
            ContactNumber = string.Empty;
            ExternalFinanceAmount = 0;
        }

        [DataMember]
        public int HirePurchaseId { get; set; }

        [DataMember]
        public int Book { get; set; }

        [DataMember]
        public String ApprovalNumber { get; set; }

        [DataMember]
        public String ContactPersonName { get; set; }

        [DataMember]
        public String ContactNumber { get; set; }

        [DataMember]
        public Decimal ExternalFinanceAmount { get; set; }

        [DataMember]
        public IdNameTag[] ObjNameTag { get; set; }

        [DataMember]
        public Int64 TransactionId { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public String[] FieldsName { get; set; }

    }

    [Serializable]
    [DataContract]
    [KnownType(typeof(Focus.Common.DataStructs.IdNameTag))]
    public class HPDownPayment
    {
        /// <summary>
        /// Only some members get start values: the four strings become empty and the numbers zero.
        /// VoucherNo, VoucherTypeId, HirePurchaseId, PaymentType, Code, CouponType, BRS and both
        /// arrays are left at their defaults, so VoucherNo stays null.
        /// </summary>
        public HPDownPayment()
        {
            PaymentAmount = 0;
            TransactionId = 0;
            Book = 0;
            ChequeNumber = string.Empty;
            DrawnOn = string.Empty;
            CardType = 0;
            AuthorizationNo = string.Empty;
            CouponValue = 0;
            StartingCoupon = string.Empty;
            NoOfCoupons = 0;
            ExpiryDate = 0;
        }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public int HirePurchaseId { get; set; }

        [DataMember]
        public Int64 TransactionId { get; set; }

        [DataMember]
        public string VoucherNo{ get; set; }

        /// <summary>
        /// byte, so the value range is 0 to 255.
        /// </summary>
        [DataMember]
        public byte PaymentType { get; set; }

        [DataMember]
        public decimal PaymentAmount { get; set; }

        [DataMember]
        public int Book { get; set; }

        [DataMember]
        public int Code { get; set; }

        [DataMember]
        public String ChequeNumber { get; set; }

        [DataMember]
        public String DrawnOn { get; set; }

        [DataMember]
        public int CardType { get; set; }

        [DataMember]
        public String AuthorizationNo { get; set; }

        [DataMember]
        public decimal CouponValue { get; set; }

        [DataMember]
        public int CouponType { get; set; }

        [DataMember]
        public String StartingCoupon { get; set; }

        /// <summary>
        /// byte, so at most 255 coupons can be recorded; a larger count needs a wider type.
        /// </summary>
        [DataMember]
        public byte NoOfCoupons { get; set; }

        [DataMember]
        public int ExpiryDate { get; set; }

        [DataMember]
        public IdNameTag[] ObjNameTag { get; set; }

        [DataMember]
        public String[] FieldsName { get; set; }

        [DataMember]
        public bool BRS { get; set; }
    }

    [Serializable]
    [DataContract]
    [KnownType(typeof(Focus.Common.DataStructs.IdNameTag))]
    public class HPExchange
    {
        /// <summary>
        /// Every assignment here sets a value the field already has by default, so a new HPExchange
        /// matches an uninitialised one. VoucherNo and both arrays remain null.
        /// </summary>
        public HPExchange()
        {
            ExchangeAccountId = 0;
            TransactionId = 0;
            ProductId = 0;
            Quantity = 0;
            ExchangeAmount = 0;
        }

        [DataMember]
        public int HirePurchaseID { get; set; }

        [DataMember]
        public Int64 TransactionId { get; set; }

        [DataMember]
        public String VoucherNo { get; set; }

        [DataMember]
        public int ExchangeAccountId { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public decimal ExchangeAmount { get; set; }

        [DataMember]
        public IdNameTag[] ObjNameTag { get; set; }

        [DataMember]
        public String[] FieldsName { get; set; }

    }

    [Serializable]
    [DataContract]
    public class HPInstallment
    {
        /// <summary>
        /// InstallmentChequeNumber and InstallmentDrawnOn both start as the empty string
        /// (string.Empty and "" are equal). All other assignments repeat defaults, and
        /// HPInstallmentDetailsStruct and HirePurchaseId are left unset.
        /// </summary>
        public HPInstallment()
        {
            InterestType = 0;
            InterestRate = 0;
            InstallmentBasic = 0;
            InterestAmount = 0;
            TotalAmount = 0;
            NoofInstallments = 0;
            InstallmentAmount = 0;
            StartingDate = 0;
            RecurringFrequencyType = 0;
            RecurringFrequencyValue = 0;
            InstallmentChequeNumber = string.Empty;
            InstallmentEcs = false;
            InstallmentDrawnOn = "";
            InstallmentDepositeIn = 0;
            InstallmentAutoFill = false;
        }

        [DataMember]
        public int HirePurchaseId { get; set; }

        [DataMember]
        public byte InterestType { get; set; }

        [DataMember]
        public decimal InterestRate { get; set; }

        [DataMember]
        public decimal InterestAmount { get; set; }

        [DataMember]
        public decimal TotalAmount { get; set; }

        [DataMember]
        public decimal InstallmentBasic { get; set; }

        /// <summary>
        /// byte limits the count to 0 to 255.
        /// </summary>
        [DataMember]
        public byte NoofInstallments { get; set; }

        /// <summary>
        /// No amount here is derived from another; InstallmentAmount, InterestAmount and
        /// TotalAmount hold whatever the caller sets.
        /// </summary>
        [DataMember]
        public decimal InstallmentAmount { get; set; }

        [DataMember]
        public int StartingDate { get; set; }

        [DataMember]
        public byte RecurringFrequencyType { get; set; }

        [DataMember]
        public byte RecurringFrequencyValue { get; set; }

        [DataMember]
        public String InstallmentChequeNumber { get; set; }

        [DataMember]
        public bool InstallmentEcs { get; set; }

        [DataMember]
        public String InstallmentDrawnOn { get; set; }

        [DataMember]
        public int InstallmentDepositeIn { get; set; }

        [DataMember]
        public bool InstallmentAutoFill { get; set; }

        [DataMember]
        public HPInstallmentDetails[] HPInstallmentDetailsStruct { get; set; }

    }
    #endregion
}
