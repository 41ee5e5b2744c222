namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustTransSchemesAppliedImportExport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestCustTransSchemesAppliedImportExport : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustTransSchemesAppliedImportExport CustTransSchemesAppliedDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustTransSchemesAppliedImportExport[] CustTransSchemesAppliedListField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustTransSchemesAppliedImportExport CustTransSchemesAppliedData {
            get {
                return this.CustTransSchemesAppliedDataField;
            }
            set {
                if ((object.ReferenceEquals(this.CustTransSchemesAppliedDataField, value) != true)) {
                    this.CustTransSchemesAppliedDataField = value;
                    this.RaisePropertyChanged("CustTransSchemesAppliedData");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustTransSchemesAppliedImportExport[] CustTransSchemesAppliedList {
            get {
                return this.CustTransSchemesAppliedListField;
            }
            set {
                if ((object.ReferenceEquals(this.CustTransSchemesAppliedListField, value) != true)) {
                    this.CustTransSchemesAppliedListField = value;
                    this.RaisePropertyChanged("CustTransSchemesAppliedList");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestTreeDisplayTypes", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestTreeDisplayTypes : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.TreeDisplayTypes TypeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.TreeDisplayTypes[] TypesField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.TreeDisplayTypes Type {
            get {
                return this.TypeField;
            }
            set {
                if ((object.ReferenceEquals(this.TypeField, value) != true)) {
                    this.TypeField = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.TreeDisplayTypes[] Types {
            get {
                return this.TypesField;
            }
            set {
                if ((object.ReferenceEquals(this.TypesField, value) != true)) {
                    this.TypesField = value;
                    this.RaisePropertyChanged("Types");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestSearchTypes", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestSearchTypes : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CountField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.EmployeeRecord EmployeeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.EmployeeRecord[] EmployeesField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FilterConditionField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.FilterFields[] FilterSourceField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsAlternateProductsRequiredField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsFromAdvancedSearchField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MasterTypeIdField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberRecord MemberField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberRecord[] MembersField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short PhoneSearchTypeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductIdField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RecordPerPageField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int SearchCustomerTypeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int SortByField;
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FilterCondition {
            get {
                return this.FilterConditionField;
            }
            set {
                if ((object.ReferenceEquals(this.FilterConditionField, value) != true)) {
                    this.FilterConditionField = value;
                    this.RaisePropertyChanged("FilterCondition");
                }
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsAlternateProductsRequired {
            get {
                return this.IsAlternateProductsRequiredField;
            }
            set {
                if ((this.IsAlternateProductsRequiredField.Equals(value) != true)) {
                    this.IsAlternateProductsRequiredField = value;
                    this.RaisePropertyChanged("IsAlternateProductsRequired");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsFromAdvancedSearch {
            get {
                return this.IsFromAdvancedSearchField;
            }
            set {
                if ((this.IsFromAdvancedSearchField.Equals(value) != true)) {
                    this.IsFromAdvancedSearchField = value;
                    this.RaisePropertyChanged("IsFromAdvancedSearch");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MasterTypeId {
            get {
                return this.MasterTypeIdField;
            }
            set {
                if ((this.MasterTypeIdField.Equals(value) != true)) {
                    this.MasterTypeIdField = value;
                    this.RaisePropertyChanged("MasterTypeId");
                }
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public short PhoneSearchType {
            get {
                return this.PhoneSearchTypeField;
            }
            set {
                if ((this.PhoneSearchTypeField.Equals(value) != true)) {
                    this.PhoneSearchTypeField = value;
                    this.RaisePropertyChanged("PhoneSearchType");
                }
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SearchCustomerType {
            get {
                return this.SearchCustomerTypeField;
            }
            set {
                if ((this.SearchCustomerTypeField.Equals(value) != true)) {
                    this.SearchCustomerTypeField = value;
                    this.RaisePropertyChanged("SearchCustomerType");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SortBy {
            get {
                return this.SortByField;
            }
            set {
                if ((this.SortByField.Equals(value) != true)) {
                    this.SortByField = value;
                    this.RaisePropertyChanged("SortBy");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestMemberDetail", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestMemberDetail : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LocationIdField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberRecord MasterMemberField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberCards MemberCardField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberRecord[] MemberListField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ModifiedByField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairCardTypeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairMemberTypeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairOutletNameField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairTitleField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int SortyByField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TypeField;
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberRecord MasterMember {
            get {
                return this.MasterMemberField;
            }
            set {
                if ((object.ReferenceEquals(this.MasterMemberField, value) != true)) {
                    this.MasterMemberField = value;
                    this.RaisePropertyChanged("MasterMember");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberCards MemberCard {
            get {
                return this.MemberCardField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberCardField, value) != true)) {
                    this.MemberCardField = value;
                    this.RaisePropertyChanged("MemberCard");
                }
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] PairCardType {
            get {
                return this.PairCardTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.PairCardTypeField, value) != true)) {
                    this.PairCardTypeField = value;
                    this.RaisePropertyChanged("PairCardType");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] PairMemberType {
            get {
                return this.PairMemberTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.PairMemberTypeField, value) != true)) {
                    this.PairMemberTypeField = value;
                    this.RaisePropertyChanged("PairMemberType");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] PairOutletName {
            get {
                return this.PairOutletNameField;
            }
            set {
                if ((object.ReferenceEquals(this.PairOutletNameField, value) != true)) {
                    this.PairOutletNameField = value;
                    this.RaisePropertyChanged("PairOutletName");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] PairTitle {
            get {
                return this.PairTitleField;
            }
            set {
                if ((object.ReferenceEquals(this.PairTitleField, value) != true)) {
                    this.PairTitleField = value;
                    this.RaisePropertyChanged("PairTitle");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SortyBy {
            get {
                return this.SortyByField;
            }
            set {
                if ((this.SortyByField.Equals(value) != true)) {
                    this.SortyByField = value;
                    this.RaisePropertyChanged("SortyBy");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Type {
            get {
                return this.TypeField;
            }
            set {
                if ((this.TypeField.Equals(value) != true)) {
                    this.TypeField = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestSchemesFilter", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestSchemesFilter : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesFilter SchemesFilterDataField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemesFilter SchemesFilterData {
            get {
                return this.SchemesFilterDataField;
            }
            set {
                if ((object.ReferenceEquals(this.SchemesFilterDataField, value) != true)) {
                    this.SchemesFilterDataField = value;
                    this.RaisePropertyChanged("SchemesFilterData");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestSalesReturnDetails", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestSalesReturnDetails : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal BillAmountField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MemberIdField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int[] ProductIdsField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberPointsAcquired RevertMemberPointsField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long TransactionIdField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int[] UnitIdsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.VoucherExtraFieldsInformation VoucherExtraFldInfoField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.VoucherExtraFieldsInformation[] VoucherExtraFldsInfoField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal BillAmount {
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
        
        /// <remarks/>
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
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] ProductIds {
            get {
                return this.ProductIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductIdsField, value) != true)) {
                    this.ProductIdsField = value;
                    this.RaisePropertyChanged("ProductIds");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberPointsAcquired RevertMemberPoints {
            get {
                return this.RevertMemberPointsField;
            }
            set {
                if ((object.ReferenceEquals(this.RevertMemberPointsField, value) != true)) {
                    this.RevertMemberPointsField = value;
                    this.RaisePropertyChanged("RevertMemberPoints");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TransactionId {
            get {
                return this.TransactionIdField;
            }
            set {
                if ((this.TransactionIdField.Equals(value) != true)) {
                    this.TransactionIdField = value;
                    this.RaisePropertyChanged("TransactionId");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] UnitIds {
            get {
                return this.UnitIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.UnitIdsField, value) != true)) {
                    this.UnitIdsField = value;
                    this.RaisePropertyChanged("UnitIds");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.VoucherExtraFieldsInformation VoucherExtraFldInfo {
            get {
                return this.VoucherExtraFldInfoField;
            }
            set {
                if ((object.ReferenceEquals(this.VoucherExtraFldInfoField, value) != true)) {
                    this.VoucherExtraFldInfoField = value;
                    this.RaisePropertyChanged("VoucherExtraFldInfo");
                }
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestPreOrderDetails", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestPreOrderDetails : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PreOrderDetails PreOrderDetailsField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.VoucherExtraFieldsInformation VoucherExtraFldInfoField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PreOrderDetails PreOrderDetails {
            get {
                return this.PreOrderDetailsField;
            }
            set {
                if ((object.ReferenceEquals(this.PreOrderDetailsField, value) != true)) {
                    this.PreOrderDetailsField = value;
                    this.RaisePropertyChanged("PreOrderDetails");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.VoucherExtraFieldsInformation VoucherExtraFldInfo {
            get {
                return this.VoucherExtraFldInfoField;
            }
            set {
                if ((object.ReferenceEquals(this.VoucherExtraFldInfoField, value) != true)) {
                    this.VoucherExtraFldInfoField = value;
                    this.RaisePropertyChanged("VoucherExtraFldInfo");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestProduct", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestProduct : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product ProductDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product[] ProductListField;
        
        /// <remarks/>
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
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCommonPos", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestCommonPos : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CommonPos CommonPosDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] ProductIdsField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CommonPos CommonPosData {
            get {
                return this.CommonPosDataField;
            }
            set {
                if ((object.ReferenceEquals(this.CommonPosDataField, value) != true)) {
                    this.CommonPosDataField = value;
                    this.RaisePropertyChanged("CommonPosData");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] ProductIds {
            get {
                return this.ProductIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductIdsField, value) != true)) {
                    this.ProductIdsField = value;
                    this.RaisePropertyChanged("ProductIds");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestPaymentDetailsImportExport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestPaymentDetailsImportExport : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PaymentDetailsImportExport PaymentDetailsImpExpField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PaymentDetailsImportExport PaymentDetailsImpExp {
            get {
                return this.PaymentDetailsImpExpField;
            }
            set {
                if ((object.ReferenceEquals(this.PaymentDetailsImpExpField, value) != true)) {
                    this.PaymentDetailsImpExpField = value;
                    this.RaisePropertyChanged("PaymentDetailsImpExp");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestPreferences", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestPreferences : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Preferences PreferenceField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Preferences[] PreferencelistField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Preferences Preference {
            get {
                return this.PreferenceField;
            }
            set {
                if ((object.ReferenceEquals(this.PreferenceField, value) != true)) {
                    this.PreferenceField = value;
                    this.RaisePropertyChanged("Preference");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Preferences[] Preferencelist {
            get {
                return this.PreferencelistField;
            }
            set {
                if ((object.ReferenceEquals(this.PreferencelistField, value) != true)) {
                    this.PreferencelistField = value;
                    this.RaisePropertyChanged("Preferencelist");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestTable", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestTable : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int BufferTimeTableFreeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int NewTableIdField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OldTableIdField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BufferTimeTableFree {
            get {
                return this.BufferTimeTableFreeField;
            }
            set {
                if ((this.BufferTimeTableFreeField.Equals(value) != true)) {
                    this.BufferTimeTableFreeField = value;
                    this.RaisePropertyChanged("BufferTimeTableFree");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NewTableId {
            get {
                return this.NewTableIdField;
            }
            set {
                if ((this.NewTableIdField.Equals(value) != true)) {
                    this.NewTableIdField = value;
                    this.RaisePropertyChanged("NewTableId");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int OldTableId {
            get {
                return this.OldTableIdField;
            }
            set {
                if ((this.OldTableIdField.Equals(value) != true)) {
                    this.OldTableIdField = value;
                    this.RaisePropertyChanged("OldTableId");
                }
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestOutlets", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public partial class RequestOutlets : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CounterIdField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Outlet OutletField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OutletIdField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Outlet[] OutletsField;
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        
        /// <remarks/>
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
}
