namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponsePreferencesImportExport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponsePreferencesImportExport : ResponseBase {
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.PreferencesImportExport PreferenceImportExportDataField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.PreferencesImportExport[] PreferenceImportExportListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PreferencesImportExport PreferenceImportExportData {
            get {
                return this.PreferenceImportExportDataField;
            }
            set {
                if ((object.ReferenceEquals(this.PreferenceImportExportDataField, value) != true)) {
                    this.PreferenceImportExportDataField = value;
                    this.RaisePropertyChanged("PreferenceImportExportData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PreferencesImportExport[] PreferenceImportExportList {
            get {
                return this.PreferenceImportExportListField;
            }
            set {
                if ((object.ReferenceEquals(this.PreferenceImportExportListField, value) != true)) {
                    this.PreferenceImportExportListField = value;
                    this.RaisePropertyChanged("PreferenceImportExportList");
                }
            }
        }
    }
}
