/*
 * Pairs a local field name with an external field name, plus a MasterSelectionType integer, as one
 * serializable mapping entry.
 */
using System;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [System.Runtime.Serialization.DataContract()]
    public class ImportExternalFile
    {
        [System.Runtime.Serialization.DataMember()]
        public string LocalFieldName { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public string ExternalFieldName { get; set; }
        /// <summary>
        /// Held as a plain int here, unlike the MasterSelectionType-typed properties in
        /// PBMastersCodeNameSelection.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public int MasterSelectionType { get; set; }
    }
}
