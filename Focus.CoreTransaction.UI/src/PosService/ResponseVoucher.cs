namespace Focus.CoreTransaction.UI.PosService {
      using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseVoucher", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponseVoucher : ResponseBase {
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.Voucher VoucherDataField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.Voucher[] VouchersListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Voucher VoucherData {
            get {
                return this.VoucherDataField;
            }
            set {
                if ((object.ReferenceEquals(this.VoucherDataField, value) != true)) {
                    this.VoucherDataField = value;
                    this.RaisePropertyChanged("VoucherData");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Voucher[] VouchersList {
            get {
                return this.VouchersListField;
            }
            set {
                if ((object.ReferenceEquals(this.VouchersListField, value) != true)) {
                    this.VouchersListField = value;
                    this.RaisePropertyChanged("VouchersList");
                }
            }
        }
    }
}
