/*
 * Moves a user's fingerprint record over a WCF data contract, with every property a DataMember. It
 * only holds values and does no checking or conversion between the base64 and ASCII forms.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// Three finger images of a user, each as base64 image and as ASCII template.
    /// </summary>
    [Serializable, DataContract]
    public class FingerPrint
    {
        [DataMember]
        public int iFingerPrintId { get; set; }

        [DataMember]
        public int iUserId { get; set; }

        /// <summary>
        /// The three image strings and the three template strings are separate properties, so
        /// nothing here keeps them in step.
        /// </summary>
        [DataMember]
        public string sBase64Finger1 { get; set; }

        [DataMember]
        public string sBase64Finger2 { get; set; }

        [DataMember]
        public string sBase64Finger3 { get; set; }

        [DataMember]
        public string sASCIFinger1 { get; set; }

        [DataMember]
        public string sASCIFinger2 { get; set; }

        [DataMember]
        public string sASCIFinger3 { get; set; }

        [DataMember]
        public string sMACAddress { get; set; }
    }
}
