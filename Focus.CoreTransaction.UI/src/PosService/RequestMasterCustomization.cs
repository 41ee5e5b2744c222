namespace Focus.CoreTransaction.UI.PosService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestMasterCustomization", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestMasterCustomization : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MasterCustomization[] MasterCustRecordsField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MasterCustomization[] MasterCustRecords {
            get {
                return this.MasterCustRecordsField;
            }
            set {
                if ((object.ReferenceEquals(this.MasterCustRecordsField, value) != true)) {
                    this.MasterCustRecordsField = value;
                    this.RaisePropertyChanged("MasterCustRecords");
                }
            }
        }
    }
}
