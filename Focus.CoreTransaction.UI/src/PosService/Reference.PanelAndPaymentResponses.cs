namespace Focus.CoreTransaction.UI.PosService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustLeftPanelDisplay", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseCustLeftPanelDisplay : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustLeftPanelDisplay[] CustLeftPanelDisplayField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustLeftPanelDisplay[] CustLeftPanelDisplay {
            get {
                return this.CustLeftPanelDisplayField;
            }
            set {
                if ((object.ReferenceEquals(this.CustLeftPanelDisplayField, value) != true)) {
                    this.CustLeftPanelDisplayField = value;
                    this.RaisePropertyChanged("CustLeftPanelDisplay");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustShortcutsDisplay", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseCustShortcutsDisplay : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustomLeftPanelDisplay CustShortcutsDisplayField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustomLeftPanelDisplay CustShortcutsDisplay {
            get {
                return this.CustShortcutsDisplayField;
            }
            set {
                if ((object.ReferenceEquals(this.CustShortcutsDisplayField, value) != true)) {
                    this.CustShortcutsDisplayField = value;
                    this.RaisePropertyChanged("CustShortcutsDisplay");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustDefLeftPanel", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseCustDefLeftPanel : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustDefLeftPanel CustDefLeftPanelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustDefLeftPanelBody CustDefLeftPanelBodyField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustDefLeftPanel CustDefLeftPanel {
            get {
                return this.CustDefLeftPanelField;
            }
            set {
                if ((object.ReferenceEquals(this.CustDefLeftPanelField, value) != true)) {
                    this.CustDefLeftPanelField = value;
                    this.RaisePropertyChanged("CustDefLeftPanel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustDefLeftPanelBody CustDefLeftPanelBody {
            get {
                return this.CustDefLeftPanelBodyField;
            }
            set {
                if ((object.ReferenceEquals(this.CustDefLeftPanelBodyField, value) != true)) {
                    this.CustDefLeftPanelBodyField = value;
                    this.RaisePropertyChanged("CustDefLeftPanelBody");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustDefLeftPanelDisplay", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseCustDefLeftPanelDisplay : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustDefLeftPanelDisplay[] CustDefLeftPanelDisplayField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustDefLeftPanelDisplay[] CustDefLeftPanelDisplay {
            get {
                return this.CustDefLeftPanelDisplayField;
            }
            set {
                if ((object.ReferenceEquals(this.CustDefLeftPanelDisplayField, value) != true)) {
                    this.CustDefLeftPanelDisplayField = value;
                    this.RaisePropertyChanged("CustDefLeftPanelDisplay");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustDefLeftPanelParent", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseCustDefLeftPanelParent : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ParentIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ParentNameField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ParentID {
            get {
                return this.ParentIDField;
            }
            set {
                if ((this.ParentIDField.Equals(value) != true)) {
                    this.ParentIDField = value;
                    this.RaisePropertyChanged("ParentID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ParentName {
            get {
                return this.ParentNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ParentNameField, value) != true)) {
                    this.ParentNameField = value;
                    this.RaisePropertyChanged("ParentName");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCustProductsDisplay", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseCustProductsDisplay : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustDefaultLeftPanelDisplay CustDefLeftPanelDisplayField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustDefaultLeftPanelDisplay CustDefLeftPanelDisplay {
            get {
                return this.CustDefLeftPanelDisplayField;
            }
            set {
                if ((object.ReferenceEquals(this.CustDefLeftPanelDisplayField, value) != true)) {
                    this.CustDefLeftPanelDisplayField = value;
                    this.RaisePropertyChanged("CustDefLeftPanelDisplay");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseMemberType", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseMemberType : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberType MemberTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberType[] MemberTypeListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberType MemberType {
            get {
                return this.MemberTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.MemberTypeField, value) != true)) {
                    this.MemberTypeField = value;
                    this.RaisePropertyChanged("MemberType");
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseSchemes", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseSchemes : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Schemes SchemesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Schemes[] SchemesListField;
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Schemes[] SchemesList {
            get {
                return this.SchemesListField;
            }
            set {
                if ((object.ReferenceEquals(this.SchemesListField, value) != true)) {
                    this.SchemesListField = value;
                    this.RaisePropertyChanged("SchemesList");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseFreeSchemes", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseFreeSchemes : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesFreeItems FreeSchemesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesFreeItems[] FreeSchemesListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemesFreeItems FreeSchemes {
            get {
                return this.FreeSchemesField;
            }
            set {
                if ((object.ReferenceEquals(this.FreeSchemesField, value) != true)) {
                    this.FreeSchemesField = value;
                    this.RaisePropertyChanged("FreeSchemes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemesFreeItems[] FreeSchemesList {
            get {
                return this.FreeSchemesListField;
            }
            set {
                if ((object.ReferenceEquals(this.FreeSchemesListField, value) != true)) {
                    this.FreeSchemesListField = value;
                    this.RaisePropertyChanged("FreeSchemesList");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseSchemeSet", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseSchemeSet : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemeSetsMain SchemeSetField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemeSetsMain[] SchemeSetsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemeSetsMain SchemeSet {
            get {
                return this.SchemeSetField;
            }
            set {
                if ((object.ReferenceEquals(this.SchemeSetField, value) != true)) {
                    this.SchemeSetField = value;
                    this.RaisePropertyChanged("SchemeSet");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemeSetsMain[] SchemeSets {
            get {
                return this.SchemeSetsField;
            }
            set {
                if ((object.ReferenceEquals(this.SchemeSetsField, value) != true)) {
                    this.SchemeSetsField = value;
                    this.RaisePropertyChanged("SchemeSets");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseIdNamePair", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Focus.Pos.BusinessObjects.PaymentType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Focus.Pos.BusinessObjects.BankCardType))]
    public class ResponseIdNamePair : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos IdNamePairDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] IdNamePairListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos IdNamePairData {
            get {
                return this.IdNamePairDataField;
            }
            set {
                if ((object.ReferenceEquals(this.IdNamePairDataField, value) != true)) {
                    this.IdNamePairDataField = value;
                    this.RaisePropertyChanged("IdNamePairData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] IdNamePairList {
            get {
                return this.IdNamePairListField;
            }
            set {
                if ((object.ReferenceEquals(this.IdNamePairListField, value) != true)) {
                    this.IdNamePairListField = value;
                    this.RaisePropertyChanged("IdNamePairList");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestSchemeDiscDef", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestSchemeDiscDef : MessageBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesDiscountDef DiscountDefField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemesDiscountDef DiscountDef {
            get {
                return this.DiscountDefField;
            }
            set {
                if ((object.ReferenceEquals(this.DiscountDefField, value) != true)) {
                    this.DiscountDefField = value;
                    this.RaisePropertyChanged("DiscountDef");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseSchemeDiscDef", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseSchemeDiscDef : MessageBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesDiscountDef DiscountDefField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesDiscountDef[] DiscountDefsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemesDiscountDef DiscountDef {
            get {
                return this.DiscountDefField;
            }
            set {
                if ((object.ReferenceEquals(this.DiscountDefField, value) != true)) {
                    this.DiscountDefField = value;
                    this.RaisePropertyChanged("DiscountDef");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemesDiscountDef[] DiscountDefs {
            get {
                return this.DiscountDefsField;
            }
            set {
                if ((object.ReferenceEquals(this.DiscountDefsField, value) != true)) {
                    this.DiscountDefsField = value;
                    this.RaisePropertyChanged("DiscountDefs");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponsePaymentType", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponsePaymentType : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PaymentType PaymentTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PaymentType[] PaymentTypesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PaymentType PaymentType {
            get {
                return this.PaymentTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.PaymentTypeField, value) != true)) {
                    this.PaymentTypeField = value;
                    this.RaisePropertyChanged("PaymentType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PaymentType[] PaymentTypes {
            get {
                return this.PaymentTypesField;
            }
            set {
                if ((object.ReferenceEquals(this.PaymentTypesField, value) != true)) {
                    this.PaymentTypesField = value;
                    this.RaisePropertyChanged("PaymentTypes");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseBankCardType", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseBankCardType : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.BankCardType BankCardTypeDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.BankCardType[] BankCardTypeListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.BankCardType BankCardTypeData {
            get {
                return this.BankCardTypeDataField;
            }
            set {
                if ((object.ReferenceEquals(this.BankCardTypeDataField, value) != true)) {
                    this.BankCardTypeDataField = value;
                    this.RaisePropertyChanged("BankCardTypeData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.BankCardType[] BankCardTypeList {
            get {
                return this.BankCardTypeListField;
            }
            set {
                if ((object.ReferenceEquals(this.BankCardTypeListField, value) != true)) {
                    this.BankCardTypeListField = value;
                    this.RaisePropertyChanged("BankCardTypeList");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseSchemesBulkUpdate", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseSchemesBulkUpdate : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesBulkUpdate SchemesBulkUpdateDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesBulkUpdate[] SchemesBulkUpdateListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemesBulkUpdate SchemesBulkUpdateData {
            get {
                return this.SchemesBulkUpdateDataField;
            }
            set {
                if ((object.ReferenceEquals(this.SchemesBulkUpdateDataField, value) != true)) {
                    this.SchemesBulkUpdateDataField = value;
                    this.RaisePropertyChanged("SchemesBulkUpdateData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.SchemesBulkUpdate[] SchemesBulkUpdateList {
            get {
                return this.SchemesBulkUpdateListField;
            }
            set {
                if ((object.ReferenceEquals(this.SchemesBulkUpdateListField, value) != true)) {
                    this.SchemesBulkUpdateListField = value;
                    this.RaisePropertyChanged("SchemesBulkUpdateList");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseGiftVoucherDefinition", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseGiftVoucherDefinition : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GiftVoucherDefination GVDefinitionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GiftVoucherDefination[] GVDefinitionListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairValueField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GvReg[] RegisteredGiftVoucherField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GiftVoucherDefination GVDefinition {
            get {
                return this.GVDefinitionField;
            }
            set {
                if ((object.ReferenceEquals(this.GVDefinitionField, value) != true)) {
                    this.GVDefinitionField = value;
                    this.RaisePropertyChanged("GVDefinition");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GiftVoucherDefination[] GVDefinitionList {
            get {
                return this.GVDefinitionListField;
            }
            set {
                if ((object.ReferenceEquals(this.GVDefinitionListField, value) != true)) {
                    this.GVDefinitionListField = value;
                    this.RaisePropertyChanged("GVDefinitionList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] PairValue {
            get {
                return this.PairValueField;
            }
            set {
                if ((object.ReferenceEquals(this.PairValueField, value) != true)) {
                    this.PairValueField = value;
                    this.RaisePropertyChanged("PairValue");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GvReg[] RegisteredGiftVoucher {
            get {
                return this.RegisteredGiftVoucherField;
            }
            set {
                if ((object.ReferenceEquals(this.RegisteredGiftVoucherField, value) != true)) {
                    this.RegisteredGiftVoucherField = value;
                    this.RaisePropertyChanged("RegisteredGiftVoucher");
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCompany", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class ResponseCompany : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Company CompanyField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Company Company {
            get {
                return this.CompanyField;
            }
            set {
                if ((object.ReferenceEquals(this.CompanyField, value) != true)) {
                    this.CompanyField = value;
                    this.RaisePropertyChanged("Company");
                }
            }
        }
    }
}
