using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// The user's alternate language and POS settings (PosUser above 0: a POS user; PrefValMacAddr 1: outlet and counter come from the machine's MAC address).
    /// </summary>
    [Serializable, DataContract]
    public class AlterLanguageAndPosUser
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int PosUser { get; set; }

        [DataMember]
        public int UserAlterLanguage { get; set; }

        /// <summary>
        /// The language the user works in.
        /// </summary>
        [DataMember]
        public int UserLanguage { get; set; }

        [DataMember]
        public int PrefValMacAddr { get; set; }
    }
}
