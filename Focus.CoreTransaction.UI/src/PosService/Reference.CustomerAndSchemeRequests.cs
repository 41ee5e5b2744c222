namespace Focus.CoreTransaction.UI.PosService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCreditNote", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestCreditNote : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BillNoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CreditNoteImportExport CreditNoteImpExpField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] CreditNoteImpExpByteField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CreditNote CreditNoteRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.EmployeeRecord[] EmployeeListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] EmployeeTypeListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LocationIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberRecord[] MemberRecordListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberType[] MemberTypeListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ModifiedByField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BillNo {
            get {
                return this.BillNoField;
            }
            set {
                if ((object.ReferenceEquals(this.BillNoField, value) != true)) {
                    this.BillNoField = value;
                    this.RaisePropertyChanged("BillNo");
                }
            }
        }
        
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
        public byte[] CreditNoteImpExpByte {
            get {
                return this.CreditNoteImpExpByteField;
            }
            set {
                if ((this.CreditNoteImpExpByteField != value)) {
                    this.CreditNoteImpExpByteField = value;
                    this.RaisePropertyChanged("CreditNoteImpExpByte");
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
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustCommon", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestCustCommon : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustAttributesTypes[] CustAttrTypesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MasterIdField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustAttributesTypes[] CustAttrTypes {
            get {
                return this.CustAttrTypesField;
            }
            set {
                if ((object.ReferenceEquals(this.CustAttrTypesField, value) != true)) {
                    this.CustAttrTypesField = value;
                    this.RaisePropertyChanged("CustAttrTypes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MasterId {
            get {
                return this.MasterIdField;
            }
            set {
                if ((this.MasterIdField.Equals(value) != true)) {
                    this.MasterIdField = value;
                    this.RaisePropertyChanged("MasterId");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustExportImport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestCustExportImport : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustSyncExportImport CustExportImportSyncField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustExportImport CustImportField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TemplateIdField;
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustExportImport CustImport {
            get {
                return this.CustImportField;
            }
            set {
                if ((object.ReferenceEquals(this.CustImportField, value) != true)) {
                    this.CustImportField = value;
                    this.RaisePropertyChanged("CustImport");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TemplateId {
            get {
                return this.TemplateIdField;
            }
            set {
                if ((this.TemplateIdField.Equals(value) != true)) {
                    this.TemplateIdField = value;
                    this.RaisePropertyChanged("TemplateId");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustTransaction", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestCustTransaction : RequestBase {
        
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestExample", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestExample : RequestBase {
        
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestHomeDelivery", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestHomeDelivery : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.HomeDelivery HomeDelvryField;
        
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestProdPromotionalMsg", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestProdPromotionalMsg : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProductPromotionalMessage ProdPromotionalMsgField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductIdField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ProductPromotionalMessage ProdPromotionalMsg {
            get {
                return this.ProdPromotionalMsgField;
            }
            set {
                if ((object.ReferenceEquals(this.ProdPromotionalMsgField, value) != true)) {
                    this.ProdPromotionalMsgField = value;
                    this.RaisePropertyChanged("ProdPromotionalMsg");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductId {
            get {
                return this.ProductIdField;
            }
            set {
                if ((this.ProductIdField.Equals(value) != true)) {
                    this.ProductIdField = value;
                    this.RaisePropertyChanged("ProductId");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestBillSettlement", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestBillSettlement : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.BillSettlementDetails BillSettlementDetField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.RefundSettlementDetails RefunDetailsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.BillSettlementDetails BillSettlementDet {
            get {
                return this.BillSettlementDetField;
            }
            set {
                if ((object.ReferenceEquals(this.BillSettlementDetField, value) != true)) {
                    this.BillSettlementDetField = value;
                    this.RaisePropertyChanged("BillSettlementDet");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.RefundSettlementDetails RefunDetails {
            get {
                return this.RefunDetailsField;
            }
            set {
                if ((object.ReferenceEquals(this.RefunDetailsField, value) != true)) {
                    this.RefunDetailsField = value;
                    this.RaisePropertyChanged("RefunDetails");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestSetsImportExport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestSetsImportExport : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SetsImportExport SetsImportExportDataField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SetsImportExport SetsImportExportData {
            get {
                return this.SetsImportExportDataField;
            }
            set {
                if ((object.ReferenceEquals(this.SetsImportExportDataField, value) != true)) {
                    this.SetsImportExportDataField = value;
                    this.RaisePropertyChanged("SetsImportExportData");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestProducts", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestProducts : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OutletIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product ProductField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product[] ProductsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RecordPerPageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SearchIdsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Count {
            get {
                return this.CountField;
            }
            set {
                if ((this.CountField.Equals(value) != true)) {
                    this.CountField = value;
                    this.RaisePropertyChanged("Count");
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
        public Focus.Pos.BusinessObjects.Product Product {
            get {
                return this.ProductField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductField, value) != true)) {
                    this.ProductField = value;
                    this.RaisePropertyChanged("Product");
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
        public int RecordPerPage {
            get {
                return this.RecordPerPageField;
            }
            set {
                if ((this.RecordPerPageField.Equals(value) != true)) {
                    this.RecordPerPageField = value;
                    this.RaisePropertyChanged("RecordPerPage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SearchIds {
            get {
                return this.SearchIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.SearchIdsField, value) != true)) {
                    this.SearchIdsField = value;
                    this.RaisePropertyChanged("SearchIds");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestItemSchemes", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestItemSchemes : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ItemSchemes ItemSchemesDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ItemSchemes[] ItemSchemesListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductIDField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ItemSchemes ItemSchemesData {
            get {
                return this.ItemSchemesDataField;
            }
            set {
                if ((object.ReferenceEquals(this.ItemSchemesDataField, value) != true)) {
                    this.ItemSchemesDataField = value;
                    this.RaisePropertyChanged("ItemSchemesData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ItemSchemes[] ItemSchemesList {
            get {
                return this.ItemSchemesListField;
            }
            set {
                if ((object.ReferenceEquals(this.ItemSchemesListField, value) != true)) {
                    this.ItemSchemesListField = value;
                    this.RaisePropertyChanged("ItemSchemesList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductID {
            get {
                return this.ProductIDField;
            }
            set {
                if ((this.ProductIDField.Equals(value) != true)) {
                    this.ProductIDField = value;
                    this.RaisePropertyChanged("ProductID");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestSchemes", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestSchemes : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Schemes SchemesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Schemes Schemes {
            get {
                return this.SchemesField;
            }
            set {
                if ((object.ReferenceEquals(this.SchemesField, value) != true)) {
                    this.SchemesField = value;
                    this.RaisePropertyChanged("Schemes");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestSchemesImportExport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestSchemesImportExport : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.FreeSchemesImportExport FreeSchemesImportExportDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesDiscountsImportExport SchemesDiscImportExportDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesImportExport SchemesImportExportDataField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.FreeSchemesImportExport FreeSchemesImportExportData {
            get {
                return this.FreeSchemesImportExportDataField;
            }
            set {
                if ((object.ReferenceEquals(this.FreeSchemesImportExportDataField, value) != true)) {
                    this.FreeSchemesImportExportDataField = value;
                    this.RaisePropertyChanged("FreeSchemesImportExportData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemesDiscountsImportExport SchemesDiscImportExportData {
            get {
                return this.SchemesDiscImportExportDataField;
            }
            set {
                if ((object.ReferenceEquals(this.SchemesDiscImportExportDataField, value) != true)) {
                    this.SchemesDiscImportExportDataField = value;
                    this.RaisePropertyChanged("SchemesDiscImportExportData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemesImportExport SchemesImportExportData {
            get {
                return this.SchemesImportExportDataField;
            }
            set {
                if ((object.ReferenceEquals(this.SchemesImportExportDataField, value) != true)) {
                    this.SchemesImportExportDataField = value;
                    this.RaisePropertyChanged("SchemesImportExportData");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestPosMenu", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestPosMenu : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PosMenu PosMenuDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PosMenu[] PosMenuListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PosMenu PosMenuData {
            get {
                return this.PosMenuDataField;
            }
            set {
                if ((object.ReferenceEquals(this.PosMenuDataField, value) != true)) {
                    this.PosMenuDataField = value;
                    this.RaisePropertyChanged("PosMenuData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PosMenu[] PosMenuList {
            get {
                return this.PosMenuListField;
            }
            set {
                if ((object.ReferenceEquals(this.PosMenuListField, value) != true)) {
                    this.PosMenuListField = value;
                    this.RaisePropertyChanged("PosMenuList");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestProdnProcessVochr", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestProdnProcessVochr : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProdnProcessVochr ProductionProcessVoucherField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProdnProcessVochr[] ProductionProcessVouchersField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ProdnProcessVochr ProductionProcessVoucher {
            get {
                return this.ProductionProcessVoucherField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductionProcessVoucherField, value) != true)) {
                    this.ProductionProcessVoucherField = value;
                    this.RaisePropertyChanged("ProductionProcessVoucher");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ProdnProcessVochr[] ProductionProcessVouchers {
            get {
                return this.ProductionProcessVouchersField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductionProcessVouchersField, value) != true)) {
                    this.ProductionProcessVouchersField = value;
                    this.RaisePropertyChanged("ProductionProcessVouchers");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestVoucher", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestVoucher : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Voucher VoucherDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestOutletsGroup", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestOutletsGroup : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.OutletsGroup OutletGroupsDataField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.OutletsGroup OutletGroupsData {
            get {
                return this.OutletGroupsDataField;
            }
            set {
                if ((object.ReferenceEquals(this.OutletGroupsDataField, value) != true)) {
                    this.OutletGroupsDataField = value;
                    this.RaisePropertyChanged("OutletGroupsData");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustTemplate", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    public partial class RequestCustTemplate : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CounterIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustTemplate CustTemplateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OutletIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int UserIdField;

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
        public Focus.Pos.BusinessObjects.CustTemplate CustTemplate {
            get {
                return this.CustTemplateField;
            }
            set {
                if ((object.ReferenceEquals(this.CustTemplateField, value) != true)) {
                    this.CustTemplateField = value;
                    this.RaisePropertyChanged("CustTemplate");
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
        public int UserId {
            get {
                return this.UserIdField;
            }
            set {
                if ((this.UserIdField.Equals(value) != true)) {
                    this.UserIdField = value;
                    this.RaisePropertyChanged("UserId");
                }
            }
        }
    }
}
