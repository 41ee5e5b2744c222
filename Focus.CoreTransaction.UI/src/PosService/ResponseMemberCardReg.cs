namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseMemberCardReg", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponseMemberCardReg : ResponseBase {
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.MemberCardSeries[] CardSeriseListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberCardSeries[] CardSeriseList {
            get {
                return this.CardSeriseListField;
            }
            set {
                if ((object.ReferenceEquals(this.CardSeriseListField, value) != true)) {
                    this.CardSeriseListField = value;
                    this.RaisePropertyChanged("CardSeriseList");
                }
            }
        }
    }
}
