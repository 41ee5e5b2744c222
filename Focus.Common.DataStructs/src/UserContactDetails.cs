/*
 * Gathers one user's contact data (name, mobile and phone numbers, e-mail, signature bytes,
 * employee id and remarks) as a serializable contract. Its flags mark the user as current,
 * authorising, next to authorise, creator or modifier.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class UserContactDetails
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public bool IsCurrentUser { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }

        [DataMember]
        public string EmailId { get; set; }

        /// <summary>
        /// Signature is a raw byte array that is serialized whole; it may be null when no signature
        /// is set.
        /// </summary>
        [DataMember]
        public byte[] Signature { get; set; }

        [DataMember]
        public int EmployeeId { get; set; }

        [DataMember]
        public bool IsNextAuthUser { get; set; }

        [DataMember]
        public bool IsAuthUser { get; set; }

        [DataMember]
        public string Remarks { get; set; }

        [DataMember]
        public bool IsCreatedByUser { get; set; }

        [DataMember]
        public bool IsModifiedByUser { get; set; }
    }
}
