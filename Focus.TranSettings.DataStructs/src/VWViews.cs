/*
 * Describes one view: its id, name and options, the VWVoucherFields it lists, and the ArrUsers and
 * ArrRoles id arrays. Each array is null when absent.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWViews
    {

        [DataMember]
        public int[] ArrUsers { get; set; }

        [DataMember]
        public int iViewId { get; set; }

        [DataMember]
        public VWVoucherFields[] ArrFields { get; set; }

        [DataMember]
        public string sViewName { get; set; }

        [DataMember]
        public int iOption { get; set; }

        [DataMember]
        public bool bAllowEntryManually { get; set; }

        [DataMember]
        public int iLoadDocFrom { get; set; }

        [DataMember]
        public int[] ArrRoles { get; set; }

        /// <summary>
        /// An ordinary data member, so it is serialized and returned with the rest of the view
        /// unless a caller resets it.
        /// </summary>
        [DataMember]
        public bool bNew { get; set; }

        [DataMember]
        public int VoucherType { get; set; }
    }
}
