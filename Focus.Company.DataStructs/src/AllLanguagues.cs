using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// A language the company supports.
    /// </summary>
    [Serializable, DataContract]
    public class AllLanguagues
    {
        [DataMember]
        public int iLanguageId { get; set; }

        [DataMember]
        public string sLanguageName { get; set; }

        [DataMember]
        public bool bDefault { get; set; }

        [DataMember]
        public string Caption { get; set; }

        /// <summary>
        /// The language's culture name ("en-US").
        /// </summary>
        [DataMember]
        public string sLanguageCulture { get; set; }
    }
}
