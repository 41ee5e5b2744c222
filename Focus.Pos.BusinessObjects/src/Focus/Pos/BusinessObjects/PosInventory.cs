/*
 * Three data-contract values, sent as the BatchParams member of VoucherExtraFieldsInformation; no
 * logic or checks apply to them.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class PosInventory
    {
        [DataMember]
        public short BatchPick { get; set; }
        [DataMember]
        public int BeforeQuantity { get; set; }

        [DataMember]
        public int AllowExpiredBatches { get; set; }
    }
}
