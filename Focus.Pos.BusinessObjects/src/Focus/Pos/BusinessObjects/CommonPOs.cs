/*
 * Defines two serializable data contracts. CommonPos holds the outlet, user and employee context,
 * a decimal-place count and credit and return transaction ceilings with their approval flags. It
 * also holds discount ceilings for three scopes (per transaction, per shift and per end of day),
 * each as a percent and an amount beside an on/off flag. Its Columns property points to a
 * ColumnsNeeded instance, which is a flat set of boolean switches. Neither class validates,
 * derives or links its values: every property just stores what it is given.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    #region Common Pos
    /// <summary>
    /// No DataMember here sets a Name, so each contract member is named after its property.
    /// Renaming any property changes the serialized element name that the other side must match.
    /// </summary>
    [Serializable, DataContract]
    public class CommonPos
    {
        #region Private Variables
        /// <summary>
        /// DebuggerBrowsable Never hides each backing field from debugger variable windows, so each
        /// value shows once, under its public property. Keep the attribute on any field added to
        /// this region.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _OutletId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _NoOfDecimals;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _UserId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _UserType;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Decimal _MaxCreditTransAlloweAmt;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Boolean _MaxCreditTranApproveRequired;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Decimal _MaxReturnTransAlloweAmt;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Boolean _MaxReturnTransApproveRequired;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Decimal _MaxDiscountAllowePerTransPercent;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Decimal _MaxDiscountAllowePerTransAmt;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Boolean _DiscountPerDay;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Decimal _MaxDiscountAllowePerShiftPercent;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Decimal _MaxDiscountAllowePerShiftAmt;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Boolean _DiscountPerShift;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Decimal _MaxDiscountAllowePerEODPercent;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Decimal _MaxDiscountAllowePerEODAmt;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Boolean _DiscountPerEOD;
        #endregion

        #region Public Varaibles


        [DataMember]
        public int OutletId
        {
            get { return _OutletId; }
            set { _OutletId = value; }
        }

        /// <summary>
        /// This is a raw count with no range check, and nothing in this class rounds the decimal
        /// ceilings to it.
        /// </summary>
        [DataMember]
        public int NoOfDecimals
        {
            get { return _NoOfDecimals; }
            set { _NoOfDecimals = value; }
        }

        [DataMember]
        public int UserId
        {
            get { return _UserId; }
            set { _UserId = value; }
        }

        /// <summary>
        /// The contract member is named UserTypeId while the backing field is _UserType. The
        /// serialized name comes from the property, not the field.
        /// </summary>
        [DataMember]
        public int UserTypeId
        {
            get { return _UserType; }
            set { _UserType = value; }
        }

        /// <summary>
        /// The ceiling and its approval flag are independent: setting one leaves the other alone,
        /// and an unset ceiling reads as zero.
        /// </summary>
        [DataMember]
        public Decimal MaxCreditTransAlloweAmt
        {
            get { return _MaxCreditTransAlloweAmt; }
            set { _MaxCreditTransAlloweAmt = value; }
        }
        [DataMember]
        public bool MaxCreditTranApproveRequired
        {
            get { return _MaxCreditTranApproveRequired; }
            set { _MaxCreditTranApproveRequired = value; }
        }

        /// <summary>
        /// The return ceiling and its approval flag mirror the credit pair and are just as
        /// independent of each other.
        /// </summary>
        [DataMember]
        public Decimal MaxReturnTransAlloweAmt
        {
            get { return _MaxReturnTransAlloweAmt; }
            set { _MaxReturnTransAlloweAmt = value; }
        }
        [DataMember]
        public bool MaxReturnTransApproveRequired
        {
            get { return _MaxReturnTransApproveRequired; }
            set { _MaxReturnTransApproveRequired = value; }
        }

        /// <summary>
        /// For each scope the percent and amount ceilings are stored side by side. This class
        /// neither checks that they agree nor prefers one over the other, and the matching Discount
        /// flag is a separate switch that defaults to false.
        /// </summary>
        [DataMember]
        public Decimal MaxDiscountAllowePerTransPercent
        {
            get { return _MaxDiscountAllowePerTransPercent; }
            set { _MaxDiscountAllowePerTransPercent = value; }
        }
        [DataMember]
        public Decimal MaxDiscountAllowePerTransAmt
        {
            get { return _MaxDiscountAllowePerTransAmt; }
            set { _MaxDiscountAllowePerTransAmt = value; }
        }
        [DataMember]
        public bool DiscountPerDay
        {
            get { return _DiscountPerDay; }
            set { _DiscountPerDay = value; }
        }


        [DataMember]
        public Decimal MaxDiscountAllowePerShiftPercent
        {
            get { return _MaxDiscountAllowePerShiftPercent; }
            set { _MaxDiscountAllowePerShiftPercent = value; }
        }
        [DataMember]
        public Decimal MaxDiscountAllowePerShiftAmt
        {
            get { return _MaxDiscountAllowePerShiftAmt; }
            set { _MaxDiscountAllowePerShiftAmt = value; }
        }
        [DataMember]
        public bool DiscountPerShift
        {
            get { return _DiscountPerShift; }
            set { _DiscountPerShift = value; }
        }


        [DataMember]
        public Decimal MaxDiscountAllowePerEODPercent
        {
            get { return _MaxDiscountAllowePerEODPercent; }
            set { _MaxDiscountAllowePerEODPercent = value; }
        }
        [DataMember]
        public Decimal MaxDiscountAllowePerEODAmt
        {
            get { return _MaxDiscountAllowePerEODAmt; }
            set { _MaxDiscountAllowePerEODAmt = value; }
        }
        [DataMember]
        public bool DiscountPerEOD
        {
            get { return _DiscountPerEOD; }
            set { _DiscountPerEOD = value; }
        }


        /// <summary>
        /// The auto-properties from here on use compiler-generated backing fields, so they lack the
        /// DebuggerBrowsable attribute that the hand-written fields carry. Note that short and
        /// Int16 are the same type.
        /// </summary>
        [DataMember]
        public short CutOffPriceIndex
        {
            get; set;
        }

        [DataMember]
        public Int16 ERPRoleId { get; set; }

        /// <summary>
        /// This is null until assigned, so any read of a column switch needs an instance set here
        /// first.
        /// </summary>
        [DataMember]
        public ColumnsNeeded Columns { get; set; }

        /// <summary>
        /// The employee id and name are stored apart from UserId, and this class does not tie them
        /// together.
        /// </summary>
        [DataMember]
        public int EmployeeId
        {
            get;
            set;
        }
        [DataMember]
        public string EmployeeName
        {
            get;
            set;
        }

        /// <summary>
        /// Both seller strings stay null until set, and nothing here fills them in.
        /// </summary>
        [DataMember]
        public string SellerCompanyName { get; set; }

        [DataMember]
        public string SellerTaxCodeVATTRN { get; set; }
        #endregion
    }
    #endregion

    #region Column Need For POS
    /// <summary>
    /// Every member is a bool auto-property that defaults to false, so a switch absent from
    /// incoming data reads as off. Property names, including their prefixes and underscores, are
    /// the serialized names and must stay exactly as written for both ends to match.
    /// </summary>
    [Serializable, DataContract]
    public class ColumnsNeeded
    {
        /// <summary>
        /// Prefixes such as f, i, b and mu are only part of the member names; every property in
        /// this class is still a bool.
        /// </summary>
        [DataMember]
        public bool fMinPointsRequiredToRedem
        {
            get; set;
        }
        [DataMember]
        public bool iCreditSaleAccount
        {
            get; set;
        }
        [DataMember]
        public bool iTaxCode
        {
            get; set;
        }
        [DataMember]
        public bool iSalesman
        {
            get; set;
        }
        [DataMember]
        public bool bDonotAllowToChangeUnitInTransaction
        {
            get; set;
        }
        [DataMember]
        public bool fMinimumCoverChargesPerPAX
        {
            get; set;
        }
        [DataMember]
        public bool iPointsRedemptionAccount
        {
            get; set;
        }

        [DataMember]
        public bool GSTIN
        {
            get; set;
        }
        [DataMember]
        public bool muCore_Account_GST
        {
            get; set;
        }

        [DataMember]
        public bool GSTStateName
        {
            get; set;
        }

        [DataMember]
        public bool JobName
        {
            get; set;
        }

        [DataMember]
        public bool iTaxType
        {
            get; set;
        }

        [DataMember]
        public bool sExemptedId
        {
            get; set;
        }

        [DataMember]
        public bool dProfitonAveragePurchasePrice
        {
            get; set;
        }

        [DataMember]
        public bool iTaxCodeVoucher
        {
            get; set;
        }

        [DataMember]
        public bool bConvertToBaseUnitWhenItemScannedPOS
        {
            get; set;
        }

        [DataMember]
        public bool Referral
        {
            get; set;
        }
        [DataMember]
        public bool muCore_TaxCode_fValue
        {
            get; set;
        }
        [DataMember]
        public bool muPos_Member_DeliveryAddress_Details_sAddress
        {
            get; set;
        }
        [DataMember]
        public bool muPos_Counter_WeighingScale_sWeighingDeviceName
        {
            get; set;
        }
        [DataMember]
        public bool muPos_EPayment_iOrderSource
        {
            get; set;
        }
        [DataMember]
        public bool vmCore_Product_bAllowedforSodexoRedemption
        {
            get; set;
        }
        [DataMember]
        public bool bReceiveCallcenterPreorders
        {
            get; set;
        }
        [DataMember]
        public bool muPos_Counter_WeighingScale_sWeighingScannerName
        {
            get; set;
        }
        [DataMember]
        public bool tCore_HeaderData3331_sVATQrCode
        {
            get; set;
        }
        [DataMember]
        public bool tCore_HeaderData1792_sVATQrCode
        {
            get; set;
        }
        [DataMember]
        public bool muPos_DiscountVoucherDefinition_iRedeemAfterNoofDays
        {
            get; set;
        }
        [DataMember]
        public bool tCore_HeaderData5632_sVATQrCode
        {
            get; set;
        }
        [DataMember]
        public bool muPos_GiftVoucherDefinition_fMinimumBillValueToRedemption
        {
            get; set;
        }
    }
    #endregion
}
