/*
 * Holds one outlet's print-format preferences as a flat set of settable values. There is an
 * integer per print case named by its property, a copy count per case in the NoOfCopies region,
 * lists of id/name pairs for template choices, and the per-format modifier and body layout records
 * defined at the end of the file. No member computes or validates anything, so ranges, defaults
 * and consistency are left to the code that fills and reads the object. Only some setters raise
 * change notification through the inherited OnPropertyChanged, so listeners see updates to those
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public class PreferencesOutletPrintFormatsTab : NotifyPropertyChangedBase
    {
        /// <summary>
        /// DebuggerBrowsable(Never) hides each backing field in debugger windows, so only the
        /// property shows when an instance is inspected.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _prefkey;
        
        [DataMember]
        public string PrefKey
        {
            get { return _prefkey; }
            // Raises the notification on every assignment, even when the new value equals the old
            // one, so listeners must tolerate repeated events.
            set
            {
                _prefkey = value;
                OnPropertyChanged("PrefKey");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _prefvalue;
        
        /// <summary>
        /// Free-form string that goes with PrefKey; the class never parses either one, and both
        /// stay null until assigned.
        /// </summary>
        [DataMember]
        public string PrefValue
        {
            get { return _prefvalue; }
            set
            {
                _prefvalue = value;
                OnPropertyChanged("PrefValue");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iSales;

        /// <summary>
        /// Sales through CreditNote only store the value and raise no change notification, unlike
        /// PrefKey and the copy counts, so a bound view will not refresh when code sets them.
        /// </summary>
        public int Sales
        {
            get { return _iSales; }
            set { _iSales = value; }
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iPreOrder;

        public int PreOrder
        {
            get { return _iPreOrder; }
            set { _iPreOrder = value; }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iPreOrderCollection;

        public int PreOrderCollection
        {
            get { return _iPreOrderCollection; }
            set { _iPreOrderCollection = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iPreOrderCancellation;

        public int PreOrderCancellation
        {
            get { return _iPreOrderCancellation; }
            set { _iPreOrderCancellation = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iHomeDelivery;

        public int HomeDelivery
        {
            get { return _iHomeDelivery; }
            set { _iHomeDelivery = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iCashIn;

        public int CashIn
        {
            get { return _iCashIn; }
            set { _iCashIn = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iCashOut;

        public int CashOut
        {
            get { return _iCashOut; }
            set { _iCashOut = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iCashCollection;

        public int CashCollection
        {
            get { return _iCashCollection; }
            set { _iCashCollection = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iEOD;

        public int EOD
        {
            get { return _iEOD; }
            set { _iEOD = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iMessagePrinting;

        public int MessagePrinting
        {
            get { return _iMessagePrinting; }
            set { _iMessagePrinting = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iGiftVoucher;

        public int GiftVoucher
        {
            get { return _iGiftVoucher; }
            set { _iGiftVoucher = value; }
        }

        /// <summary>
        /// Auto-property with no backing field or notification; like every int here it defaults to
        /// 0, and nothing rejects negative values.
        /// </summary>
        public int DiscountVoucher { get; set; }
        

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iCreditNote;

        public int CreditNote
        {
            get { return _iCreditNote; }
            set { _iCreditNote = value; }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iKitchen;

        /// <summary>
        /// From Kitchen on, the int settings keep the same store-only setters; any that are never
        /// set read as zero.
        /// </summary>
        [DataMember]
        public int Kitchen
        {
            get { return _iKitchen; }
            set { _iKitchen = value; }
        }

        [DataMember]
        public int PreOrderApp { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iBillPrintBeforeSett;

        /// <summary>
        /// The backing field is _iBillPrintBeforeSett, the shorter name to search for when tracing
        /// reads and writes inside the class.
        /// </summary>
        [DataMember]
        public int BillPrintBeforeSettlement
        {
            get { return _iBillPrintBeforeSett; }
            set { _iBillPrintBeforeSett = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iSalesReturn;

        [DataMember]
        public int SalesReturn
        {
            get { return _iSalesReturn; }
            set { _iSalesReturn = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iOrder;

        [DataMember]
        public int Order
        {
            get { return _iOrder; }
            set { _iOrder = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iTakeAway;

        [DataMember]
        public int TakeAway
        {
            get { return _iTakeAway; }
            set { _iTakeAway = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _Ticket;

        [DataMember]
        public int Ticket
        {
            get { return _Ticket; }
            set { _Ticket = value; }
        }

        /// <summary>
        /// Token, PreOrderApp and PrePaidWallet are auto-properties that behave like the backed
        /// ones: a plain store with no notification.
        /// </summary>
        [DataMember]
        public int Token { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iCreditSaleAdjustment;

        [DataMember]
        public int CreditSaleAdjustment
        {
            get { return _iCreditSaleAdjustment; }
            set { _iCreditSaleAdjustment = value; }
        }

        [DataMember]
        public int PrePaidWallet { get; set; }


        /// <summary>
        /// The template lists are null until assigned because no field has an initializer, so
        /// readers must check for null before enumerating.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<IdNamePairPos> _PFTemplates;

        /// <summary>
        /// The getter returns the list object it holds, so adding to that list changes this
        /// object's state without going through the setter.
        /// </summary>
        public List<IdNamePairPos> PFTemplates
        {
            get { return _PFTemplates; }
            set { _PFTemplates = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<IdNamePairPos> _PFTemplatesNew;

        public List<IdNamePairPos> PFTemplatesNew
        {
            get { return _PFTemplatesNew; }
            set { _PFTemplatesNew = value; }
        }

        /// <summary>
        /// Auto-property counterpart of the other template lists, with the same null default and no
        /// notification.
        /// </summary>
        public List<IdNamePairPos> PFTemplatesSalesOrder { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<IdNamePairPos> _PFTemplates_XReading;

        public List<IdNamePairPos> PFTemplates_XReading
        {
            get { return _PFTemplates_XReading; }
            set { _PFTemplates_XReading = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _outletId;

        /// <summary>
        /// Independent of PreferencesOutletTabMain.OutletId; nothing in either class keeps the two
        /// values in step.
        /// </summary>
        [DataMember]
        public int OutletId
        {
            get { return _outletId; }
            set { _outletId = value; }
        }

        #region NoOfCopies
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<IdNamePairPos> _NoOfCopies;

        /// <summary>
        /// Replacing the list raises the NoOfCopies notification, but adding or removing items in
        /// the existing list raises none.
        /// </summary>
        [DataMember]
        public List<IdNamePairPos> NoOfCopies
        {
            get { return _NoOfCopies; }
            set
            {
                _NoOfCopies = value;
                OnPropertyChanged("NoOfCopies");
            }
        }
              
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _SalesCopiesToPrint;

        /// <summary>
        /// Each CopiesToPrint-style setter stores the count and then passes its own property name
        /// as a string literal, so renaming a property means updating that literal too.
        /// </summary>
        [DataMember]
        public int SalesCopiesToPrint
        {
            get { return _SalesCopiesToPrint; }
            set
            {
                // Setting SalesCopiesToPrint to 2 twice in a row raises two notifications, because
                // the setter makes no equality check; zero or negative counts are stored as given.
                _SalesCopiesToPrint = value;
                OnPropertyChanged("SalesCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _PreOrderCopiesToPrint;

        [DataMember]
        public int PreOrderCopiesToPrint
        {
            get { return _PreOrderCopiesToPrint; }
            set
            {
                _PreOrderCopiesToPrint = value;
                OnPropertyChanged("PreOrderCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _PreOrderCollCopiesToPrint;

        [DataMember]
        public int PreOrderCollCopiesToPrint
        {
            get { return _PreOrderCollCopiesToPrint; }
            set
            {
                _PreOrderCollCopiesToPrint = value;
                OnPropertyChanged("PreOrderCollCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _PreOrderCancellationCopiesToPrint;

        [DataMember]
        public int PreOrderCancellationCopiesToPrint
        {
            get { return _PreOrderCancellationCopiesToPrint; }
            set
            {
                _PreOrderCancellationCopiesToPrint = value;
                OnPropertyChanged("PreOrderCancellationCopiesToPrint");
            }
        }

        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _HomeDeliveryCopiesToPrint;

        [DataMember]
        public int HomeDeliveryCopiesToPrint
        {
            get { return _HomeDeliveryCopiesToPrint; }
            set
            {
                _HomeDeliveryCopiesToPrint = value;
                OnPropertyChanged("HomeDeliveryCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CashInCopiesToPrint;

        [DataMember]
        public int CashInCopiesToPrint
        {
            get { return _CashInCopiesToPrint; }
            set
            {
                _CashInCopiesToPrint = value;
                OnPropertyChanged("CashInCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CashOutCopiesToPrint;

        [DataMember]
        public int CashOutCopiesToPrint
        {
            get { return _CashOutCopiesToPrint; }
            set
            {
                _CashOutCopiesToPrint = value;
                OnPropertyChanged("CashOutCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CashCollCopiesToPrint;

        [DataMember]
        public int CashCollCopiesToPrint
        {
            get { return _CashCollCopiesToPrint; }
            set
            {
                _CashCollCopiesToPrint = value;
                OnPropertyChanged("CashCollCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _EODCopiesToPrint;

        [DataMember]
        public int EODCopiesToPrint
        {
            get { return _EODCopiesToPrint; }
            set
            {
                _EODCopiesToPrint = value;
                OnPropertyChanged("EODCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _MessageCopiesToPrint;

        [DataMember]
        public int MessageCopiesToPrint
        {
            get { return _MessageCopiesToPrint; }
            set
            {
                _MessageCopiesToPrint = value;
                OnPropertyChanged("MessageCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _GiftVoucherCopiesToPrint;

        [DataMember]
        public int GiftVoucherCopiesToPrint
        {
            get { return _GiftVoucherCopiesToPrint; }
            set
            {
                _GiftVoucherCopiesToPrint = value;
                OnPropertyChanged("GiftVoucherCopiesToPrint");
            }
        }

        /// <summary>
        /// Unlike its neighbours, DiscountVoucherCopiesToPrint is an auto-property and raises no
        /// notification when set.
        /// </summary>
        [DataMember]
        public int DiscountVoucherCopiesToPrint { get; set; }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CreditNoteCopiesToPrint;

        [DataMember]
        public int CreditNoteCopiesToPrint
        {
            get { return _CreditNoteCopiesToPrint; }
            set
            {
                _CreditNoteCopiesToPrint = value;
                OnPropertyChanged("CreditNoteCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _KitchenCopiesToPrint;

        [DataMember]
        public int KitchenCopiesToPrint
        {
            get { return _KitchenCopiesToPrint; }
            set
            {
                _KitchenCopiesToPrint = value;
                OnPropertyChanged("KitchenCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _BillPrintSettlementCopiesToPrint;

        [DataMember]
        public int BillPrintSettlementCopiesToPrint
        {
            get { return _BillPrintSettlementCopiesToPrint; }
            set
            {
                _BillPrintSettlementCopiesToPrint = value;
                OnPropertyChanged("BillPrintSettlementCopiesToPrint");
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _SaleReturnCopiesToPrint;

        [DataMember]
        public int SaleReturnCopiesToPrint
        {
            get { return _SaleReturnCopiesToPrint; }
            set
            {
                _SaleReturnCopiesToPrint = value;
                OnPropertyChanged("SaleReturnCopiesToPrint");
            }
        }

        /// <summary>
        /// TakeAwayToPrint and CreditSaleAdjustmentToPrint leave the word Copies out of their names
        /// but follow the same store-then-notify pattern.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _TakeAwayToPrint;

        [DataMember]
        public int TakeAwayToPrint
        {
            get { return _TakeAwayToPrint; }
            set
            {
                _TakeAwayToPrint = value;
                OnPropertyChanged("TakeAwayToPrint");
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _CreditSaleAdjustmentToPrint;

        [DataMember]
        public int CreditSaleAdjustmentToPrint
        {
            get { return _CreditSaleAdjustmentToPrint; }
            set
            {
                _CreditSaleAdjustmentToPrint = value;
                OnPropertyChanged("CreditSaleAdjustmentToPrint");
            }
        }

        /// <summary>
        /// PrePaidWalletToPrint is an auto-property, so change listeners are not told when it is
        /// set either.
        /// </summary>
        [DataMember]
        public int PrePaidWalletToPrint { get; set; }

        #endregion

        /// <summary>
        /// Per-format modifier settings: each entry carries its own PrintFormatId, and nothing here
        /// stops two entries from sharing an id.
        /// </summary>
        [DataMember]
        public List<PrintLayoutModifiresInfo> PrintLayoutModifiersInfo { get; set; }

        [DataMember]
        public List<PrintLayoutBodyControl> PrintLayoutBodyControl { get; set; }

        /// <summary>
        /// Kept as a string, unlike the int OutletId; the class does no parsing, so its format is
        /// whatever the caller sets.
        /// </summary>
        [DataMember]
        public string OutletIdToCopy { get; set; }
    }
    
    /// <summary>
    /// Plain data record with no change notification; DataContract together with DataMember opts
    /// all four properties into data-contract serialization.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class PrintLayoutModifiresInfo
    {        
        [DataMember]
        public int PrintFormatId { get; set; }
        [DataMember]
        public bool DonotPrintQuantityforModifiers { get; set; }
        /// <summary>
        /// Stored as a short with no range check; the meaning of each value lives in the code that
        /// reads it.
        /// </summary>
        [DataMember]
        public short ModifierOption { get; set; }
        [DataMember]
        public bool ClubBy { get; set; }
    }

    /// <summary>
    /// Groups a list of ints under a print format id; the list is null until set and may hold
    /// duplicates.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class PrintLayoutBodyControl
    {
        /// <summary>
        /// Links the record to a print format by id only; no check here ensures that id appears
        /// among the template lists.
        /// </summary>
        [DataMember]
        public int PrintFormatId { get; set; }
        [DataMember]
        public List<int> ClubByBody { get; set; }
    }
}
