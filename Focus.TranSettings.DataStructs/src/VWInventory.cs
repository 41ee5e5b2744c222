/*
 * Holds one voucher's inventory settings as independent data members: account ids, several byte
 * options, a 64-bit InventoryFlag and bool switches.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWInventory
    {

        [DataMember]
        public int CostOfIssueAccount { get; set; }

        [DataMember]
        public int SalesPurchaseAccount { get; set; }

        /// <summary>
        /// The byte members ProductRate, ReserveFlags, BatchPick, BinsPick and RFID hold 0 to 255.
        /// Assigning an int to one needs an explicit cast, which keeps only the low 8 bits when
        /// unchecked, so 260 becomes 4.
        /// </summary>
        [DataMember]
        public byte ProductRate { get; set; }

        [DataMember]
        public byte ReserveFlags { get; set; }

        [DataMember]
        public byte BatchPick { get; set; }

        /// <summary>
        /// A ulong, so all 64 bits can serve as flags and the value never goes negative.
        /// </summary>
        [DataMember]
        public ulong InventoryFlag { get; set; }

        [DataMember]
        public int BarcodeFlags { get; set; }

        [DataMember]
        public int BarcodeField { get; set; }

        [DataMember]
        public byte BinsPick { get; set; }

        [DataMember]
        public int CashAccount { get; set; }

        [DataMember]
        public bool DoNotRoundOffRate { get; set; }

        [DataMember]
        public bool DoNotAcceptNegQty { get; set; }

        [DataMember]
        public byte RFID { get; set; }

        [DataMember]
        public bool EnableQC { get; set; }

        [DataMember]
        public bool RaiseProductionOrder { get; set; }

        [DataMember]
        public bool DontRefreshRate { get; set; }

        [DataMember]
        public int LinkSeq { get; set; }
    }
}
