namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponsePreferencesAccntsTab", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponsePreferencesAccntsTab : ResponseBase {
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.PreferencesAccountTab PrefsAccntsTabField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.Preferences[] PrefsAccntsTablistField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PreferencesAccountTab PrefsAccntsTab {
            get {
                return this.PrefsAccntsTabField;
            }
            set {
                if ((object.ReferenceEquals(this.PrefsAccntsTabField, value) != true)) {
                    this.PrefsAccntsTabField = value;
                    this.RaisePropertyChanged("PrefsAccntsTab");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Preferences[] PrefsAccntsTablist {
            get {
                return this.PrefsAccntsTablistField;
            }
            set {
                if ((object.ReferenceEquals(this.PrefsAccntsTablistField, value) != true)) {
                    this.PrefsAccntsTablistField = value;
                    this.RaisePropertyChanged("PrefsAccntsTablist");
                }
            }
        }
    }
}
