/*
 * Defines data-contract shapes for assigning transaction lines to users and passing voucher data.
 * AssignedUsers holds a grid of rows plus a list of AllocationLineWise lines. Each line holds
 * AllocationQtyData entries that pair an allocated quantity with a user id and a status.
 * VoucherInf carries voucher types, an allocation status and a flag alongside a result grid.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Web;


namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Has no access modifier, so it is internal to this assembly, and it has no members.
    /// </summary>
    class CoreTransaction
    {
    }

    [Serializable()]
    [System.Runtime.Serialization.DataContract]
    public class AssignedUsers
    {
        /// <summary>
        /// A jagged object array; with DataContractSerializer, each element must be a primitive or
        /// a declared known type to serialize.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
		public object[][] DataArray { get; set; }

        [System.Runtime.Serialization.DataMember]
		public int iVouchersCount { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string sGroupPickId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<AllocationLineWise> lstAllocationLineWise { get; set; }

        /// <summary>
        /// A public field with an initializer, so new instances start with an empty list.
        /// DataContractSerializer builds objects without running initializers, so a deserialized
        /// instance holds null here when the payload omits the member.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<GridCustomization> lstTreeCustomization = new List<GridCustomization>();
    }


    [Serializable()]
    [System.Runtime.Serialization.DataContract]
    public class AllocationLineWise
    {
        [System.Runtime.Serialization.DataMember]
        public bool bSelect { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int HeaderId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public long TransactionId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int BinId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public long ToTransactionId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int ToBinId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string sProduct { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string sProductName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal Quantity { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal xFactor { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int AllocatedUserId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int SkidId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int Flag { get; set; }

        [System.Runtime.Serialization.DataMember]
        public object[][] DataArray { get; set; }

        /// <summary>
        /// There is no initializer, unlike lstTreeCustomizationBody below, so this is null until
        /// set.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<AllocationQtyData> lstAllocationQtyData { get; set; }

        /// <summary>
        /// Has the same initializer behaviour as lstTreeCustomization in AssignedUsers: empty when
        /// built with new, and null after deserialization if the payload omits it.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<GridCustomization> lstTreeCustomizationBody = new List<GridCustomization>();
    }

    [Serializable()]
    [System.Runtime.Serialization.DataContract]
    public class AllocationQtyData
    {
        [System.Runtime.Serialization.DataMember]
        public decimal AllocatedQty { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int AllocatedUserId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public short Status { get; set; }
    }

    [Serializable()]
    [System.Runtime.Serialization.DataContract]
    public class VoucherInf
    {
        [System.Runtime.Serialization.DataMember]
        public int[] VoucherType { get; set; }

        [System.Runtime.Serialization.DataMember]
        public AllocationStatus Astatus { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool Allocated { get; set; }

        [System.Runtime.Serialization.DataMember]
        public object[][] Data { get; set; }
    }

}
