/*
 * Holds two groups of preference settings as serializable data-contract objects.
 * PreferencesMiscOthrsTab keeps billing, approval, barcode and salesman-related flags plus two
 * ints, and none of its setters raise change notification although it derives from
 * NotifyPropertyChangedBase. PreferencesMiscTableManagementTab keeps booking and occupancy time
 * slots, table buffer time, warning times and colors, and order-type values. Its explicit setters
 * notify through OnPropertyChanged, while its auto-properties do not. Neither class validates
 * ranges.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class PreferencesMiscOthrsTab : NotifyPropertyChangedBase
    {
        #region External Properties

        /// <summary>
        /// A plain stored flag; like every property of this class, setting it tells no listener, so
        /// bound views must re-read it.
        /// </summary>
        [DataMember]
        public bool AppReqForSalesRet
        {
            get
            {
                return _bAppReqForSalesRet;
            }
            set
            {
                _bAppReqForSalesRet = value;
            }
        }

        [DataMember]
        public bool AppReqForRecalBil
        {
            get
            {
                return _bAppReqForRecalBil;
            }
            set
            {
                _bAppReqForRecalBil = value;
            }
        }

        [DataMember]
        public bool MandCustSelInBillng
        {
            get
            {
                return _bMandCustSelInBillng;
            }
            set
            {
                _bMandCustSelInBillng = value;
            }
        }

        [DataMember]
        public bool MandSalesmenSelInBillng
        {
            get
            {
                return _bMandSalesmenSelInBillng;
            }
            set
            {
                _bMandSalesmenSelInBillng = value;
            }
        }

        /// <summary>
        /// A raw int with no range check; this class gives no meaning to particular values.
        /// </summary>
        [DataMember]
        public int Scheduling
        {
            get
            {
                return _iScheduling;
            }
            set
            {
                _iScheduling = value;
            }
        }

        [DataMember]
        public bool MgrAprvlToDelLineProdct
        {
            get
            {
                return _bMgrAprvlToDelLineProdct;
            }
            set
            {
                _bMgrAprvlToDelLineProdct = value;
            }
        }

        [DataMember]
        public bool MaintnCashDen
        {
            get
            {
                return _bMaintnCashDen;
            }
            set
            {
                _bMaintnCashDen = value;
            }
        }

        [DataMember]
        public bool DisplayMsgBarcodeNotExists
        {
            get
            {
                return _bDisplayMsgBarcodeNotExists;
            }
            set
            {
                _bDisplayMsgBarcodeNotExists = value;
            }
        }

        /// <summary>
        /// Stored as given with no check, so zero or a negative length is accepted.
        /// </summary>
        [DataMember]
        public int BarcodeMaxLength
        {
            get
            {
                return _BarcodeMaxLength;
            }
            set
            {
                _BarcodeMaxLength = value;
            }
        }

        [DataMember]
        public bool RestrictSalesmanbyOutlet
        {
            get
            {
                return _bRestrictSalesmanbyOutlet;
            }
            set
            {
                _bRestrictSalesmanbyOutlet = value;
            }
        }

        /// <summary>
        /// From here on the properties are auto-properties, whose compiler-generated fields are not
        /// covered by the DebuggerBrowsable attributes in the member region.
        /// </summary>
        [DataMember]
        public bool SalesmanSelectionItemWise
        {
            get;
            set;
        }

        [DataMember]
        public bool MemberSelectionItemWise
        {
            get;
            set;
        }

        [DataMember]
        public bool CheckDiscountAllowedBySalemanAndWaiter
        {
            get;
            set;
        }

        /// <summary>
        /// An int id that sits beside the CheckDiscountAllowedBySalemanAndWaiter flag above; the
        /// class does not tie the two together.
        /// </summary>
        [DataMember]
        public int CheckDiscountAllowedById
        {
            get;
            set;
        }

        /// <summary>
        /// An independent flag; setting it does not change CheckDiscountAllowedBySalemanAndWaiter
        /// or the id.
        /// </summary>
        [DataMember]
        public bool ConsiderSchemeDiscountAllowedBySalemanORWaiter
        {
            get;
            set;
        }

        [DataMember]
        public bool AllowSectionWisePrintingForOrder
        {
            get;
            set;
        }

        [DataMember]
        public bool ReceiveCallcenterPreorders
        {
            get;
            set;
        }

        [DataMember]
        public bool ProductTypeTicketPrintItemIndividually
        {
            get;
            set;
        }

        [DataMember]
        public bool DisplayRelativeItemWhileAddingToTransaction
        {
            get;
            set;
        }

        [DataMember]
        public bool SortItemsAlphabeticallyInTransaction
        {
            get;
            set;
        }

        /// <summary>
        /// Like the other flags it defaults to false, so a freshly constructed tab has every flag
        /// false and both ints zero.
        /// </summary>
        [DataMember]
        public bool SelectionMemberByCardThroughCardSwipe
        {
            get;
            set;
        }




        #endregion
        #region Member Variables

        /// <summary>
        /// Backing fields for the explicit properties above, hidden from debugger variable windows.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bAppReqForSalesRet;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bAppReqForRecalBil;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMandCustSelInBillng;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMandSalesmenSelInBillng;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _iScheduling;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMgrAprvlToDelLineProdct; // Management Approval required to Delete any Line Item in Transaction.

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMaintnCashDen;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bDisplayMsgBarcodeNotExists;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _BarcodeMaxLength;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bRestrictSalesmanbyOutlet;

        #endregion
    }

    /// <summary>
    /// Table-management preferences. Unlike the class above, most explicit setters raise
    /// OnPropertyChanged with the property's own name, so bound views refresh when a value changes.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PreferencesMiscTableManagementTab : NotifyPropertyChangedBase
    {
        #region External Properties
        /// <summary>
        /// The two time-slot intervals and the buffer time are shorts, so each holds at most 32767,
        /// and no check rejects zero or negatives.
        /// </summary>
        [DataMember]
        public short TimeSlotIntervalForBooking
        {
            get
            {
                return _IntervalForBooking;
            }
            set
            {
                _IntervalForBooking = value;
                OnPropertyChanged("TimeSlotIntervalForBooking");
            }
        }

        [DataMember]
        public short TimeSlotIntervalForOccupancy
        {
            get
            {
                return _IntervalForOccupancy;
            }
            set
            {
                _IntervalForOccupancy = value;
                OnPropertyChanged("TimeSlotIntervalForOccupancy");
            }
        }

        /// <summary>
        /// Notifies under the full property name, BufferTimeTableFreeAfterBillSettlement, not the
        /// shorter backing-field name.
        /// </summary>
        [DataMember]
        public short BufferTimeTableFreeAfterBillSettlement
        {
            get
            {
                return _TableFreeAfterBillSettlement;
            }
            set
            {
                _TableFreeAfterBillSettlement = value;
                OnPropertyChanged("BufferTimeTableFreeAfterBillSettlement");
            }
        }

        /// <summary>
        /// The four warning times are bytes limited to 0-255. An int assigned through an explicit
        /// cast wraps in an unchecked context, so 300 becomes 44.
        /// </summary>
        [DataMember]
        public byte FirstWarningColorTime
        {
            get
            {
                return _FirstWarningColorTime;
            }
            set
            {
                _FirstWarningColorTime = value;
                OnPropertyChanged("FirstWarningColorTime");
            }
        }

        [DataMember]
        public byte SecondWarningColorTime
        {
            get
            {
                return _SecondWarningColorTime;
            }
            set
            {
                _SecondWarningColorTime = value;
                OnPropertyChanged("SecondWarningColorTime");
            }
        }

        [DataMember]
        public byte ThirdWarningColorTime
        {
            get
            {
                return _ThirdWarningColorTime;
            }
            set
            {
                _ThirdWarningColorTime = value;
                OnPropertyChanged("ThirdWarningColorTime");
            }
        }

        /// <summary>
        /// The flash warning time has its own on/off flag, UseFlashWarning, and this class stores
        /// both without checking them against each other.
        /// </summary>
        [DataMember]
        public byte FlashWarningColorTime
        {
            get
            {
                return _FlashWarningColorTime;
            }
            set
            {
                _FlashWarningColorTime = value;
                OnPropertyChanged("FlashWarningColorTime");
            }
        }

        /// <summary>
        /// Warning color codes are ints held in auto-properties, so changing one raises no
        /// notification, unlike the warning times.
        /// </summary>
        [DataMember]
        public int FirstWarningColorCode
        {
            get;
            set;
        }

        [DataMember]
        public int SecondWarningColorCode
        {
            get;
            set;
        }

        [DataMember]
        public int ThirdWarningColorCode
        {
            get;
            set;
        }

        /// <summary>
        /// Notifies on every set, whether or not the value changed.
        /// </summary>
        [DataMember]
        public bool UseFlashWarning
        {
            get
            {
                return _UseFlashWarning;
            }
            set
            {
                _UseFlashWarning = value;
                OnPropertyChanged("UseFlashWarning");
            }
        }

        /// <summary>
        /// The order-type caption and color code are plain strings without notification; the color
        /// code is a string here, while the warning colors are ints.
        /// </summary>
        [DataMember]
        public string OrderTypeCaption
        {
            get;
            set;
        }

        [DataMember]
        public string OrderTypeColorCode
        {
            get;
            set;
        }

        /// <summary>
        /// A byte, so priorities run from 0 to 255 with no further check.
        /// </summary>
        [DataMember]
        public byte OrderPriority
        {
            get
            {
                return _OrderPriority;
            }
            set
            {
                _OrderPriority = value;
                OnPropertyChanged("OrderPriority");
            }
        }

        #endregion
        #region Member Variables
        /// <summary>
        /// Backing fields for the notifying properties, hidden from debugger variable windows. The
        /// setters write them before raising the event, so listeners read the new value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _IntervalForBooking;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _IntervalForOccupancy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _TableFreeAfterBillSettlement;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _UseFlashWarning;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _OrderPriority;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _FirstWarningColorTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _SecondWarningColorTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _ThirdWarningColorTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _FlashWarningColorTime;
        #endregion
    }
}
