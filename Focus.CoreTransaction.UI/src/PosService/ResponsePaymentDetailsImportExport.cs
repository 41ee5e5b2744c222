namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponsePaymentDetailsImportExport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponsePaymentDetailsImportExport : ResponseBase {
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.PaymentDetailsImportExport PaymentDetailsImpExpField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PaymentDetailsImportExport PaymentDetailsImpExp {
            get {
                return this.PaymentDetailsImpExpField;
            }
            set {
                if ((object.ReferenceEquals(this.PaymentDetailsImpExpField, value) != true)) {
                    this.PaymentDetailsImpExpField = value;
                    this.RaisePropertyChanged("PaymentDetailsImpExp");
                }
            }
        }
    }
}
