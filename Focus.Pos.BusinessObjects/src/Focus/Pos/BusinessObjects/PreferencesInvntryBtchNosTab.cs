using System;
using System.Linq;

using System.Diagnostics;
using System.Runtime.Serialization;
using Focus.Common.Extensions;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// This class is to present Preferences INVENTORY->BATCH_NOS Page
    /// </summary>
    [Serializable]
    [DataContract]
    public class PreferencesInvntryBtchNosTab : NotifyPropertyChangedBase
    {

        /// <summary>
        /// This member variable specifies the Batch Numbers Type.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short _bBatchNumbrsType;

        /// <summary>
        /// This member variable is to indicate if goodwon-wise batch maintanace.
        /// if this variable is true then in all the applicatble forms <br />
        /// Godwons will be selected for each Batch Number.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMaintnGodownWiseBatchs;

        /// <summary>
        /// This member variable is to indicate if individual batch numbers maintenanc is required or not.
        /// if this variable is true then in all the applicatble forms <br />
        /// Rate for each Batch Number will be entered
        /// and stored in the related tables .
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMaintnRatesByBatch;

        /// <summary>
        /// This member variable is to indicate if Expiry Dates maintanace is required or not.
        /// if this variable is true then in all the applicatble forms <br />
        /// Expiry Dates for each Batch Number will be entered
        /// and stored in the related tables .
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bExpryDtsForBtchs;

        /// <summary>
        /// This member variable is to indicate if Manufacturing Dates maintanace is required or not.
        /// if this variable is true then in all the applicatble forms <br />
        /// Manufacturing Dates for each Batch Number will be entered
        /// and stored in the related tables .
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bMnftrngDtsForBtchs;

        /// <summary>
        /// This member variable is to indicate if Negative Quantities for Batch Numbers are allowed or not.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bAllowNegBatchQntites;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bLoadAllDtlsReltdToBtchsIntoIssues;

        /// <summary>
        /// This member variable is to indicate if  bbatch numbers to be sorted by expiry dates or not.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bSortBatchsByExpDt;

        /// <summary>
        /// This member variable is to indicate if the day is ignored in expiry dates.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bIgnoreDayInExpry;

        /// <summary>
        /// This member variable is to indicate if Duplicate Batch Numbers are not accepted in inward documents.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bDoNotAcptDuplBtchsInInwardDocs;

        /// <summary>
        /// This member variable is to indicate if Batchs of same product with same manufacturing date and expirtydate only to be clubed with
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bDoNotClubBatWithDiffMfDtOrExp;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bIncOthrsValsInBatchRate;

        /// <summary>
        /// This member variable is to expriry dates can be optionally inputed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bExpDatesOpt;

        /// <summary>
        /// This member variable is to provide a provision to accept MRP of a batch against multiple sale rates for differet customers
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bInputBatchMRP;

        /// <summary>
        /// This member variable is to indicate if Rate  is to be hidden from showing
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _bHideRate;
        #region Properties

        /// <summary>
        /// This propety is to get and set the member BatchNumbrsType
        /// </summary>
        [DataMember]
        public short BatchNumbrsType
        {
            // A short code; this class does not limit which values are allowed.
            get
            {
                return _bBatchNumbrsType;
            }
            set
            {
                _bBatchNumbrsType = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member MaintnGodownWiseBatchs
        /// </summary>
        [DataMember]
        public bool MaintnGodownWiseBatchs
        {
            get
            {
                return _bMaintnGodownWiseBatchs;
            }
            set
            {
                _bMaintnGodownWiseBatchs = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member MaintnRatesByBatch
        /// </summary>
        [DataMember]
        public bool MaintnRatesByBatch
        {
            get
            {
                return _bMaintnRatesByBatch;
            }
            set
            {
                _bMaintnRatesByBatch = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member ExpryDtsForBtchs
        /// </summary>
        [DataMember]
        public bool ExpryDtsForBtchs
        {
            get
            {
                return _bExpryDtsForBtchs;
            }
            set
            {
                _bExpryDtsForBtchs = value;
            }
        }


        /// <summary>
        /// This propety is to get and set the member MnftrngDtsForBtchs
        /// </summary>
        [DataMember]
        public bool MnftrngDtsForBtchs
        {
            get
            {
                return _bMnftrngDtsForBtchs;
            }
            set
            {
                _bMnftrngDtsForBtchs = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member AllowNegBatchQntites
        /// </summary>
        [DataMember]
        public bool AllowNegBatchQntites
        {
            // Only stored here; no rule in this class ties it to the other batch flags.
            get
            {
                return _bAllowNegBatchQntites;
            }
            set
            {
                _bAllowNegBatchQntites = value;
            }
        }
        /// <summary>
        /// This propety is to get and set the member LoadAllDtlsReltdToBtchsIntoIssues
        /// </summary>
        [DataMember]
        public bool LoadAllDtlsReltdToBtchsIntoIssues
        {
            get
            {
                return _bLoadAllDtlsReltdToBtchsIntoIssues;
            }
            set
            {
                _bLoadAllDtlsReltdToBtchsIntoIssues = value;
            }
        }
        /// <summary>
        /// This propety is to get and set the member DoNotAcptDuplBtchsInInwardDocs
        /// </summary>
        [DataMember]
        public bool DoNotAcptDuplBtchsInInwardDocs
        {
            // This class only holds the flag; the duplicate check itself happens wherever inward
            // documents are saved.
            get
            {
                return _bDoNotAcptDuplBtchsInInwardDocs;
            }
            set
            {
                _bDoNotAcptDuplBtchsInInwardDocs = value;
            }
        }
        /// <summary>
        /// This propety is to get and set the member SortBatchsByExpDt
        /// </summary>
        [DataMember]
        public bool SortBatchsByExpDt
        {
            get
            {
                return _bSortBatchsByExpDt;
            }
            set
            {
                _bSortBatchsByExpDt = value;
            }
        }
        /// <summary>
        /// This propety is to get and set the member IgnoreDayInExpry
        /// </summary>
        [DataMember]
        public bool IgnoreDayInExpry
        {
            // Stored as given; applying it to expiry dates is left to the code that reads this
            // setting.
            get
            {
                return _bIgnoreDayInExpry;
            }
            set
            {
                _bIgnoreDayInExpry = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member DoNotClubBatWithDiffMfDtOrExp
        /// </summary>
        [DataMember]
        public bool DoNotClubBatWithDiffMfDtOrExp
        {
            // Independent of MnftrngDtsForBtchs and ExpryDtsForBtchs here; no combination of these
            // flags is rejected by this class.
            get
            {
                return _bDoNotClubBatWithDiffMfDtOrExp;
            }
            set
            {
                _bDoNotClubBatWithDiffMfDtOrExp = value;
            }
        }

        /// <summary>
        /// This propety is to get and set the member IncOthrsValsInBatchRate
        /// </summary>
        [DataMember]
        public bool IncOthrsValsInBatchRate
        {
            get
            {
                return _bIncOthrsValsInBatchRate;
            }
            set
            {
                _bIncOthrsValsInBatchRate = value;
            }
        }
        /// <summary>
        /// This propety is to get and set the member ExpDatesOpt
        /// </summary>
        [DataMember]
        public bool ExpDatesOpt
        {
            // Stored independently of ExpryDtsForBtchs; this class does not enforce any link
            // between the two flags.
            get
            {
                return _bExpDatesOpt;
            }
            set
            {
                _bExpDatesOpt = value;
            }
        }
        /// <summary>
        /// This propety is to get and set the member InputBatchMRP
        /// </summary>
        [DataMember]
        public bool InputBatchMRP
        {
            // Kept separate from MaintnRatesByBatch; both can be set in any combination.
            get
            {
                return _bInputBatchMRP;
            }
            set
            {
                _bInputBatchMRP = value;
            }
        }
        /// <summary>
        /// This propety is to get and set the member HideRate
        /// </summary>
        [DataMember]
        public bool HideRate
        {
            // Stored as given; hiding the rate is the job of the forms that read it.
            get
            {
                return _bHideRate;
            }
            set
            {
                _bHideRate = value;
            }
        }

        #endregion 
    }
}
