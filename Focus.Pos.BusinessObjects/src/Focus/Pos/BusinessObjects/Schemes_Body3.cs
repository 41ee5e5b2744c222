/*
 * A data-contract class for a voucher line tied to a SchemeBody1ID. It holds the DVReg id and
 * name, a quantity, a minimum bill value and an embedded DiscountVoucherReg. It derives from
 * NotifyPropertyChangedBase, and only the setters for DVRegId, DVRegName, SchemeBody1ID, Quantity
 * and MinBillValToRedeem call OnPropertyChanged.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    /// <summary>
    /// [XmlRoot] with no arguments makes XmlSerializer use the class name as the root element. This
    /// works alongside the data-contract and [Serializable] paths.
    /// </summary>
    [Serializable]
    [DataContract]
    [XmlRoot]
    public class Schemes_Body3 : NotifyPropertyChangedBase
    {
        #region Members
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iDVRegId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _sDVRegName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iSchemeBody1ID;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double _iQuantity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DiscountVoucherReg _DiscVoucherRegData;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        short _iStatusId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double dMinBillValToRedeem;
        #endregion

        #region Properties
        [DataMember]
        public int DVRegId { get { return _iDVRegId; } set { _iDVRegId = value; OnPropertyChanged("DVRegId");  } }

        [DataMember]
        public string DVRegName { get { return _sDVRegName; } set { _sDVRegName = value; OnPropertyChanged("DVRegName");  } }

        [DataMember]
        public int SchemeBody1ID { get { return _iSchemeBody1ID; } set { _iSchemeBody1ID = value; OnPropertyChanged("SchemeBody1ID");  } }

        [DataMember]
        public double Quantity { get { return _iQuantity; } set { _iQuantity = value; OnPropertyChanged("Quantity");} }

        /// <summary>
        /// DiscVoucherRegData and StatusId set their fields without calling OnPropertyChanged, so
        /// bound views get no change call for them.
        /// </summary>
        [DataMember]
        public DiscountVoucherReg DiscVoucherRegData { get { return _DiscVoucherRegData; } set { _DiscVoucherRegData = value; } }

        [DataMember]
        public short StatusId { get { return _iStatusId; } set { _iStatusId = value; } }

        /// <summary>
        /// MinBillValToRedeem is a double with no bound enforced here; zero or negative values are
        /// stored as given.
        /// </summary>
        [DataMember]
        public double MinBillValToRedeem { get { return dMinBillValToRedeem; } set { dMinBillValToRedeem = value; OnPropertyChanged("MinBillValToRedeem"); } }
        #endregion
    }
}
