/*
 * Plain data contracts for bin allocation data and account identity, with no behaviour of their
 * own. BinsData pairs an array of BinsDetails rows with one ProductData record, while AccountInfo
 * stands apart. Every class carries both [Serializable] and [DataContract], so it can go through
 * field-based serialization and through DataContractSerializer. DataContractSerializer writes only
 * members marked [DataMember], and here that is every property.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// There is no constructor and no check, so BinDetails and ProductData stay null until they are
    /// assigned; readers must handle a missing array or product.
    /// </summary>
    [Serializable(), DataContract]
    public class BinsData
    {
        [DataMember]
        public BinsDetails[] BinDetails { get; set; }

        [DataMember]
        public ProductData ProductData { get; set; }
    }

    [Serializable(), DataContract]
    public class BinsDetails
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Batch { get; set; }

        [DataMember]
        public long BatchId { get; set; }

        [DataMember]
        public decimal Capacity { get; set; }

        [DataMember]
        public decimal Quantity { get; set; }

        [DataMember]
        public decimal FreeQuantity { get; set; }

        [DataMember]
        public decimal Load { get; set; }

        [DataMember]
        public decimal FreeSpace { get; set; }

        [DataMember]
        public decimal ToBeAllocated { get; set; }

        [DataMember]
        public int Parent { get; set; }

        [DataMember]
        public int Category { get; set; }

        [DataMember]
        public int Distance { get; set; }

        [DataMember]
        public int Level { get; set; }

        [DataMember]
        public bool Group { get; set; }

        /// <summary>
        /// Manufacturedate and Expirydate are held as int, not DateTime, and nothing here says how
        /// a date maps to that number.
        /// </summary>
        [DataMember]
        public int Manufacturedate { get; set; }

        [DataMember]
        public int Expirydate { get; set; }

        /// <summary>
        /// Products is an int array with no length rule, so it may be null or empty.
        /// </summary>
        [DataMember]
        public int[] Products { get; set; }

        [DataMember]
        public byte Type { get; set; }

        [DataMember]
        public int Unit { get; set; }

        [DataMember]
        public int SkidId { get; set; }

        [DataMember]
        public string SkidName { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public string LocationName { get; set; }

        [DataMember]
        public decimal TransQuantity { get; set; }

        [DataMember]
        public int LotNo { get; set; }

        [DataMember]
        public decimal Stock { get; set; }

        [DataMember]
        public bool ConsiderWeight { get; set; }

        [DataMember]
        public decimal WeightCapacity { get; set; }

        [DataMember]
        public decimal WeightLoad { get; set; }

        [DataMember]
        public decimal WeightAvailable { get; set; }

        

    }

    [Serializable(), DataContract]
    public class ProductData
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int Category { get; set; }

        [DataMember]
        public decimal BinCapacity { get; set; }

        [DataMember]
        public string BaseUnit { get; set; }
    }

    [Serializable(), DataContract]
    public class AccountInfo
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public int AccountType { get; set; }
    }
}
