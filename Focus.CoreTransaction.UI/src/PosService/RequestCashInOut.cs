namespace Focus.CoreTransaction.UI.PosService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCashInOut", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestCashInOut : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Account[] AccountListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CashInOut CashInOutRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CounterIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Counters[] CounterListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CurrencyIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsCounterField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OutletIdField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VoucherTypeField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Account[] AccountList {
            get {
                return this.AccountListField;
            }
            set {
                if ((object.ReferenceEquals(this.AccountListField, value) != true)) {
                    this.AccountListField = value;
                    this.RaisePropertyChanged("AccountList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CashInOut CashInOutRecord {
            get {
                return this.CashInOutRecordField;
            }
            set {
                if ((object.ReferenceEquals(this.CashInOutRecordField, value) != true)) {
                    this.CashInOutRecordField = value;
                    this.RaisePropertyChanged("CashInOutRecord");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CounterId {
            get {
                return this.CounterIdField;
            }
            set {
                if ((this.CounterIdField.Equals(value) != true)) {
                    this.CounterIdField = value;
                    this.RaisePropertyChanged("CounterId");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Counters[] CounterList {
            get {
                return this.CounterListField;
            }
            set {
                if ((object.ReferenceEquals(this.CounterListField, value) != true)) {
                    this.CounterListField = value;
                    this.RaisePropertyChanged("CounterList");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CurrencyId {
            get {
                return this.CurrencyIdField;
            }
            set {
                if ((this.CurrencyIdField.Equals(value) != true)) {
                    this.CurrencyIdField = value;
                    this.RaisePropertyChanged("CurrencyId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsCounter {
            get {
                return this.IsCounterField;
            }
            set {
                if ((this.IsCounterField.Equals(value) != true)) {
                    this.IsCounterField = value;
                    this.RaisePropertyChanged("IsCounter");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int OutletId {
            get {
                return this.OutletIdField;
            }
            set {
                if ((this.OutletIdField.Equals(value) != true)) {
                    this.OutletIdField = value;
                    this.RaisePropertyChanged("OutletId");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int VoucherType {
            get {
                return this.VoucherTypeField;
            }
            set {
                if ((this.VoucherTypeField.Equals(value) != true)) {
                    this.VoucherTypeField = value;
                    this.RaisePropertyChanged("VoucherType");
                }
            }
        }
    }
}
