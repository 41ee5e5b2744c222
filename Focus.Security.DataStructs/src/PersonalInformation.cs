/*
 * Holds a user's own details as a WCF data contract. Every property is a DataMember and is sent
 * with the object, including the e-mail password, the security answer and the photo bytes.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// What a user keeps about himself: name, contacts, security question, photo.
    /// </summary>
    [Serializable, DataContract]
    public class PersonalInformation
    {
        [DataMember]
        public string Fullname { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string EmailPwd { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string Mobile { get; set; }

        [DataMember]
        public string Question { get; set; }

        [DataMember]
        public string Answer { get; set; }

        /// <summary>
        /// Raw image bytes, null until a photo is assigned.
        /// </summary>
        [DataMember]
        public byte[] Photo { get; set; }
    }
}
