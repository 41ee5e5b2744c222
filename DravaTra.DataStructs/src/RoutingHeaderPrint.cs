/*
 * Print-side data contracts for a routing header and its process lines. The header carries codes,
 * lot-size range, validity, version and audit fields, plus arrays of grouped work centers and
 * process details. Every property is a data member.
 */
using System;

namespace DravaTra.DataStructs
{
    [System.Serializable]
    [System.Runtime.Serialization.DataContract()]
    public class RoutingHeaderPrint
    {
        [System.Runtime.Serialization.DataMember()]
        public int iRoutingId { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public string sCode { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public string sDesc { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public string sBOMName { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public string sBOMCode { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public bool bSetAsDefault { get; set; }

        /// <summary>
        /// The lot-size range is decimal, so fractional bounds survive serialization without
        /// rounding.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public decimal dFromLotSize { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public decimal dToLotSize { get; set; }

        /// <summary>
        /// Validity bounds are plain ints, not DateTime, matching the integer dates used elsewhere.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public int iValidFrom { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int iValidTo { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int iVersion { get; set; }

        /// <summary>
        /// Despite the prefix, both creator and modifier are strings.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public string iCreatedBy { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public string iModifiedBy { get; set; }

        /// <summary>
        /// Date and time are stored in separate int members, so a full timestamp needs both of
        /// them.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public int iCreatedDate { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int iCreatedTime { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int iModifiedDate { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int iModifiedTime { get; set; }

        /// <summary>
        /// Neither array is created here, so both are null unless the sender fills them.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public GroupWorkCenter[] arrGroupWorkCenter { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public ProcessDetails[] arrProcessDetails { get; set; }
    }

    /// <summary>
    /// One process line on a routing print, tied to a work center, product and process id.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract()]
    public class ProcessDetails
    {
        [System.Runtime.Serialization.DataMember()]
        public string sProcessName { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int iWorkCenterId { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public string sDescription { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int iProduct { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int iProcessId { get; set; }

        /// <summary>
        /// Declared as string despite its prefix, so whatever marks input is sent as text.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public string bInput { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public decimal dQuantity { get; set; }
    }
}
