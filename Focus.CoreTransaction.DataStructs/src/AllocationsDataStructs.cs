/*
 * Holds three plain data carriers for allocation work: a filter of ids, flags and numbers for
 * selecting records, a request record with header, user, priority and group-pick settings, and a
 * progress record pairing a voucher number with a status. They contain no logic and share no
 * state, and each is marked for both DataContractSerializer and runtime serialization.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Allocation Data Filter
    /// </summary>
    [DataContract]
    [Serializable]
    public class AllocationDataFilter
    {
        /// <summary>
        /// Unset ids stay 0 and unset strings stay null, and nothing here checks them.
        /// </summary>
        [DataMember]
        public int iAccountId{get;set;}

        [DataMember]
        public int iProductId { get; set; }

        [DataMember]
        public int iUserId { get; set; }

        [DataMember]
        public bool IsCarton { get; set; }

        [DataMember]
        public string sVoucherNo { get; set; }
        
        [DataMember]
        public string sGroupNo { get; set; }

        [DataMember]
        public int iBinId { get; set; }

        [DataMember]
        public int iSkidId { get; set; }

        [DataMember]
        public int iCategoryId { get; set; }
    }

    /// <summary>
    /// Allocation Data object to use across the application
    /// </summary>
    [DataContract]
    [Serializable]
    public class AllocationData
    {
        /// <summary>
        /// DataContractSerializer skips any property without DataMember, so a new property needs
        /// one to be sent.
        /// </summary>
        [DataMember]
        public int HeaderId { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public bool LineWiseAllocation { get; set; }

        [DataMember]
        public int Priority { get; set; }

        [DataMember]
        public string GroupPickId { get; set; }
       
        
        
    }

    /// <summary>
    /// Allocatin Progress object to hold progress status across the application
    /// </summary>
    [DataContract]
    [Serializable]
    public class AllocationProgress
    {
        [DataMember]
        public string VoucherNo { get; set; }

        /// <summary>
        /// AllocationStatus comes from Focus.Common.DataStructs, which is why that using directive
        /// is needed.
        /// </summary>
        [DataMember]
        public AllocationStatus Status { get; set; }
    }


}
