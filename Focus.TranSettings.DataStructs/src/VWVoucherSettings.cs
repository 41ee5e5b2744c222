/*
 * Gathers the settings of one voucher type into a single object that DataContractSerializer, WCF
 * or binary serialization can carry whole. Each member is a plain auto-property with no checks, so
 * the object holds only what its loader assigns. No [DataMember] sets a Name, so each member's
 * wire name is its property name, and renaming a property stops earlier data from mapping onto it.
 */
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The settings of a voucher type, handed to the external methods a voucher calls.
    /// </summary>
    [Serializable, DataContract]
    public class VWVoucherSettings
    {

        /// <summary>
        /// ScreenFields and VoucherFields both hold VWVoucherFields entries; like every array here,
        /// each stays null until a caller assigns it.
        /// </summary>
        [DataMember]
        public VWVoucherFields[] ScreenFields { get; set; }

        [DataMember]
        public VWVoucherFields[] VoucherFields { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public string RateFormula { get; set; }

        [DataMember]
        public ExternalModules[] ArrExternalModules { get; set; }

        [DataMember]
        public VWIntraCompany IntraCompExportFlds { get; set; }

        [DataMember]
        public VWDocument Documents { get; set; }

        [DataMember]
        public VWVoucherSeries[] VoucherSeries { get; set; }

        [DataMember]
        public VWVoucherTriggers[] VoucherTriggers { get; set; }

        [DataMember]
        public VWVoucherPanels[] VoucherPanels { get; set; }

        [DataMember]
        public VWViews[] VoucherViews { get; set; }

        [DataMember]
        public VWMiscellenous Misc { get; set; }

        [DataMember]
        public VWHirePurchase VoucherHP { get; set; }

        [DataMember]
        public VWInventory Inventory { get; set; }

        [DataMember]
        public VoucherReport[] VoucherReports { get; set; }

        [DataMember]
        public VoucherScheme VoucherScheme { get; set; }

        [DataMember]
        public bool UsedAsBase { get; set; }

        /// <summary>
        /// PrevVouchers and NextVouchers hold only id and name pairs, not full settings objects.
        /// </summary>
        [DataMember]
        public IdNamePair[] PrevVouchers { get; set; }

        [DataMember]
        public IdNamePair[] NextVouchers { get; set; }

        [DataMember]
        public bool IsAuthDefined { get; set; }

        [DataMember]
        public int RateFormulaBehaviour { get; set; }

        [DataMember]
        public string QtyFormula { get; set; }

        [DataMember]
        public string RestrictFormula { get; set; }

        [DataMember]
        public string RestrictFormulaMessage { get; set; }

        /// <summary>
        /// This is a byte rather than a bool, so it can carry values beyond 0 and 1.
        /// </summary>
        [DataMember]
        public byte WarnAndStop { get; set; }

        [DataMember]
        public Rules[] ArrViewRules { get; set; }

        [DataMember]
        public VWVoucherTree VTree { get; set; }

        [DataMember]
        public int iMaxScreenBodyMap { get; set; }

        [DataMember]
        public int iMaxScreenFooterMap { get; set; }

        [DataMember]
        public Rules[] ArrVoucherRules { get; set; }
    }
}
