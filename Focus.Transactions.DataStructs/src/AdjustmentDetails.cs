/*
 * Carries the state of one bill-adjustment operation as a single WCF data contract, with no logic
 * of its own: every public member is a settable property marked DataMember, so
 * DataContractSerializer writes and reads each one by its property name. The members fall into
 * switches for parts of the adjustment form, identifiers for header, customer, currency and tag,
 * amounts often kept in pairs for base and transaction currency, display strings, and collections
 * of BillAdjustment rows. The class computes and checks none of them, so any relation between an
 * amount and its other-currency partner holds only if the code filling the object keeps it.
 */
using System;
using System.Collections.Generic; 
using Focus.Common.DataStructs;
using System.Runtime.Serialization;
using Focus.RD.DataStructs;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// With no Name or Namespace given, the contract name is the class name and its namespace is
    /// derived from the CLR namespace, so renaming or moving the class changes the wire contract
    /// seen by the other side.
    /// </summary>
    [DataContract]
    public class AdjustmentDetails
    {
        #region Fields

        /// <summary>
        /// The DataMember name defaults to the property name, so renaming any property here changes
        /// the serialized element name. With no Order set, members are written in alphabetical
        /// order rather than in source order.
        /// </summary>
        [DataMember]
        public Boolean m_bHideSave
        {
            get;
            set;
        }

        [DataMember]
        public String m_sNarration
        {
            get;
            set;
        }

        [DataMember]
        public VTTYPE m_iVTType
        {
            get;
            set;
        }

        [DataMember]
        public AccountTypes m_iAccountTypes
        {
            get;
            set;
        }

        [DataMember]
        public int m_iHeaderId
        {
            get;
            set;
        }

        [DataMember]
        public int m_iCustomerId
        {
            get;
            set;
        }

        [DataMember]
        public int m_iCurrencyId
        {
            get;
            set;
        }

        [DataMember]
        public int m_iFATagId
        {
            get;
            set;
        }

        [DataMember]
        public bool m_bPositiveAmount
        {
            get;
            set;
        }

        [DataMember]
        public int m_iInvoiceDate
        {
            get;
            set;
        }

        [DataMember]
        public bool m_bInvType
        {
            get;
            set;
        }

        [DataMember]
        public bool AllowOnAccountEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// The true default applies only to objects made with new. DataContractSerializer does not
        /// run field initializers when it creates the object, so after deserialization the value
        /// comes from the incoming data, and it is false if the member is absent.
        /// </summary>
        private bool m_bAllowNewReferenceEnabled = true;
        [DataMember]
        public bool AllowNewReferenceEnabled
        {
            get { return m_bAllowNewReferenceEnabled; }
            set { m_bAllowNewReferenceEnabled = value; }
        }

        /// <summary>
        /// Same pattern as the field above: true for new instances, and whatever the incoming data
        /// says (false if absent) for deserialized ones.
        /// </summary>
        private bool m_bAllowShowBillsEnabled = true;
        [DataMember]
        public bool AllowShowBillsEnabled
        {
            get { return m_bAllowShowBillsEnabled; }
            set { m_bAllowShowBillsEnabled = value; }
        }

        [DataMember]
        public bool m_bEnterNarration
        {
            get;
            set;
        }

        [DataMember]
        public bool tbBreakUpTagWise
        {
            get;
            set;
        }

        [DataMember]
        public bool tbInstallment
        {
            get;
            set;
        }

        [DataMember]
        public bool InstDepartmentEnabled
        {
            get;
            set;
        }

        [DataMember]
        public bool bUseLocalCurrency
        {
            get;
            set;
        }

        [DataMember]
        public bool bMaintainInInvoiceCurrency
        {
            get;
            set;
        }

        [DataMember]
        public bool bDirectConversion
        {
            get;
            set;
        }

        [DataMember]
        public bool m_bAccountAgainstRef
        {
            get;
            set;
        }

        [DataMember]
        public bool m_bProductAgainstRef
        {
            get;
            set;
        }

        [DataMember]
        public bool m_bAccountNewRef
        {
            get;
            set;
        }

        [DataMember]
        public bool m_bProductNewRef
        {
            get;
            set;
        }

        [DataMember]
        public bool m_bBaseCurrencyOnly
        {
            get;
            set;
        }

        [DataMember]
        public bool bChangeIndex
        {
            get;
            set;
        }

        [DataMember]
        public int iChangeIndexCount
        {
            get;
            set;
        }

        [DataMember]
        public String m_strNewRefTagName
        {
            get;
            set;
        }

        [DataMember]
        public String m_strAgainstRefTagName
        {
            get;
            set;
        }

        [DataMember]
        public int m_iPickAmountControl
        {
            get;
            set;
        }

        /// <summary>
        /// Decimal keeps exact base-ten values through serialization, so amounts round-trip without
        /// binary rounding.
        /// </summary>
        [DataMember]
        public Decimal m_dAmount
        {
            get;
            set;
        }

        /// <summary>
        /// From here on, many amounts come in pairs, a plain member and one suffixed TransCurr or
        /// TranCurr; nothing in this class converts one into the other.
        /// </summary>
        [DataMember]
        public Decimal m_NewRef
        {
            get;
            set;
        }

        [DataMember]
        public Decimal m_NewRefTransCurr
        {
            get;
            set;
        }

        /// <summary>
        /// Declared as object, so the serializer records the runtime type in the output; a runtime
        /// type that is neither primitive nor a known type of the contract makes serialization
        /// throw.
        /// </summary>
        [DataMember]
        public object m_NewRefTag
        {
            get;
            set;
        }

        [DataMember]
        public object m_NewRefTagTranCurr
        {
            get;
            set;
        }

        /// <summary>
        /// These are text values kept as strings; nothing here parses them or checks them against
        /// the Decimal amounts.
        /// </summary>
        [DataMember]
        public String tbNewRefAmountAdjValue
        {
            get;
            set;
        }

        [DataMember]
        public String tbNewRefBalAmountValue
        {
            get;
            set;
        }

        [DataMember]
        public String tbNewRefAmountAdjValueTranCurr
        {
            get;
            set;
        }

        [DataMember]
        public String tbNewRefBalAmountValueTranCurr
        {
            get;
            set;
        }

        [DataMember]
        public String tbAgainstRefAmountAdjValue
        {
            get;
            set;
        }

        [DataMember]
        public String tbAgainstRefAmountAdjValueTranCurr
        {
            get;
            set;
        }

        [DataMember]
        public Decimal m_OnAccount
        {
            get;
            set;
        }

        [DataMember]
        public Decimal m_OnAccountTransCurr
        {
            get;
            set;
        }

        [DataMember]
        public Decimal m_dMisAdjAmount
        {
            get;
            set;
        }

        [DataMember]
        public Decimal m_dMisAdjAmountTranCurr
        {
            get;
            set;
        }

        /// <summary>
        /// The precision values are only carried here; no amount in this class is rounded to them.
        /// </summary>
        [DataMember]
        public int m_iPrecision
        {
            get;
            set;
        }

        [DataMember]
        public Int32 m_iLocalPrecision
        {
            get;
            set;
        }

        [DataMember]
        public Decimal m_dTransactionCurrencyAmount
        {
            get;
            set;
        }

        /// <summary>
        /// Byte limits this index to 0 to 255, while the previous index below is Int32. Copying the
        /// previous index in needs a cast: unchecked, 300 becomes 300 - 256 = 44, and in a checked
        /// context it throws.
        /// </summary>
        [DataMember]
        public Byte AdjustBillsIndex
        {
            get;
            set;
        }

        [DataMember]
        public bool AdvanceOrAgainstRefAdj
        {
            get;
            set;
        }

        [DataMember]
        public bool m_RemoveDiscountColumn
        {
            get;
            set;
        }

        [DataMember]
        public Int32 iAdjustBillsPreviousIndex
        {
            get;
            set;
        }

        [DataMember]
        public Int32 iLocalCurrencyId
        {
            get;
            set;
        }

        [DataMember]
        public int m_iAgainstRefMasterTypeId
        {
            get;
            set;
        }

        [DataMember]
        public int m_iNewRefMasterTypeId
        {
            get;
            set;
        }

        /// <summary>
        /// No list or array in this class is initialised, so a new instance has them null, and a
        /// deserialized one also has null wherever the member was missing. Readers must test for
        /// null before iterating.
        /// </summary>
        [DataMember]
        public List<IdNamePair> lstCurrencys
        {
            get;
            set;
        }

        [DataMember]
        public List<IdNamePair> lstAccount
        {
            get;
            set;
        }

        [DataMember]
        public List<IdNamePair> lstProducts
        {
            get;
            set;
        }

        [DataMember]
        public List<IdNamePair> lstTags
        {
            get;
            set;
        }

        [DataMember]
        public LocalCurrency m_LocalCurrency
        {
            get;
            set;
        }

        [DataMember]
        public LocalCurrency m_TransactionCurrency
        {
            get;
            set;
        }

        [DataMember]
        public DefaultCurrency m_DefaultCurrency
        {
            get;
            set;
        }

        [DataMember]
        public ReferenceType m_objReferenceType
        {
            get;
            set;
        }

        [DataMember]
        public BillFilter m_objBillFilter
        {
            get;
            set;
        }

        /// <summary>
        /// Pending bills are a List while the other BillAdjustment groups are arrays, so only this
        /// one can be added to in place.
        /// </summary>
        [DataMember]
        public List<BillAdjustment> m_lstPendingBills
        {
            get;
            set;
        }

        [DataMember]
        public BillAdjustment[] m_arrBreakupByTag
        {
            get;
            set;
        }

        [DataMember]
        public BillAdjustment[] m_arrInstallments
        {
            get;
            set;
        }

        [DataMember]
        public AdjustedVouchers[] arrAdjustedVouchers
        {
            get;
            set;
        }

        [DataMember]
        public BillAdjustment[] m_arrAdjustedReferences
        {
            get;
            set;
        }

        /// <summary>
        /// These totals and footer figures are stored values only; the class never sums the bill
        /// rows to produce them.
        /// </summary>
        [DataMember]
        public Decimal dAmtToBeAdjInBaseCurr
        {
            get;
            set;
        }

        [DataMember]
        public Decimal dTotalAmountAdjusted
        {
            get;
            set;
        }

        [DataMember]
        public Decimal dRemainingAmountToBeAdjusted
        {
            get;
            set;
        }

        [DataMember]
        public Decimal dFooterAmtAdjustedInBaseCurr
        {
            get;
            set;
        }

        [DataMember]
        public Decimal dFooterAmtAdjustedInTransCurr
        {
            get;
            set;
        }

        [DataMember]
        public Decimal dFooterAmtToBeAdjInBaseCurr
        {
            get;
            set;
        }

        [DataMember]
        public Decimal dFooterAmtToBeAdjInTransCurr
        {
            get;
            set;
        }

        [DataMember]
        public bool ApplyDiscountForPartialPayment
        {
            get;
            set;
        }

        /// <summary>
        /// A plain string slot; an empty or null value carries no meaning that this class assigns.
        /// </summary>
        [DataMember]
        public string ErrorMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 0 when never set or missing from the incoming data.
        /// </summary>
        [DataMember]
        public int MinInstallments
        {
            get;
            set;
        }

        #endregion
    }
}
