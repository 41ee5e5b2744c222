/*
 * Holds posting preferences for the point-of-sale layer as a data contract: lists of IdNamePairPos
 * entries, single int voucher settings and one bool flag. Most of the int settings come in pairs
 * with an EOD-suffixed int of the same shape. Every property is a plain get/set over a field or
 * auto-property with no logic linking members, so callers can fill and read them in any order.
 * Unset members keep their defaults: null for lists, 0 for ints and false for the bool.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;



namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// The class carries both [Serializable] and [DataContract]. DataContractSerializer uses only
    /// the [DataMember] properties. Field-based formatters such as BinaryFormatter walk the backing
    /// fields, including the compiler-generated ones behind the auto-properties. So renaming either
    /// a property or a backing field can break data that was already stored or exchanged.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PreferencesPostingTab : NotifyPropertyChangedBase
    {
        #region Product Process
        
        /// <summary>
        /// The field is null until assigned. The getter returns the stored list itself, so a caller
        /// that adds to the returned list changes this object's contents.
        /// </summary>
        List<IdNamePairPos> _ProdnProcessVouchers;
        /// <summary>
        /// No DataMember here sets Order, so DataContractSerializer writes these members
        /// alphabetically by name rather than in declaration order. Moving properties between
        /// regions therefore leaves the serialized layout unchanged.
        /// </summary>
        [DataMember]
        public List<IdNamePairPos> ProdnProcessVouchers
        {
            get { return _ProdnProcessVouchers; }
            set
            {
                _ProdnProcessVouchers = value;

            }
        }

        #endregion

        #region "Sales Invoice"
        List<IdNamePairPos> _SalesInvoiceVouchers;
        [DataMember]
        public List<IdNamePairPos> SalesInvoiceVouchers
        {
            get { return _SalesInvoiceVouchers; }
            set
            {
                _SalesInvoiceVouchers = value;
            }
        }
        /// <summary>
        /// CSalesInvoiceVouchers is a separate list from SalesInvoiceVouchers. Assigning one never
        /// touches the other, so code that fills both must set each.
        /// </summary>
        [DataMember]
        public List<IdNamePairPos> CSalesInvoiceVouchers { get; set; }
        #endregion
        #region "Journal"

        /// <summary>
        /// AllJournalVouchers is a distinct member from JournalVouchers and CJournalVouchers
        /// further down. They share no storage.
        /// </summary>
        List<IdNamePairPos> _AllJournalVouchers;
        [DataMember]
        public List<IdNamePairPos> AllJournalVouchers
        {
            get { return _AllJournalVouchers; }
            set
            {
                _AllJournalVouchers = value;
            }
        }

        /// <summary>
        /// Single voucher settings are plain ints. An unset one reads as 0, and nothing in this
        /// class tells 0 apart from a value that was chosen.
        /// </summary>
        int _POSVoucher;
        [DataMember]
        public int POSVoucher
        {
            get { return _POSVoucher; }
            set
            {
                _POSVoucher = value;
            }
        }

        int _JournalVoucher;
        [DataMember]
        public int JournalVoucher
        {
            get { return _JournalVoucher; }
            set
            {
                _JournalVoucher = value;
            }
        }

        int _preOrderVoucher;
        [DataMember]
        public int PreOrderVoucher
        {
            get { return _preOrderVoucher; }
            set
            {
                _preOrderVoucher = value;
            }
        }
       int _preOrderCancelVoucher;
        [DataMember]
        public int PreOrderCancelVoucher
        {
            get { return _preOrderCancelVoucher; }
            set
            {
                _preOrderCancelVoucher = value;
            }
        }
        
      int _salesReturnVoucher;
        [DataMember]
        public int SalesReturnVoucher
        {
            get { return _salesReturnVoucher; }
            set
            {
                _salesReturnVoucher = value;
            }
        }

        int _CashSalesReturnVoucher;
        [DataMember]
        public int CashSalesReturnVoucher
        {
            get { return _CashSalesReturnVoucher; }
            set
            {
                _CashSalesReturnVoucher = value;
            }
        }

      

        int _DeliveryNoteVoucher;
        [DataMember]
        public int DeliveryNoteVoucher
        {
            get { return _DeliveryNoteVoucher; }
            set
            {
                _DeliveryNoteVoucher = value;
            }
        }

        int _giftVoucher;
        [DataMember]
        public int GiftVoucher
        {
            get { return _giftVoucher; }
            set
            {
                _giftVoucher = value;
            }
        }

      

        int _CashInVoucher;
        [DataMember]
        public int CashInVoucher
        {
            get { return _CashInVoucher; }
            set
            {
                _CashInVoucher = value;
            }
        }

        int _CashOutVoucher;
        [DataMember]
        public int CashOutVoucher
        {
            get { return _CashOutVoucher; }
            set
            {
                _CashOutVoucher = value;
            }
        }

        int _CashCollVoucher;
        [DataMember]
        public int CashCollVoucher
        {
            get { return _CashCollVoucher; }
            set
            {
                _CashCollVoucher = value;
            }
        }

        int _KittingVoucher;
        [DataMember]
        public int KittingVoucher
        {
            get { return _KittingVoucher; }
            set
            {
                _KittingVoucher = value;
            }
        }

        int _DeKittingVoucher;
        [DataMember]
        public int DeKittingVoucher
        {
            get { return _DeKittingVoucher; }
            set
            {
                _DeKittingVoucher = value;
            }
        }

        /// <summary>
        /// Auto-properties such as this one behave the same as the field-backed properties under
        /// DataContract. Only field-based formatters see the difference, through the stored field
        /// names.
        /// </summary>
        [DataMember]
        public int VoidAdjustmentVoucher { get; set; }

        int _EODVoucher;
        [DataMember]
        public int EODVoucher
        {
            get { return _EODVoucher; }
            set
            {
                _EODVoucher = value;
            }
        }
        /// <summary>
        /// EODWastagePostingVoucher is stored separately from EODVoucher above, and setting one
        /// leaves the other as it was.
        /// </summary>
        [DataMember]
        public int EODWastagePostingVoucher { get; set; }

        /// <summary>
        /// CreditNoteVoucher has no EOD-suffixed counterpart. BBQConvVoucher is the only other int
        /// without one.
        /// </summary>
        int _CreditNoteVoucher;
        [DataMember]
        public int CreditNoteVoucher
        {
            get { return _CreditNoteVoucher; }
            set
            {
                _CreditNoteVoucher = value;
            }
        }

        int _IssueProcessVoucher;
        [DataMember]
        public int IssueProcessVoucher
        {
            get { return _IssueProcessVoucher; }
            set
            {
                _IssueProcessVoucher = value;
            }
        }

        int _ReceiveFromProductionVoucher;
        [DataMember]
        public int ReceiveFromProductionVoucher
        {
            get { return _ReceiveFromProductionVoucher; }
            set
            {
                _ReceiveFromProductionVoucher = value;
            }
        }
        /// <summary>
        /// ShortageInStockVoucher is an int and is independent of the ShortageInStockVouchers list
        /// declared later.
        /// </summary>
        int _ShortageInStockVoucher;
        [DataMember]
        public int ShortageInStockVoucher
        {
            get { return _ShortageInStockVoucher; }
            set
            {
                _ShortageInStockVoucher = value;
            }
        }
        #endregion

        #region "Sales Return"
        /// <summary>
        /// SalesReturnVouchers is a list and is kept apart from the SalesReturnVoucher int. Each
        /// one must be set on its own.
        /// </summary>
        List<IdNamePairPos> _salesReturnVouchers;
        [DataMember]
        public List<IdNamePairPos> SalesReturnVouchers
        {
            get { return _salesReturnVouchers; }
            set
            {
                _salesReturnVouchers = value;
            }
        }
        [DataMember]
        public List<IdNamePairPos> CSalesReturnVouchers { get; set; }
        #endregion
        #region "Sales Order"
        List<IdNamePairPos> _salesOrderVouchers;
        [DataMember]
        public List<IdNamePairPos> SalesOrderVouchers
        {
            get { return _salesOrderVouchers; }
            set
            {
                _salesOrderVouchers = value;
            }
        }
        [DataMember]
        public List<IdNamePairPos> CSalesOrderVouchers { get; set; }
        #endregion
        #region Credit Note
        List<IdNamePairPos> _CreditNoteVouchers;
        [DataMember]
        public List<IdNamePairPos> CreditNoteVouchers
        {
            get { return _CreditNoteVouchers; }
            set
            {
                _CreditNoteVouchers = value;
            }
        }
        [DataMember]
        public List<IdNamePairPos> CCreditNoteVouchers { get; set; }
        #endregion
        #region BBQ Conv

        /// <summary>
        /// This field has a lowercase name with no underscore, unlike most fields here. Field-based
        /// formatters record it under exactly this name.
        /// </summary>
        int bbqConvVoucher;
        [DataMember]
        public int BBQConvVoucher
        {
            get { return bbqConvVoucher; }
            set { bbqConvVoucher = value; }
        }
        #endregion

        #region "Journal"
        List<IdNamePairPos> _JournalVouchers;
        [DataMember]
        public List<IdNamePairPos> JournalVouchers
        {
            get { return _JournalVouchers; }
            set
            {
                _JournalVouchers = value;
            }
        }
        [DataMember]
        public List<IdNamePairPos> CJournalVouchers { get; set; }
        #endregion


        /// <summary>
        /// The flag is false on a new object. It also stays false after deserializing a payload
        /// that lacks this member.
        /// </summary>
        bool _bPostDelLineItmsToDifrntVchr;
        [DataMember]
        public bool PostDelLineItmsToDifrntVchr
        {
            get { return _bPostDelLineItmsToDifrntVchr; }
            set { _bPostDelLineItmsToDifrntVchr = value; }
        }

        #region Credit Note-Journal Line Items
        /// <summary>
        /// CreditNoteAndJournalVouchers is its own list. No code here builds it from
        /// CreditNoteVouchers or JournalVouchers or merges it into them.
        /// </summary>
        List<IdNamePairPos> _CreditNoteAndJournalVouchers;
        [DataMember]
        public List<IdNamePairPos> CreditNoteAndJournalVouchers
        {
            get { return _CreditNoteAndJournalVouchers; }
            set
            {
                _CreditNoteAndJournalVouchers = value;
            }
        }
        #endregion

        [DataMember]
        public List<IdNamePairPos> ShortageInStockVouchers { get; set; }

        #region EOD

        #region "Journal"

        

        /// <summary>
        /// The EOD ints mirror the names of the ints above, but each has its own storage. For
        /// example, setting POSVoucher to 5 leaves POSVoucherEOD at 0, so copying both sets of
        /// settings takes two assignments.
        /// </summary>
        int _POSVoucherEOD;
        [DataMember]
        public int POSVoucherEOD
        {
            get { return _POSVoucherEOD; }
            set
            {
                _POSVoucherEOD = value;
            }
        }

        int _JournalVoucherEOD;
        [DataMember]
        public int JournalVoucherEOD
        {
            get { return _JournalVoucherEOD; }
            set
            {
                _JournalVoucherEOD = value;
            }
        }

        int _preOrderVoucherEOD;
        [DataMember]
        public int PreOrderVoucherEOD
        {
            get { return _preOrderVoucherEOD; }
            set
            {
                _preOrderVoucherEOD = value;
            }
        }
        int _preOrderCancelVoucherEOD;
        [DataMember]
        public int PreOrderCancelVoucherEOD
        {
            get { return _preOrderCancelVoucherEOD; }
            set
            {
                _preOrderCancelVoucherEOD = value;
            }
        }

        int _salesReturnVoucherEOD;
        [DataMember]
        public int SalesReturnVoucherEOD
        {
            get { return _salesReturnVoucherEOD; }
            set
            {
                _salesReturnVoucherEOD = value;
            }
        }

        int _CashSalesReturnVoucherEOD;
        [DataMember]
        public int CashSalesReturnVoucherEOD
        {
            get { return _CashSalesReturnVoucherEOD; }
            set
            {
                _CashSalesReturnVoucherEOD = value;
            }
        }



        int _DeliveryNoteVoucherEOD;
        [DataMember]
        public int DeliveryNoteVoucherEOD
        {
            get { return _DeliveryNoteVoucherEOD; }
            set
            {
                _DeliveryNoteVoucherEOD = value;
            }
        }

        int _giftVoucherEOD;
        [DataMember]
        public int GiftVoucherEOD
        {
            get { return _giftVoucherEOD; }
            set
            {
                _giftVoucherEOD = value;
            }
        }


        int _CashInVoucherEOD;
        [DataMember]
        public int CashInVoucherEOD
        {
            get { return _CashInVoucherEOD; }
            set
            {
                _CashInVoucherEOD = value;
            }
        }

        int _CashOutVoucherEOD;
        [DataMember]
        public int CashOutVoucherEOD
        {
            get { return _CashOutVoucherEOD; }
            set
            {
                _CashOutVoucherEOD = value;
            }
        }

        int _CashCollVoucherEOD;
        [DataMember]
        public int CashCollVoucherEOD
        {
            get { return _CashCollVoucherEOD; }
            set
            {
                _CashCollVoucherEOD = value;
            }
        }

        int _KittingVoucherEOD;
        [DataMember]
        public int KittingVoucherEOD
        {
            get { return _KittingVoucherEOD; }
            set
            {
                _KittingVoucherEOD = value;
            }
        }

        int _DeKittingVoucherEOD;
        [DataMember]
        public int DeKittingVoucherEOD
        {
            get { return _DeKittingVoucherEOD; }
            set
            {
                _DeKittingVoucherEOD = value;
            }
        }

        /// <summary>
        /// VoidAdjustmentVoucherEOD is an auto-property, like its counterpart
        /// VoidAdjustmentVoucher.
        /// </summary>
        [DataMember]
        public int VoidAdjustmentVoucherEOD { get; set; }

        int _EODVoucherEOD;
        [DataMember]
        public int EODVoucherEOD
        {
            get { return _EODVoucherEOD; }
            set
            {
                _EODVoucherEOD = value;
            }
        }
        [DataMember]
        public int EODWastagePostingVoucherEOD { get; set; }

        [DataMember]
        public int IssueProcessVoucherEOD { get; set; }


        [DataMember]
        public int ReceiveFromProductionVoucherEOD { get; set; }

        /// <summary>
        /// ShortageInStockVoucherEOD is the last of the EOD ints. It is independent of both
        /// ShortageInStockVoucher and the ShortageInStockVouchers list.
        /// </summary>
        [DataMember]
        public int ShortageInStockVoucherEOD { get; set; }

        #endregion




        #endregion
    }


}
