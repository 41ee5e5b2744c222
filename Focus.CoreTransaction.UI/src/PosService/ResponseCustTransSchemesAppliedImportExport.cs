namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustTransSchemesAppliedImportExport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponseCustTransSchemesAppliedImportExport : ResponseBase {
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.CustTransSchemesAppliedImportExport CustTransSchemesAppliedDataField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.CustTransSchemesAppliedImportExport[] CustTransSchemesAppliedListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustTransSchemesAppliedImportExport CustTransSchemesAppliedData {
            get {
                return this.CustTransSchemesAppliedDataField;
            }
            set {
                if ((object.ReferenceEquals(this.CustTransSchemesAppliedDataField, value) != true)) {
                    this.CustTransSchemesAppliedDataField = value;
                    this.RaisePropertyChanged("CustTransSchemesAppliedData");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustTransSchemesAppliedImportExport[] CustTransSchemesAppliedList {
            get {
                return this.CustTransSchemesAppliedListField;
            }
            set {
                if ((object.ReferenceEquals(this.CustTransSchemesAppliedListField, value) != true)) {
                    this.CustTransSchemesAppliedListField = value;
                    this.RaisePropertyChanged("CustTransSchemesAppliedList");
                }
            }
        }
    }
}
