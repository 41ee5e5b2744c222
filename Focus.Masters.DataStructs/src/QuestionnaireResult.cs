using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A profile's result band (mCore_QuestionnaireSetupResult): a total score from FromPoint to
    /// ToPoint gives Remarks.
    /// </summary>
    [Serializable, DataContract]
    public class QuestionnaireResult
    {
        [DataMember]
        public int ResultId { get; set; }
        [DataMember]
        public byte ProfileId { get; set; }
        [DataMember]
        public decimal FromPoint { get; set; }
        [DataMember]
        public decimal ToPoint { get; set; }
        [DataMember]
        public string Remarks { get; set; }
    }
}
