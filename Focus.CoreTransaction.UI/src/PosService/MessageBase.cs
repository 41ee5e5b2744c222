namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Root of the POS service's messages as the client sees them: keeps the data the service
    /// sends that this client does not know, and reports each property the service client sets.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="MessageBase", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public partial class MessageBase : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
