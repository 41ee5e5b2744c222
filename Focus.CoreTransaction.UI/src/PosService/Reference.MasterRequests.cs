namespace Focus.CoreTransaction.UI.PosService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestProductsGroup : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProductsGroup ProdGroupField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProductsGroup[] ProdGroupsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ProductsGroup ProdGroup {
            get {
                return this.ProdGroupField;
            }
            set {
                if ((object.ReferenceEquals(this.ProdGroupField, value) != true)) {
                    this.ProdGroupField = value;
                    this.RaisePropertyChanged("ProdGroup");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ProductsGroup[] ProdGroups {
            get {
                return this.ProdGroupsField;
            }
            set {
                if ((this.ProdGroupsField != value)) {
                    this.ProdGroupsField = value;
                    this.RaisePropertyChanged("ProdGroups");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestPreferencesAccntsTab : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Preferences PreferenceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Preferences[] PreferencelistField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PreferencesAccountTab PrefsAccntsTabField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Preferences[] PrefsAccntsTablistField;
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Preferences[] Preferencelist {
            get {
                return this.PreferencelistField;
            }
            set {
                if ((this.PreferencelistField != value)) {
                    this.PreferencelistField = value;
                    this.RaisePropertyChanged("Preferencelist");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PreferencesAccountTab PrefsAccntsTab {
            get {
                return this.PrefsAccntsTabField;
            }
            set {
                if ((object.ReferenceEquals(this.PrefsAccntsTabField, value) != true)) {
                    this.PrefsAccntsTabField = value;
                    this.RaisePropertyChanged("PrefsAccntsTab");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Preferences[] PrefsAccntsTablist {
            get {
                return this.PrefsAccntsTablistField;
            }
            set {
                if ((this.PrefsAccntsTablistField != value)) {
                    this.PrefsAccntsTablistField = value;
                    this.RaisePropertyChanged("PrefsAccntsTablist");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestPreferencesImportExport : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Preferences PreferenceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PreferencesImportExport PreferenceImportExportDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PreferencesImportExport[] PreferenceImportExportListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Preferences[] PreferencelistField;
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PreferencesImportExport PreferenceImportExportData {
            get {
                return this.PreferenceImportExportDataField;
            }
            set {
                if ((object.ReferenceEquals(this.PreferenceImportExportDataField, value) != true)) {
                    this.PreferenceImportExportDataField = value;
                    this.RaisePropertyChanged("PreferenceImportExportData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PreferencesImportExport[] PreferenceImportExportList {
            get {
                return this.PreferenceImportExportListField;
            }
            set {
                if ((this.PreferenceImportExportListField != value)) {
                    this.PreferenceImportExportListField = value;
                    this.RaisePropertyChanged("PreferenceImportExportList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Preferences[] Preferencelist {
            get {
                return this.PreferencelistField;
            }
            set {
                if ((this.PreferencelistField != value)) {
                    this.PreferencelistField = value;
                    this.RaisePropertyChanged("Preferencelist");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestKitEntry : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.KitEntry KitDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.KitEntry[] KitDataListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Product KitPriceDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairDataField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.KitEntry KitData {
            get {
                return this.KitDataField;
            }
            set {
                if ((object.ReferenceEquals(this.KitDataField, value) != true)) {
                    this.KitDataField = value;
                    this.RaisePropertyChanged("KitData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.KitEntry[] KitDataList {
            get {
                return this.KitDataListField;
            }
            set {
                if ((this.KitDataListField != value)) {
                    this.KitDataListField = value;
                    this.RaisePropertyChanged("KitDataList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Product KitPriceData {
            get {
                return this.KitPriceDataField;
            }
            set {
                if ((object.ReferenceEquals(this.KitPriceDataField, value) != true)) {
                    this.KitPriceDataField = value;
                    this.RaisePropertyChanged("KitPriceData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] PairData {
            get {
                return this.PairDataField;
            }
            set {
                if ((this.PairDataField != value)) {
                    this.PairDataField = value;
                    this.RaisePropertyChanged("PairData");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestMemberCardReg : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberCardSeries[] CardSeriseListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberCardSeries[] CardSeriseList {
            get {
                return this.CardSeriseListField;
            }
            set {
                if ((this.CardSeriseListField != value)) {
                    this.CardSeriseListField = value;
                    this.RaisePropertyChanged("CardSeriseList");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestShiftMaster : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ShiftMaster[] GridDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ShiftMaster ShiftMasterField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ShiftMaster[] GridData {
            get {
                return this.GridDataField;
            }
            set {
                if ((this.GridDataField != value)) {
                    this.GridDataField = value;
                    this.RaisePropertyChanged("GridData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ShiftMaster ShiftMaster {
            get {
                return this.ShiftMasterField;
            }
            set {
                if ((object.ReferenceEquals(this.ShiftMasterField, value) != true)) {
                    this.ShiftMasterField = value;
                    this.RaisePropertyChanged("ShiftMaster");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestOutletGroup : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.OutletGroup[] GridDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.OutletGroup OutletGroupField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.OutletGroup[] GridData {
            get {
                return this.GridDataField;
            }
            set {
                if ((this.GridDataField != value)) {
                    this.GridDataField = value;
                    this.RaisePropertyChanged("GridData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.OutletGroup OutletGroup {
            get {
                return this.OutletGroupField;
            }
            set {
                if ((object.ReferenceEquals(this.OutletGroupField, value) != true)) {
                    this.OutletGroupField = value;
                    this.RaisePropertyChanged("OutletGroup");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.IdNamePairPos[] Pair {
            get {
                return this.PairField;
            }
            set {
                if ((this.PairField != value)) {
                    this.PairField = value;
                    this.RaisePropertyChanged("Pair");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestGvReg : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CoupanValidity[] CoupanValidListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GiftVoucherDefination[] GvDefListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GvReg GvRegDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int NoOfVoucherField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VoucherNoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CoupanValidity[] CoupanValidList {
            get {
                return this.CoupanValidListField;
            }
            set {
                if ((this.CoupanValidListField != value)) {
                    this.CoupanValidListField = value;
                    this.RaisePropertyChanged("CoupanValidList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GiftVoucherDefination[] GvDefList {
            get {
                return this.GvDefListField;
            }
            set {
                if ((this.GvDefListField != value)) {
                    this.GvDefListField = value;
                    this.RaisePropertyChanged("GvDefList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GvReg GvRegData {
            get {
                return this.GvRegDataField;
            }
            set {
                if ((object.ReferenceEquals(this.GvRegDataField, value) != true)) {
                    this.GvRegDataField = value;
                    this.RaisePropertyChanged("GvRegData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NoOfVoucher {
            get {
                return this.NoOfVoucherField;
            }
            set {
                if ((this.NoOfVoucherField.Equals(value) != true)) {
                    this.NoOfVoucherField = value;
                    this.RaisePropertyChanged("NoOfVoucher");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VoucherNo {
            get {
                return this.VoucherNoField;
            }
            set {
                if ((object.ReferenceEquals(this.VoucherNoField, value) != true)) {
                    this.VoucherNoField = value;
                    this.RaisePropertyChanged("VoucherNo");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestVoucherImportExport : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.DiscVoucherImportExport DVRegImportExportDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GVRegImportExport GVRegImportExportDataField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.DiscVoucherImportExport DVRegImportExportData {
            get {
                return this.DVRegImportExportDataField;
            }
            set {
                if ((object.ReferenceEquals(this.DVRegImportExportDataField, value) != true)) {
                    this.DVRegImportExportDataField = value;
                    this.RaisePropertyChanged("DVRegImportExportData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GVRegImportExport GVRegImportExportData {
            get {
                return this.GVRegImportExportDataField;
            }
            set {
                if ((object.ReferenceEquals(this.GVRegImportExportDataField, value) != true)) {
                    this.GVRegImportExportDataField = value;
                    this.RaisePropertyChanged("GVRegImportExportData");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestEmployeeTypes : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.EmployeeTypes EmployeeTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.EmployeeTypes[] EmployeeTypesField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.EmployeeTypes EmployeeType {
            get {
                return this.EmployeeTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.EmployeeTypeField, value) != true)) {
                    this.EmployeeTypeField = value;
                    this.RaisePropertyChanged("EmployeeType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.EmployeeTypes[] EmployeeTypes {
            get {
                return this.EmployeeTypesField;
            }
            set {
                if ((this.EmployeeTypesField != value)) {
                    this.EmployeeTypesField = value;
                    this.RaisePropertyChanged("EmployeeTypes");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestBank : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Bank BankField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Bank[] BanksField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Bank Bank {
            get {
                return this.BankField;
            }
            set {
                if ((object.ReferenceEquals(this.BankField, value) != true)) {
                    this.BankField = value;
                    this.RaisePropertyChanged("Bank");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Bank[] Banks {
            get {
                return this.BanksField;
            }
            set {
                if ((this.BanksField != value)) {
                    this.BanksField = value;
                    this.RaisePropertyChanged("Banks");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestProductsCategory : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProductsCategory[] ProdCatgriesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProductsCategory ProdCatgryField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ProductsCategory[] ProdCatgries {
            get {
                return this.ProdCatgriesField;
            }
            set {
                if ((this.ProdCatgriesField != value)) {
                    this.ProdCatgriesField = value;
                    this.RaisePropertyChanged("ProdCatgries");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ProductsCategory ProdCatgry {
            get {
                return this.ProdCatgryField;
            }
            set {
                if ((object.ReferenceEquals(this.ProdCatgryField, value) != true)) {
                    this.ProdCatgryField = value;
                    this.RaisePropertyChanged("ProdCatgry");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestDiscountVoucher : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DefinitionIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.DiscountVoucherDef DefinitionRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.DiscountVoucherDef[] DefinitionRecordListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DelIdsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.DiscountVoucherSale[] DiscVoucherSalesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RegistrationIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.DiscountVoucherReg RegistrationRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.DiscountVoucherReg[] RegistrationRecordListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool RevertField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string StartingSeriesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VoucherNoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DefinitionId {
            get {
                return this.DefinitionIdField;
            }
            set {
                if ((this.DefinitionIdField.Equals(value) != true)) {
                    this.DefinitionIdField = value;
                    this.RaisePropertyChanged("DefinitionId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.DiscountVoucherDef DefinitionRecord {
            get {
                return this.DefinitionRecordField;
            }
            set {
                if ((object.ReferenceEquals(this.DefinitionRecordField, value) != true)) {
                    this.DefinitionRecordField = value;
                    this.RaisePropertyChanged("DefinitionRecord");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.DiscountVoucherDef[] DefinitionRecordList {
            get {
                return this.DefinitionRecordListField;
            }
            set {
                if ((this.DefinitionRecordListField != value)) {
                    this.DefinitionRecordListField = value;
                    this.RaisePropertyChanged("DefinitionRecordList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DelIds {
            get {
                return this.DelIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.DelIdsField, value) != true)) {
                    this.DelIdsField = value;
                    this.RaisePropertyChanged("DelIds");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.DiscountVoucherSale[] DiscVoucherSales {
            get {
                return this.DiscVoucherSalesField;
            }
            set {
                if ((this.DiscVoucherSalesField != value)) {
                    this.DiscVoucherSalesField = value;
                    this.RaisePropertyChanged("DiscVoucherSales");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RegistrationId {
            get {
                return this.RegistrationIdField;
            }
            set {
                if ((this.RegistrationIdField.Equals(value) != true)) {
                    this.RegistrationIdField = value;
                    this.RaisePropertyChanged("RegistrationId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.DiscountVoucherReg RegistrationRecord {
            get {
                return this.RegistrationRecordField;
            }
            set {
                if ((object.ReferenceEquals(this.RegistrationRecordField, value) != true)) {
                    this.RegistrationRecordField = value;
                    this.RaisePropertyChanged("RegistrationRecord");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.DiscountVoucherReg[] RegistrationRecordList {
            get {
                return this.RegistrationRecordListField;
            }
            set {
                if ((this.RegistrationRecordListField != value)) {
                    this.RegistrationRecordListField = value;
                    this.RaisePropertyChanged("RegistrationRecordList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Revert {
            get {
                return this.RevertField;
            }
            set {
                if ((this.RevertField.Equals(value) != true)) {
                    this.RevertField = value;
                    this.RaisePropertyChanged("Revert");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StartingSeries {
            get {
                return this.StartingSeriesField;
            }
            set {
                if ((object.ReferenceEquals(this.StartingSeriesField, value) != true)) {
                    this.StartingSeriesField = value;
                    this.RaisePropertyChanged("StartingSeries");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VoucherNo {
            get {
                return this.VoucherNoField;
            }
            set {
                if ((object.ReferenceEquals(this.VoucherNoField, value) != true)) {
                    this.VoucherNoField = value;
                    this.RaisePropertyChanged("VoucherNo");
                }
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestBBQConversion : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.BBQConversion BBQRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DelIdsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProductMapping[] ProductMappingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProductMappingImpExp ProductMappingImpExpField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int iIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.BBQConversion BBQRecord {
            get {
                return this.BBQRecordField;
            }
            set {
                if ((object.ReferenceEquals(this.BBQRecordField, value) != true)) {
                    this.BBQRecordField = value;
                    this.RaisePropertyChanged("BBQRecord");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DelIds {
            get {
                return this.DelIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.DelIdsField, value) != true)) {
                    this.DelIdsField = value;
                    this.RaisePropertyChanged("DelIds");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ProductMapping[] ProductMapping {
            get {
                return this.ProductMappingField;
            }
            set {
                if ((this.ProductMappingField != value)) {
                    this.ProductMappingField = value;
                    this.RaisePropertyChanged("ProductMapping");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ProductMappingImpExp ProductMappingImpExp {
            get {
                return this.ProductMappingImpExpField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductMappingImpExpField, value) != true)) {
                    this.ProductMappingImpExpField = value;
                    this.RaisePropertyChanged("ProductMappingImpExp");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int iId {
            get {
                return this.iIdField;
            }
            set {
                if ((this.iIdField.Equals(value) != true)) {
                    this.iIdField = value;
                    this.RaisePropertyChanged("iId");
                }
            }
        }
    }
}
