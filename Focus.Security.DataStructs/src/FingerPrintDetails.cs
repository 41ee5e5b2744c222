using System;
using System.Runtime.Serialization;

namespace Focus.Security.DataStructs
{
    /// <summary>
    /// A user who logs in by finger print, with the stored prints.
    /// </summary>
    [Serializable, DataContract]
    public class FingerPrintDetails
    {
        [DataMember]
        public int iUserId { get; set; }

        [DataMember]
        public string sUserName { get; set; }

        [DataMember]
        public string sPassword { get; set; }

        [DataMember]
        public string ASCIPrint1 { get; set; }

        [DataMember]
        public string ASCIPrint2 { get; set; }

        [DataMember]
        public string ASCIPrint3 { get; set; }
    }
}
