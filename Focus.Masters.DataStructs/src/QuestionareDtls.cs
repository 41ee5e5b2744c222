using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A customer's credit questionnaire: its questions, result bands and the band reached.
    /// </summary>
    [Serializable, DataContract]
    public class QuestionareDtls
    {
        [DataMember]
        public Questions[] QuestSetup { get; set; }

        [DataMember]
        public Questions[] QuestionsAll { get; set; }

        [DataMember]
        public QuestionnaireResult[] QuestResult { get; set; }

        [DataMember]
        public string ResultRemarks { get; set; }

        [DataMember]
        public string ErrorMessege { get; set; }
    }
}
