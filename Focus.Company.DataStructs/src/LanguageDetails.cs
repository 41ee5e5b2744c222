using System;
using System.Runtime.Serialization;

namespace Focus.Company.DataStructs
{
    /// <summary>
    /// The languages of a company.
    /// </summary>
    [Serializable, DataContract]
    public class LanguageDetails
    {
        [DataMember]
        public int iLanguageCount { get; set; }
    }
}
