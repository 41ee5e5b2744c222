namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseSalesReturnDetails", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Focus.Pos.BusinessObjects.PaymentType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Focus.Pos.BusinessObjects.BankCardType))]
    [System.SerializableAttribute()]
    public class ResponseSalesReturnDetails : ResponseBase {
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.IdNamePairPos MemberField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.Product[] ProductsField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] UnitNamesField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.VoucherExtraFieldsInformation VoucherExtFldInfoField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.VoucherExtraFieldsInformation[] VoucherExtraFldsInfoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos Member {
            get {
                return this.MemberField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberField, value) != true)) {
                    this.MemberField = value;
                    this.RaisePropertyChanged("Member");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Product[] Products {
            get {
                return this.ProductsField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductsField, value) != true)) {
                    this.ProductsField = value;
                    this.RaisePropertyChanged("Products");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] UnitNames {
            get {
                return this.UnitNamesField;
            }
            set {
                if ((object.ReferenceEquals(this.UnitNamesField, value) != true)) {
                    this.UnitNamesField = value;
                    this.RaisePropertyChanged("UnitNames");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.VoucherExtraFieldsInformation VoucherExtFldInfo {
            get {
                return this.VoucherExtFldInfoField;
            }
            set {
                if ((object.ReferenceEquals(this.VoucherExtFldInfoField, value) != true)) {
                    this.VoucherExtFldInfoField = value;
                    this.RaisePropertyChanged("VoucherExtFldInfo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.VoucherExtraFieldsInformation[] VoucherExtraFldsInfo {
            get {
                return this.VoucherExtraFldsInfoField;
            }
            set {
                if ((object.ReferenceEquals(this.VoucherExtraFldsInfoField, value) != true)) {
                    this.VoucherExtraFldsInfoField = value;
                    this.RaisePropertyChanged("VoucherExtraFldsInfo");
                }
            }
        }
    }
}
