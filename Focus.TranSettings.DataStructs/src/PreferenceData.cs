using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// One preference category (cCore_PreferenceVal/cCore_PreferenceText iCategory): its number settings and its text settings.
    /// </summary>
    [Serializable, DataContract]
    public class PreferenceData
    {
        /// <summary>
        /// The category (iCategory).
        /// </summary>
        [DataMember]
        public int TagId { get; set; }
        [DataMember]
        public PrefFldVal[] IdValArray { get; set; }
        [DataMember]
        public PrefFldText[] IdTextArray { get; set; }
    }
}
