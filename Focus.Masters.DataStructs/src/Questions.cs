using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A questionnaire question (mCore_QuestionnaireSetup) or one of its answer bands
    /// (mCore_QuestionnaireSetupDetails): the band's values are text, whole numbers or decimals
    /// by the field's data type, and score Points.
    /// </summary>
    [Serializable, DataContract]
    public class Questions
    {
        [DataMember]
        public int QuestionId { get; set; }
        [DataMember]
        public byte ProfileId { get; set; }
        [DataMember]
        public string Question { get; set; }
        [DataMember]
        public int FieldID { get; set; }
        /// <summary>
        /// 0: the question asks a master field; otherwise a computed variable (VariableName).
        /// </summary>
        [DataMember]
        public byte FieldType { get; set; }
        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public int DataTypeId { get; set; }
        [DataMember]
        public int QuestionDetailId { get; set; }
        [DataMember]
        public string TextValue1 { get; set; }
        [DataMember]
        public string TextValue2 { get; set; }
        [DataMember]
        public int NumValue1 { get; set; }
        [DataMember]
        public int NumValue2 { get; set; }
        [DataMember]
        public decimal DecValue1 { get; set; }
        [DataMember]
        public decimal DecValue2 { get; set; }
        [DataMember]
        public decimal Points { get; set; }
        [DataMember]
        public string Remarks { get; set; }
        /// <summary>
        /// The value the master holds for the question's field.
        /// </summary>
        [DataMember]
        public string ValueEnter { get; set; }
        [DataMember]
        public List<QuestionnaireDetails> lstQuestionDetails { get; set; }
        [DataMember]
        public List<QuestionnaireResult> lstQuestionResult { get; set; }
    }
}
