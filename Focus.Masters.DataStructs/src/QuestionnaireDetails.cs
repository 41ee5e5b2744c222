using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One answer band of a question as exported and imported (mCore_QuestionnaireSetupDetails).
    /// </summary>
    [Serializable, DataContract]
    public class QuestionnaireDetails
    {
        [DataMember]
        public int QuestionDetailId { get; set; }
        [DataMember]
        public int QuestionId { get; set; }
        [DataMember]
        public string TextValue1 { get; set; }
        [DataMember]
        public string TextValue2 { get; set; }
        [DataMember]
        public decimal Points { get; set; }
        [DataMember]
        public string Remarks { get; set; }
    }
}
