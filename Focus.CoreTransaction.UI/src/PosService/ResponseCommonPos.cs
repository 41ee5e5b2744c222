namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCommonPos", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponseCommonPos : ResponseBase {
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.CommonPos CommonPosDataField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] ProductCodesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CommonPos CommonPosData {
            get {
                return this.CommonPosDataField;
            }
            set {
                if ((object.ReferenceEquals(this.CommonPosDataField, value) != true)) {
                    this.CommonPosDataField = value;
                    this.RaisePropertyChanged("CommonPosData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] ProductCodes {
            get {
                return this.ProductCodesField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductCodesField, value) != true)) {
                    this.ProductCodesField = value;
                    this.RaisePropertyChanged("ProductCodes");
                }
            }
        }
    }
}
