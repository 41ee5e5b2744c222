namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseKitEntry", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponseKitEntry : ResponseBase {
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.KitEntry KitDataField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.KitEntry[] KitDataListField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairDataField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.KitEntry KitData {
            get {
                return this.KitDataField;
            }
            set {
                if ((object.ReferenceEquals(this.KitDataField, value) != true)) {
                    this.KitDataField = value;
                    this.RaisePropertyChanged("KitData");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.KitEntry[] KitDataList {
            get {
                return this.KitDataListField;
            }
            set {
                if ((object.ReferenceEquals(this.KitDataListField, value) != true)) {
                    this.KitDataListField = value;
                    this.RaisePropertyChanged("KitDataList");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] PairData {
            get {
                return this.PairDataField;
            }
            set {
                if ((object.ReferenceEquals(this.PairDataField, value) != true)) {
                    this.PairDataField = value;
                    this.RaisePropertyChanged("PairData");
                }
            }
        }
    }
}
