namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponsePreferences", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponsePreferences : ResponseBase {
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.Preferences PreferenceField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.Preferences[] PreferencelistField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string TblMntStringField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Preferences Preference {
            get {
                return this.PreferenceField;
            }
            set {
                if ((object.ReferenceEquals(this.PreferenceField, value) != true)) {
                    this.PreferenceField = value;
                    this.RaisePropertyChanged("Preference");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Preferences[] Preferencelist {
            get {
                return this.PreferencelistField;
            }
            set {
                if ((object.ReferenceEquals(this.PreferencelistField, value) != true)) {
                    this.PreferencelistField = value;
                    this.RaisePropertyChanged("Preferencelist");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TblMntString {
            get {
                return this.TblMntStringField;
            }
            set {
                if ((object.ReferenceEquals(this.TblMntStringField, value) != true)) {
                    this.TblMntStringField = value;
                    this.RaisePropertyChanged("TblMntString");
                }
            }
        }
    }
}
