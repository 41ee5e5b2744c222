namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseSearchTypes", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseSearchTypes : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product[] AlternativeProductsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.EmployeeRecord EmployeeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.EmployeeRecord[] EmployeesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.FilterFields[] FilterSourceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxRecordCountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberRecord MemberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberRecord[] MembersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PosTransaction[] PosTransactionsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product ProductField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product[] ProductsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Product[] AlternativeProducts {
            get {
                return this.AlternativeProductsField;
            }
            set {
                if ((object.ReferenceEquals(this.AlternativeProductsField, value) != true)) {
                    this.AlternativeProductsField = value;
                    this.RaisePropertyChanged("AlternativeProducts");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.EmployeeRecord Employee {
            get {
                return this.EmployeeField;
            }
            set {
                if ((object.ReferenceEquals(this.EmployeeField, value) != true)) {
                    this.EmployeeField = value;
                    this.RaisePropertyChanged("Employee");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.EmployeeRecord[] Employees {
            get {
                return this.EmployeesField;
            }
            set {
                if ((object.ReferenceEquals(this.EmployeesField, value) != true)) {
                    this.EmployeesField = value;
                    this.RaisePropertyChanged("Employees");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.FilterFields[] FilterSource {
            get {
                return this.FilterSourceField;
            }
            set {
                if ((object.ReferenceEquals(this.FilterSourceField, value) != true)) {
                    this.FilterSourceField = value;
                    this.RaisePropertyChanged("FilterSource");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxRecordCount {
            get {
                return this.MaxRecordCountField;
            }
            set {
                if ((this.MaxRecordCountField.Equals(value) != true)) {
                    this.MaxRecordCountField = value;
                    this.RaisePropertyChanged("MaxRecordCount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberRecord Member {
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
        public Focus.Pos.BusinessObjects.MemberRecord[] Members {
            get {
                return this.MembersField;
            }
            set {
                if ((object.ReferenceEquals(this.MembersField, value) != true)) {
                    this.MembersField = value;
                    this.RaisePropertyChanged("Members");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PosTransaction[] PosTransactions {
            get {
                return this.PosTransactionsField;
            }
            set {
                if ((object.ReferenceEquals(this.PosTransactionsField, value) != true)) {
                    this.PosTransactionsField = value;
                    this.RaisePropertyChanged("PosTransactions");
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
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseProdPromotionalMsg", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseProdPromotionalMsg : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProductPromotionalMessage ProdPromotionalMsgField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProductPromotionalMessage[] ProdPromotionalMsgsField;
        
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
        public Focus.Pos.BusinessObjects.ProductPromotionalMessage[] ProdPromotionalMsgs {
            get {
                return this.ProdPromotionalMsgsField;
            }
            set {
                if ((object.ReferenceEquals(this.ProdPromotionalMsgsField, value) != true)) {
                    this.ProdPromotionalMsgsField = value;
                    this.RaisePropertyChanged("ProdPromotionalMsgs");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseItemSchemes", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseItemSchemes : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ItemSchemes ItemSchemesDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ItemSchemes[] ItemSchemesListField;
        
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
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseProduct", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseProduct : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product ProductDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product[] ProductListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Product ProductData {
            get {
                return this.ProductDataField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductDataField, value) != true)) {
                    this.ProductDataField = value;
                    this.RaisePropertyChanged("ProductData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Product[] ProductList {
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
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseBillSettlement", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseBillSettlement : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CurrencyDetails[] CurrencyDetsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] DiscountVoucherRegDetailsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CurrencyDetails[] CurrencyDets {
            get {
                return this.CurrencyDetsField;
            }
            set {
                if ((object.ReferenceEquals(this.CurrencyDetsField, value) != true)) {
                    this.CurrencyDetsField = value;
                    this.RaisePropertyChanged("CurrencyDets");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] DiscountVoucherRegDetails {
            get {
                return this.DiscountVoucherRegDetailsField;
            }
            set {
                if ((object.ReferenceEquals(this.DiscountVoucherRegDetailsField, value) != true)) {
                    this.DiscountVoucherRegDetailsField = value;
                    this.RaisePropertyChanged("DiscountVoucherRegDetails");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseSetsImportExport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseSetsImportExport : ResponseBase {
        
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
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseOutlets", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseOutlets : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Outlet OutletField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Outlet[] OutletsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Outlet Outlet {
            get {
                return this.OutletField;
            }
            set {
                if ((object.ReferenceEquals(this.OutletField, value) != true)) {
                    this.OutletField = value;
                    this.RaisePropertyChanged("Outlet");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Outlet[] Outlets {
            get {
                return this.OutletsField;
            }
            set {
                if ((object.ReferenceEquals(this.OutletsField, value) != true)) {
                    this.OutletsField = value;
                    this.RaisePropertyChanged("Outlets");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseProducts", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseProducts : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxRecordCountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product ProductField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product[] ProductsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TotalRecordCountField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxRecordCount {
            get {
                return this.MaxRecordCountField;
            }
            set {
                if ((this.MaxRecordCountField.Equals(value) != true)) {
                    this.MaxRecordCountField = value;
                    this.RaisePropertyChanged("MaxRecordCount");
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
        public int TotalRecordCount {
            get {
                return this.TotalRecordCountField;
            }
            set {
                if ((this.TotalRecordCountField.Equals(value) != true)) {
                    this.TotalRecordCountField = value;
                    this.RaisePropertyChanged("TotalRecordCount");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseSingleResult", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseSingleResult : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SingleResult ResultField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SingleResult Result {
            get {
                return this.ResultField;
            }
            set {
                if ((object.ReferenceEquals(this.ResultField, value) != true)) {
                    this.ResultField = value;
                    this.RaisePropertyChanged("Result");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseValidSchemes", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseValidSchemes : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ValidSchemes ValidSchemeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ValidSchemes[] ValidSchemesListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ValidSchemes ValidScheme {
            get {
                return this.ValidSchemeField;
            }
            set {
                if ((object.ReferenceEquals(this.ValidSchemeField, value) != true)) {
                    this.ValidSchemeField = value;
                    this.RaisePropertyChanged("ValidScheme");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ValidSchemes[] ValidSchemesList {
            get {
                return this.ValidSchemesListField;
            }
            set {
                if ((object.ReferenceEquals(this.ValidSchemesListField, value) != true)) {
                    this.ValidSchemesListField = value;
                    this.RaisePropertyChanged("ValidSchemesList");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseSchemesImportExport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseSchemesImportExport : ResponseBase {
        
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
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponsePosMenu", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponsePosMenu : ResponseBase {
        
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
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseProdnProcessVochr", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseProdnProcessVochr : ResponseBase {
        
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
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseOutletsGroup", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseOutletsGroup : ResponseBase {
        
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
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustTemplate", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseCustTemplate : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustTemplate[] CustTempField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustTemplate CustTempShiftField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TemplateIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustTemplate[] CustTemp {
            get {
                return this.CustTempField;
            }
            set {
                if ((object.ReferenceEquals(this.CustTempField, value) != true)) {
                    this.CustTempField = value;
                    this.RaisePropertyChanged("CustTemp");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustTemplate CustTempShift {
            get {
                return this.CustTempShiftField;
            }
            set {
                if ((object.ReferenceEquals(this.CustTempShiftField, value) != true)) {
                    this.CustTempShiftField = value;
                    this.RaisePropertyChanged("CustTempShift");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustLayout", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseCustLayout : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustLayout CustLayoutField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustLayout[] CustLayoutListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustLayout CustLayout {
            get {
                return this.CustLayoutField;
            }
            set {
                if ((object.ReferenceEquals(this.CustLayoutField, value) != true)) {
                    this.CustLayoutField = value;
                    this.RaisePropertyChanged("CustLayout");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustLayout[] CustLayoutList {
            get {
                return this.CustLayoutListField;
            }
            set {
                if ((object.ReferenceEquals(this.CustLayoutListField, value) != true)) {
                    this.CustLayoutListField = value;
                    this.RaisePropertyChanged("CustLayoutList");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustBottomPanel", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseCustBottomPanel : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustBottomPanel CustBottomPanelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustBottomPanel[] CustBottomPanelListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustFooterPanelDisplay FooterPanelDisplayField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustBottomPanel CustBottomPanel {
            get {
                return this.CustBottomPanelField;
            }
            set {
                if ((object.ReferenceEquals(this.CustBottomPanelField, value) != true)) {
                    this.CustBottomPanelField = value;
                    this.RaisePropertyChanged("CustBottomPanel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustBottomPanel[] CustBottomPanelList {
            get {
                return this.CustBottomPanelListField;
            }
            set {
                if ((object.ReferenceEquals(this.CustBottomPanelListField, value) != true)) {
                    this.CustBottomPanelListField = value;
                    this.RaisePropertyChanged("CustBottomPanelList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustFooterPanelDisplay FooterPanelDisplay {
            get {
                return this.FooterPanelDisplayField;
            }
            set {
                if ((object.ReferenceEquals(this.FooterPanelDisplayField, value) != true)) {
                    this.FooterPanelDisplayField = value;
                    this.RaisePropertyChanged("FooterPanelDisplay");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustLeftPanel", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseCustLeftPanel : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustLeftPanel[] CustLeftPanelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustLeftPanel[] FooterPanelShortcutsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustLeftPanel[] CustLeftPanel {
            get {
                return this.CustLeftPanelField;
            }
            set {
                if ((object.ReferenceEquals(this.CustLeftPanelField, value) != true)) {
                    this.CustLeftPanelField = value;
                    this.RaisePropertyChanged("CustLeftPanel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustLeftPanel[] FooterPanelShortcuts {
            get {
                return this.FooterPanelShortcutsField;
            }
            set {
                if ((object.ReferenceEquals(this.FooterPanelShortcutsField, value) != true)) {
                    this.FooterPanelShortcutsField = value;
                    this.RaisePropertyChanged("FooterPanelShortcuts");
                }
            }
        }
    }
}
