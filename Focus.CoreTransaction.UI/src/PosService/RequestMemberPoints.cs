namespace Focus.CoreTransaction.UI.PosService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestMemberPoints", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestMemberPoints : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double BillAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CounterIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long DeletedIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long[] DeletedIdListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DeletedIdsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool HeaderDataSavedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LocationIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MemberIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberPointsImportExport MemberPointImpExpField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberPoints MemberPointsAccRedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberPointsOpeningBal MemberPointsOpeningBalanceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberPointsDefinition MemberPointsRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberPoints MemberPointsRedemptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberType[] MemberTypeListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ModifiedByField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OutletIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PointRedemptionField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PreferenceSettingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] ProductListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.VoucherAbbrData VoucherAbbrDataField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public double BillAmount {
            get {
                return this.BillAmountField;
            }
            set {
                if ((this.BillAmountField.Equals(value) != true)) {
                    this.BillAmountField = value;
                    this.RaisePropertyChanged("BillAmount");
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
        public long DeletedId {
            get {
                return this.DeletedIdField;
            }
            set {
                if ((this.DeletedIdField.Equals(value) != true)) {
                    this.DeletedIdField = value;
                    this.RaisePropertyChanged("DeletedId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long[] DeletedIdList {
            get {
                return this.DeletedIdListField;
            }
            set {
                if ((object.ReferenceEquals(this.DeletedIdListField, value) != true)) {
                    this.DeletedIdListField = value;
                    this.RaisePropertyChanged("DeletedIdList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DeletedIds {
            get {
                return this.DeletedIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.DeletedIdsField, value) != true)) {
                    this.DeletedIdsField = value;
                    this.RaisePropertyChanged("DeletedIds");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool HeaderDataSaved {
            get {
                return this.HeaderDataSavedField;
            }
            set {
                if ((this.HeaderDataSavedField.Equals(value) != true)) {
                    this.HeaderDataSavedField = value;
                    this.RaisePropertyChanged("HeaderDataSaved");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LocationId {
            get {
                return this.LocationIdField;
            }
            set {
                if ((this.LocationIdField.Equals(value) != true)) {
                    this.LocationIdField = value;
                    this.RaisePropertyChanged("LocationId");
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
        public Focus.Pos.BusinessObjects.MemberPointsImportExport MemberPointImpExp {
            get {
                return this.MemberPointImpExpField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberPointImpExpField, value) != true)) {
                    this.MemberPointImpExpField = value;
                    this.RaisePropertyChanged("MemberPointImpExp");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberPoints MemberPointsAccRed {
            get {
                return this.MemberPointsAccRedField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberPointsAccRedField, value) != true)) {
                    this.MemberPointsAccRedField = value;
                    this.RaisePropertyChanged("MemberPointsAccRed");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberPointsOpeningBal MemberPointsOpeningBalance {
            get {
                return this.MemberPointsOpeningBalanceField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberPointsOpeningBalanceField, value) != true)) {
                    this.MemberPointsOpeningBalanceField = value;
                    this.RaisePropertyChanged("MemberPointsOpeningBalance");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberPointsDefinition MemberPointsRecord {
            get {
                return this.MemberPointsRecordField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberPointsRecordField, value) != true)) {
                    this.MemberPointsRecordField = value;
                    this.RaisePropertyChanged("MemberPointsRecord");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberPoints MemberPointsRedemption {
            get {
                return this.MemberPointsRedemptionField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberPointsRedemptionField, value) != true)) {
                    this.MemberPointsRedemptionField = value;
                    this.RaisePropertyChanged("MemberPointsRedemption");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberType[] MemberTypeList {
            get {
                return this.MemberTypeListField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberTypeListField, value) != true)) {
                    this.MemberTypeListField = value;
                    this.RaisePropertyChanged("MemberTypeList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ModifiedBy {
            get {
                return this.ModifiedByField;
            }
            set {
                if ((this.ModifiedByField.Equals(value) != true)) {
                    this.ModifiedByField = value;
                    this.RaisePropertyChanged("ModifiedBy");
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
        public int PointRedemption {
            get {
                return this.PointRedemptionField;
            }
            set {
                if ((this.PointRedemptionField.Equals(value) != true)) {
                    this.PointRedemptionField = value;
                    this.RaisePropertyChanged("PointRedemption");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PreferenceSetting {
            get {
                return this.PreferenceSettingField;
            }
            set {
                if ((this.PreferenceSettingField.Equals(value) != true)) {
                    this.PreferenceSettingField = value;
                    this.RaisePropertyChanged("PreferenceSetting");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] ProductList {
            get {
                return this.ProductListField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductListField, value) != true)) {
                    this.ProductListField = value;
                    this.RaisePropertyChanged("ProductList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.VoucherAbbrData VoucherAbbrData {
            get {
                return this.VoucherAbbrDataField;
            }
            set {
                if ((object.ReferenceEquals(this.VoucherAbbrDataField, value) != true)) {
                    this.VoucherAbbrDataField = value;
                    this.RaisePropertyChanged("VoucherAbbrData");
                }
            }
        }
    }
}
