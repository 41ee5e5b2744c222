/*
 * Request contract for saving PDC grid column customizations for one screen type, sent as an array
 * of rows.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable, DataContract]

    public class SavePDCGridCustomization
    {
        /// <summary>
        /// The array has no initializer and may be null. Each row also carries its own
        /// iScreenTypeId besides the one below.
        /// </summary>
        [DataMember]
        public PDCGridCustomization[] GridCustomization { get; set; }

        [DataMember]
        public int iScreenTypeId { get; set; }

    }
}
