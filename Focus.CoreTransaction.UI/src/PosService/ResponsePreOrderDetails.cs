namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponsePreOrderDetails", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponsePreOrderDetails : ResponseBase {
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.PreOrderDetails[] PreOrderDetailsListField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.VoucherData VoucherHeaderExtraFieldsInfoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PreOrderDetails[] PreOrderDetailsList {
            get {
                return this.PreOrderDetailsListField;
            }
            set {
                if ((object.ReferenceEquals(this.PreOrderDetailsListField, value) != true)) {
                    this.PreOrderDetailsListField = value;
                    this.RaisePropertyChanged("PreOrderDetailsList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.VoucherData VoucherHeaderExtraFieldsInfo {
            get {
                return this.VoucherHeaderExtraFieldsInfoField;
            }
            set {
                if ((object.ReferenceEquals(this.VoucherHeaderExtraFieldsInfoField, value) != true)) {
                    this.VoucherHeaderExtraFieldsInfoField = value;
                    this.RaisePropertyChanged("VoucherHeaderExtraFieldsInfo");
                }
            }
        }
    }
}
