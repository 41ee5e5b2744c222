namespace Focus.CoreTransaction.UI.PosService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseMemberPoints", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class ResponseMemberPoints : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double BillAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long CardNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsWriteLogFileField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long MaxIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MemberCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MemberIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberRecord[] MemberListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] MemberPairField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberPointsImportExport MemberPointImpExpField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberPoints MemberPointsAccRedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberPointsOpeningBal MemberPointsOpeningBalanceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberPointsDefinition MemberPointsRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberType[] MemberTypeListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] MemberTypePairField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OldSchemesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double PointsAccumulateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double PointsRedemptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PreferenceSettingField;
        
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
        public long CardNumber {
            get {
                return this.CardNumberField;
            }
            set {
                if ((this.CardNumberField.Equals(value) != true)) {
                    this.CardNumberField = value;
                    this.RaisePropertyChanged("CardNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsWriteLogFile {
            get {
                return this.IsWriteLogFileField;
            }
            set {
                if ((this.IsWriteLogFileField.Equals(value) != true)) {
                    this.IsWriteLogFileField = value;
                    this.RaisePropertyChanged("IsWriteLogFile");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long MaxId {
            get {
                return this.MaxIdField;
            }
            set {
                if ((this.MaxIdField.Equals(value) != true)) {
                    this.MaxIdField = value;
                    this.RaisePropertyChanged("MaxId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MemberCode {
            get {
                return this.MemberCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberCodeField, value) != true)) {
                    this.MemberCodeField = value;
                    this.RaisePropertyChanged("MemberCode");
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
        public Focus.Pos.BusinessObjects.MemberRecord[] MemberList {
            get {
                return this.MemberListField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberListField, value) != true)) {
                    this.MemberListField = value;
                    this.RaisePropertyChanged("MemberList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] MemberPair {
            get {
                return this.MemberPairField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberPairField, value) != true)) {
                    this.MemberPairField = value;
                    this.RaisePropertyChanged("MemberPair");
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
        public Focus.Pos.BusinessObjects.IdNamePairPos[] MemberTypePair {
            get {
                return this.MemberTypePairField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberTypePairField, value) != true)) {
                    this.MemberTypePairField = value;
                    this.RaisePropertyChanged("MemberTypePair");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OldSchemes {
            get {
                return this.OldSchemesField;
            }
            set {
                if ((object.ReferenceEquals(this.OldSchemesField, value) != true)) {
                    this.OldSchemesField = value;
                    this.RaisePropertyChanged("OldSchemes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double PointsAccumulate {
            get {
                return this.PointsAccumulateField;
            }
            set {
                if ((this.PointsAccumulateField.Equals(value) != true)) {
                    this.PointsAccumulateField = value;
                    this.RaisePropertyChanged("PointsAccumulate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double PointsRedemption {
            get {
                return this.PointsRedemptionField;
            }
            set {
                if ((this.PointsRedemptionField.Equals(value) != true)) {
                    this.PointsRedemptionField = value;
                    this.RaisePropertyChanged("PointsRedemption");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseGiftVoucherSale", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class ResponseGiftVoucherSale : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CounterNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GiftVoucherForBillSettlement GVForBillSettlementField;
        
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
        private Focus.Pos.BusinessObjects.UpdateGvAndCreditNot UpdateGvAndCreditNoteField;
        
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
        public string CounterName {
            get {
                return this.CounterNameField;
            }
            set {
                if ((object.ReferenceEquals(this.CounterNameField, value) != true)) {
                    this.CounterNameField = value;
                    this.RaisePropertyChanged("CounterName");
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
        public Focus.Pos.BusinessObjects.UpdateGvAndCreditNot UpdateGvAndCreditNote {
            get {
                return this.UpdateGvAndCreditNoteField;
            }
            set {
                if ((object.ReferenceEquals(this.UpdateGvAndCreditNoteField, value) != true)) {
                    this.UpdateGvAndCreditNoteField = value;
                    this.RaisePropertyChanged("UpdateGvAndCreditNote");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseMasterCustomization", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages" +
        "")]
    public partial class ResponseMasterCustomization : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MasterCustomization[] MasterCustRecordsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MasterCustomization[] MasterCustRecords {
            get {
                return this.MasterCustRecordsField;
            }
            set {
                if ((object.ReferenceEquals(this.MasterCustRecordsField, value) != true)) {
                    this.MasterCustRecordsField = value;
                    this.RaisePropertyChanged("MasterCustRecords");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCreditNote", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class ResponseCreditNote : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CreditNoteImportExport CreditNoteImpExpField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CreditNote CreditNoteRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.EmployeeRecord[] EmployeeListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] EmployeeTypeListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool FindField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberRecord[] MemberRecordListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberType[] MemberTypeListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CreditNoteImportExport CreditNoteImpExp {
            get {
                return this.CreditNoteImpExpField;
            }
            set {
                if ((object.ReferenceEquals(this.CreditNoteImpExpField, value) != true)) {
                    this.CreditNoteImpExpField = value;
                    this.RaisePropertyChanged("CreditNoteImpExp");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CreditNote CreditNoteRecord {
            get {
                return this.CreditNoteRecordField;
            }
            set {
                if ((object.ReferenceEquals(this.CreditNoteRecordField, value) != true)) {
                    this.CreditNoteRecordField = value;
                    this.RaisePropertyChanged("CreditNoteRecord");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.EmployeeRecord[] EmployeeList {
            get {
                return this.EmployeeListField;
            }
            set {
                if ((object.ReferenceEquals(this.EmployeeListField, value) != true)) {
                    this.EmployeeListField = value;
                    this.RaisePropertyChanged("EmployeeList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] EmployeeTypeList {
            get {
                return this.EmployeeTypeListField;
            }
            set {
                if ((object.ReferenceEquals(this.EmployeeTypeListField, value) != true)) {
                    this.EmployeeTypeListField = value;
                    this.RaisePropertyChanged("EmployeeTypeList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Find {
            get {
                return this.FindField;
            }
            set {
                if ((this.FindField.Equals(value) != true)) {
                    this.FindField = value;
                    this.RaisePropertyChanged("Find");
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustBodyPanel", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class ResponseCustBodyPanel : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int BodyPanelIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ColMapField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustBodyPanel[] CustBodyPanelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustProductDetails CustProductDetailsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int FieldIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BodyPanelID {
            get {
                return this.BodyPanelIDField;
            }
            set {
                if ((this.BodyPanelIDField.Equals(value) != true)) {
                    this.BodyPanelIDField = value;
                    this.RaisePropertyChanged("BodyPanelID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ColMap {
            get {
                return this.ColMapField;
            }
            set {
                if ((this.ColMapField.Equals(value) != true)) {
                    this.ColMapField = value;
                    this.RaisePropertyChanged("ColMap");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustBodyPanel[] CustBodyPanel {
            get {
                return this.CustBodyPanelField;
            }
            set {
                if ((object.ReferenceEquals(this.CustBodyPanelField, value) != true)) {
                    this.CustBodyPanelField = value;
                    this.RaisePropertyChanged("CustBodyPanel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustProductDetails CustProductDetails {
            get {
                return this.CustProductDetailsField;
            }
            set {
                if ((object.ReferenceEquals(this.CustProductDetailsField, value) != true)) {
                    this.CustProductDetailsField = value;
                    this.RaisePropertyChanged("CustProductDetails");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int FieldId {
            get {
                return this.FieldIdField;
            }
            set {
                if ((this.FieldIdField.Equals(value) != true)) {
                    this.FieldIdField = value;
                    this.RaisePropertyChanged("FieldId");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustCommon", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class ResponseCustCommon : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustCommon CustCommonField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustCommon CustCommon {
            get {
                return this.CustCommonField;
            }
            set {
                if ((object.ReferenceEquals(this.CustCommonField, value) != true)) {
                    this.CustCommonField = value;
                    this.RaisePropertyChanged("CustCommon");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustExportImport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class ResponseCustExportImport : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustExportImport CustExportField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustSyncExportImport CustExportImportSyncField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustExportImport CustExport {
            get {
                return this.CustExportField;
            }
            set {
                if ((object.ReferenceEquals(this.CustExportField, value) != true)) {
                    this.CustExportField = value;
                    this.RaisePropertyChanged("CustExport");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustSyncExportImport CustExportImportSync {
            get {
                return this.CustExportImportSyncField;
            }
            set {
                if ((object.ReferenceEquals(this.CustExportImportSyncField, value) != true)) {
                    this.CustExportImportSyncField = value;
                    this.RaisePropertyChanged("CustExportImportSync");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustTransaction", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class ResponseCustTransaction : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustTransSchemesApplied TransSchemesAppliedField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustTransSchemesApplied TransSchemesApplied {
            get {
                return this.TransSchemesAppliedField;
            }
            set {
                if ((object.ReferenceEquals(this.TransSchemesAppliedField, value) != true)) {
                    this.TransSchemesAppliedField = value;
                    this.RaisePropertyChanged("TransSchemesApplied");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseExample", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class ResponseExample : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Example ExampleField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Example Example {
            get {
                return this.ExampleField;
            }
            set {
                if ((object.ReferenceEquals(this.ExampleField, value) != true)) {
                    this.ExampleField = value;
                    this.RaisePropertyChanged("Example");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseHomeDelivery", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class ResponseHomeDelivery : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.HomeDelivery HomeDelvryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.HomeDelivery[] HomeDelvryListField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] IdNameListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.HomeDelivery HomeDelvry {
            get {
                return this.HomeDelvryField;
            }
            set {
                if ((object.ReferenceEquals(this.HomeDelvryField, value) != true)) {
                    this.HomeDelvryField = value;
                    this.RaisePropertyChanged("HomeDelvry");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.HomeDelivery[] HomeDelvryList {
            get {
                return this.HomeDelvryListField;
            }
            set {
                if ((object.ReferenceEquals(this.HomeDelvryListField, value) != true)) {
                    this.HomeDelvryListField = value;
                    this.RaisePropertyChanged("HomeDelvryList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] IdNameList {
            get {
                return this.IdNameListField;
            }
            set {
                if ((object.ReferenceEquals(this.IdNameListField, value) != true)) {
                    this.IdNameListField = value;
                    this.RaisePropertyChanged("IdNameList");
                }
            }
        }
    }
}
