namespace Focus.CoreTransaction.UI.PosService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseShiftMaster", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseShiftMaster : ResponseBase {
        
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
                if ((object.ReferenceEquals(this.GridDataField, value) != true)) {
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseOutletGroup", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseOutletGroup : ResponseBase {
        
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
                if ((object.ReferenceEquals(this.GridDataField, value) != true)) {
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
                if ((object.ReferenceEquals(this.PairField, value) != true)) {
                    this.PairField = value;
                    this.RaisePropertyChanged("Pair");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseGvReg", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseGvReg : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CoupanValidity[] CoupanValidListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GvReg[] GVRegListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GiftVoucherDefination[] GvDefListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GiftVoucherDefination GvDefRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GvReg GvRegDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int NoOfVoucherField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool UndeletedVoucherField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VoucherNoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CoupanValidity[] CoupanValidList {
            get {
                return this.CoupanValidListField;
            }
            set {
                if ((object.ReferenceEquals(this.CoupanValidListField, value) != true)) {
                    this.CoupanValidListField = value;
                    this.RaisePropertyChanged("CoupanValidList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GvReg[] GVRegList {
            get {
                return this.GVRegListField;
            }
            set {
                if ((object.ReferenceEquals(this.GVRegListField, value) != true)) {
                    this.GVRegListField = value;
                    this.RaisePropertyChanged("GVRegList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GiftVoucherDefination[] GvDefList {
            get {
                return this.GvDefListField;
            }
            set {
                if ((object.ReferenceEquals(this.GvDefListField, value) != true)) {
                    this.GvDefListField = value;
                    this.RaisePropertyChanged("GvDefList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.GiftVoucherDefination GvDefRecord {
            get {
                return this.GvDefRecordField;
            }
            set {
                if ((object.ReferenceEquals(this.GvDefRecordField, value) != true)) {
                    this.GvDefRecordField = value;
                    this.RaisePropertyChanged("GvDefRecord");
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
        public bool UndeletedVoucher {
            get {
                return this.UndeletedVoucherField;
            }
            set {
                if ((this.UndeletedVoucherField.Equals(value) != true)) {
                    this.UndeletedVoucherField = value;
                    this.RaisePropertyChanged("UndeletedVoucher");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseVoucherImportExport", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseVoucherImportExport : ResponseBase {
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseEmployeeTypes", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseEmployeeTypes : ResponseBase {
        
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
                if ((object.ReferenceEquals(this.EmployeeTypesField, value) != true)) {
                    this.EmployeeTypesField = value;
                    this.RaisePropertyChanged("EmployeeTypes");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseBank", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseBank : ResponseBase {
        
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
                if ((object.ReferenceEquals(this.BanksField, value) != true)) {
                    this.BanksField = value;
                    this.RaisePropertyChanged("Banks");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseProductsCategory", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseProductsCategory : ResponseBase {
        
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
                if ((object.ReferenceEquals(this.ProdCatgriesField, value) != true)) {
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseDiscountVoucher", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseDiscountVoucher : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DefinitionIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.DiscountVoucherDef DefinitionRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.DiscountVoucherDef[] DefinitionRecordListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DelIdsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.DiscountVoucherReg RegistrationRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.DiscountVoucherReg[] RegistrationRecordListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ResultField;
        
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
                if ((object.ReferenceEquals(this.DefinitionRecordListField, value) != true)) {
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
                if ((object.ReferenceEquals(this.RegistrationRecordListField, value) != true)) {
                    this.RegistrationRecordListField = value;
                    this.RaisePropertyChanged("RegistrationRecordList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Result {
            get {
                return this.ResultField;
            }
            set {
                if ((this.ResultField.Equals(value) != true)) {
                    this.ResultField = value;
                    this.RaisePropertyChanged("Result");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseBBQConversion", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseBBQConversion : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.BBQConversionBody[] BBQBodyListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.BBQConversion[] BBQRecordListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DelIdsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProductMapping[] ProductMappingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ProductMappingImpExp ProductMappingImpExpField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.BBQConversionBody[] BBQBodyList {
            get {
                return this.BBQBodyListField;
            }
            set {
                if ((object.ReferenceEquals(this.BBQBodyListField, value) != true)) {
                    this.BBQBodyListField = value;
                    this.RaisePropertyChanged("BBQBodyList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.BBQConversion[] BBQRecordList {
            get {
                return this.BBQRecordListField;
            }
            set {
                if ((object.ReferenceEquals(this.BBQRecordListField, value) != true)) {
                    this.BBQRecordListField = value;
                    this.RaisePropertyChanged("BBQRecordList");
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
        public int MaxId {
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
        public Focus.Pos.BusinessObjects.ProductMapping[] ProductMapping {
            get {
                return this.ProductMappingField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductMappingField, value) != true)) {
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseReprintBill", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseReprintBill : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal AcuiredPointsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BillNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal RedemPointsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ReprintBill[] ReprintBillListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal AcuiredPoints {
            get {
                return this.AcuiredPointsField;
            }
            set {
                if ((this.AcuiredPointsField.Equals(value) != true)) {
                    this.AcuiredPointsField = value;
                    this.RaisePropertyChanged("AcuiredPoints");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BillNumber {
            get {
                return this.BillNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.BillNumberField, value) != true)) {
                    this.BillNumberField = value;
                    this.RaisePropertyChanged("BillNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal RedemPoints {
            get {
                return this.RedemPointsField;
            }
            set {
                if ((this.RedemPointsField.Equals(value) != true)) {
                    this.RedemPointsField = value;
                    this.RaisePropertyChanged("RedemPoints");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ReprintBill[] ReprintBillList {
            get {
                return this.ReprintBillListField;
            }
            set {
                if ((object.ReferenceEquals(this.ReprintBillListField, value) != true)) {
                    this.ReprintBillListField = value;
                    this.RaisePropertyChanged("ReprintBillList");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseMessageBroadCast", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseMessageBroadCast : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int FromDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MessageBroadCastingImportExport MessageImpExpRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MessageBroadCasting MessageRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MessageBroadCasting[] MessageRecordListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MessagesCountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OutletIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ToDateField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int FromDate {
            get {
                return this.FromDateField;
            }
            set {
                if ((this.FromDateField.Equals(value) != true)) {
                    this.FromDateField = value;
                    this.RaisePropertyChanged("FromDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MessageBroadCastingImportExport MessageImpExpRecord {
            get {
                return this.MessageImpExpRecordField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageImpExpRecordField, value) != true)) {
                    this.MessageImpExpRecordField = value;
                    this.RaisePropertyChanged("MessageImpExpRecord");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MessageBroadCasting MessageRecord {
            get {
                return this.MessageRecordField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageRecordField, value) != true)) {
                    this.MessageRecordField = value;
                    this.RaisePropertyChanged("MessageRecord");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MessageBroadCasting[] MessageRecordList {
            get {
                return this.MessageRecordListField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageRecordListField, value) != true)) {
                    this.MessageRecordListField = value;
                    this.RaisePropertyChanged("MessageRecordList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MessagesCount {
            get {
                return this.MessagesCountField;
            }
            set {
                if ((this.MessagesCountField.Equals(value) != true)) {
                    this.MessagesCountField = value;
                    this.RaisePropertyChanged("MessagesCount");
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
        public int Time {
            get {
                return this.TimeField;
            }
            set {
                if ((this.TimeField.Equals(value) != true)) {
                    this.TimeField = value;
                    this.RaisePropertyChanged("Time");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ToDate {
            get {
                return this.ToDateField;
            }
            set {
                if ((this.ToDateField.Equals(value) != true)) {
                    this.ToDateField = value;
                    this.RaisePropertyChanged("ToDate");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseCashInOut", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class ResponseCashInOut : ResponseBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Account[] AccountListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CashDenomination[] CashDenominationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CashInOut[] CashInOutListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CashInOut CashInOutRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Counters[] CounterListField;
        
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
        public Focus.Pos.BusinessObjects.CashDenomination[] CashDenomination {
            get {
                return this.CashDenominationField;
            }
            set {
                if ((object.ReferenceEquals(this.CashDenominationField, value) != true)) {
                    this.CashDenominationField = value;
                    this.RaisePropertyChanged("CashDenomination");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CashInOut[] CashInOutList {
            get {
                return this.CashInOutListField;
            }
            set {
                if ((object.ReferenceEquals(this.CashInOutListField, value) != true)) {
                    this.CashInOutListField = value;
                    this.RaisePropertyChanged("CashInOutList");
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
    }
}
