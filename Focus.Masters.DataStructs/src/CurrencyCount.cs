using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The number of currencies an older company holds in its database and in its preferences
    /// (the migration's currency check).
    /// </summary>
    [Serializable, DataContract]
    public class CurrencyCount
    {
        [DataMember]
        public string CompanyCode { get; set; }

        [DataMember]
        public int CuurrInDB { get; set; }

        [DataMember]
        public int CuurrInPref { get; set; }
    }
}
