using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// One stock move of a product's skid from a location (bin) to another, with its quantities and
    /// the employee it is given to (wndMove; clsAssignedUsers.LoadMoveDetails reads the from-location).
    /// </summary>
    [Serializable, DataContract]
    public class Move
    {
        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public int iSkidId { get; set; }

        [DataMember]
        public decimal iBaseQty { get; set; }

        [DataMember]
        public int iUnit { get; set; }

        [DataMember]
        public decimal iQtyUnitwise { get; set; }

        [DataMember]
        public decimal iQtyEntry { get; set; }

        [DataMember]
        public decimal iQtyCalculated { get; set; }

        [DataMember]
        public int iToEmployee { get; set; }

        [DataMember]
        public int iFromLocationId { get; set; }

        [DataMember]
        public int iToLocationId { get; set; }

        // the moved line (from) and where it goes (to), and the document, as
        // clsAssignedUsers.SaveMoveDetails writes them to cCore_Move and allocates the move
        [DataMember]
        public long iFromTransId { get; set; }

        [DataMember]
        public long iToTransId { get; set; }

        [DataMember]
        public int iHeaderId { get; set; }
    }
}
