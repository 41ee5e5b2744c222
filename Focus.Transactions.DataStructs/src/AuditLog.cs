/*
 * AuditLog and VoucherFlds are plain data holders. In AuditLog, data contract serialization
 * carries only the members marked DataMember, while Serializable binary serialization keeps every
 * field. VoucherFlds lays its fields out in declared order with one-byte packing, so its unmanaged
 * size is fixed and has no padding between fields.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Focus.Transactions.DataStructs
{
    [Serializable]
    [DataContract]
    public class AuditLog
    {
        [DataMember]
        public int SessionId { get; set; }

        [DataMember]
        public int HeaderId { get; set; }

        [DataMember]
        public ActionType ActionType { get; set; }

        [DataMember]
        public SourceType SourceType { get; set; }

        [DataMember]
        public int ModifiedDate { get; set; }

        [DataMember]
        public int ModifiedTime { get; set; }

        public VoucherSource VoucherSource { get; set; }

        public int UserId { get; set; }
}

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VoucherFlds
    {
        public int iUniqueId;

        /// <summary>
        /// sCaption marshals inline as exactly 60 two-byte elements, whatever the length of the
        /// text it holds.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray,ArraySubType = UnmanagedType.I2, SizeConst=60)] 
	    public char[] sCaption;
 	
	    public int iDataTypeId;
        public Byte iModuleType;
}
}
