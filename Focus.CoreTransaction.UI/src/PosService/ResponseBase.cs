namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// What every reply of the POS service carries: whether the request succeeded.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseBase", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public partial class ResponseBase : MessageBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private AcknowledgeType AcknowledgeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AcknowledgeType Acknowledge {
            get {
                return this.AcknowledgeField;
            }
            set {
                if ((this.AcknowledgeField.Equals(value) != true)) {
                    this.AcknowledgeField = value;
                    this.RaisePropertyChanged("Acknowledge");
                }
            }
        }
    }
}
