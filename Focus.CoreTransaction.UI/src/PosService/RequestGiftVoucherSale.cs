namespace Focus.CoreTransaction.UI.PosService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestGiftVoucherSale", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestGiftVoucherSale : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CounterIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] CreditNoteIdsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GiftVoucherForBillSettlement GVForBillSettlementField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] GiftVoucherIdsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GvReg GvRegDetField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GvReg[] GvRegistrationListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GiftVoucherSales GvSalesRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MemberIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberRecord MemberRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberRecord[] MemberRecordListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OutletIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] OutletListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OutletNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool RevertFlagField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.UpdateGvAndCreditNot UpdateGvCrdtNotePointsRedemField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool All {
            get {
                return this.AllField;
            }
            set {
                if ((this.AllField.Equals(value) != true)) {
                    this.AllField = value;
                    this.RaisePropertyChanged("All");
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
        public string[] CreditNoteIds {
            get {
                return this.CreditNoteIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.CreditNoteIdsField, value) != true)) {
                    this.CreditNoteIdsField = value;
                    this.RaisePropertyChanged("CreditNoteIds");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GiftVoucherForBillSettlement GVForBillSettlement {
            get {
                return this.GVForBillSettlementField;
            }
            set {
                if ((object.ReferenceEquals(this.GVForBillSettlementField, value) != true)) {
                    this.GVForBillSettlementField = value;
                    this.RaisePropertyChanged("GVForBillSettlement");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] GiftVoucherIds {
            get {
                return this.GiftVoucherIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.GiftVoucherIdsField, value) != true)) {
                    this.GiftVoucherIdsField = value;
                    this.RaisePropertyChanged("GiftVoucherIds");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GvReg GvRegDet {
            get {
                return this.GvRegDetField;
            }
            set {
                if ((object.ReferenceEquals(this.GvRegDetField, value) != true)) {
                    this.GvRegDetField = value;
                    this.RaisePropertyChanged("GvRegDet");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GvReg[] GvRegistrationList {
            get {
                return this.GvRegistrationListField;
            }
            set {
                if ((object.ReferenceEquals(this.GvRegistrationListField, value) != true)) {
                    this.GvRegistrationListField = value;
                    this.RaisePropertyChanged("GvRegistrationList");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GiftVoucherSales GvSalesRecord {
            get {
                return this.GvSalesRecordField;
            }
            set {
                if ((object.ReferenceEquals(this.GvSalesRecordField, value) != true)) {
                    this.GvSalesRecordField = value;
                    this.RaisePropertyChanged("GvSalesRecord");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MemberId {
            get {
                return this.MemberIdField;
            }
            set {
                if ((this.MemberIdField.Equals(value) != true)) {
                    this.MemberIdField = value;
                    this.RaisePropertyChanged("MemberId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberRecord MemberRecord {
            get {
                return this.MemberRecordField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberRecordField, value) != true)) {
                    this.MemberRecordField = value;
                    this.RaisePropertyChanged("MemberRecord");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberRecord[] MemberRecordList {
            get {
                return this.MemberRecordListField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberRecordListField, value) != true)) {
                    this.MemberRecordListField = value;
                    this.RaisePropertyChanged("MemberRecordList");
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
        public Focus.Pos.BusinessObjects.IdNamePairPos[] OutletList {
            get {
                return this.OutletListField;
            }
            set {
                if ((object.ReferenceEquals(this.OutletListField, value) != true)) {
                    this.OutletListField = value;
                    this.RaisePropertyChanged("OutletList");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OutletName {
            get {
                return this.OutletNameField;
            }
            set {
                if ((object.ReferenceEquals(this.OutletNameField, value) != true)) {
                    this.OutletNameField = value;
                    this.RaisePropertyChanged("OutletName");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool RevertFlag {
            get {
                return this.RevertFlagField;
            }
            set {
                if ((this.RevertFlagField.Equals(value) != true)) {
                    this.RevertFlagField = value;
                    this.RaisePropertyChanged("RevertFlag");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.UpdateGvAndCreditNot UpdateGvCrdtNotePointsRedem {
            get {
                return this.UpdateGvCrdtNotePointsRedemField;
            }
            set {
                if ((object.ReferenceEquals(this.UpdateGvCrdtNotePointsRedemField, value) != true)) {
                    this.UpdateGvCrdtNotePointsRedemField = value;
                    this.RaisePropertyChanged("UpdateGvCrdtNotePointsRedem");
                }
            }
        }
    }
}
