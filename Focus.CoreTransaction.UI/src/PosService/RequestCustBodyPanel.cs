namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustBodyPanel", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestCustBodyPanel : RequestBase {
        [System.Runtime.Serialization.OptionalField()]
        private string BodyPanelIDsField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int ColMapIdField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.CustBodyPanel[] CustBodyPanelField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int FieldIdField;

        [System.Runtime.Serialization.OptionalField()]
        private int FooterField;

        [System.Runtime.Serialization.OptionalField()]
        private int ParentIDField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.DateTime PriceBookDateField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int ProductIdField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int ProductUnitField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int TemplateIDField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int TypeIdField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int VoucherTypeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BodyPanelIDs {
            get {
                return this.BodyPanelIDsField;
            }
            set {
                if ((object.ReferenceEquals(this.BodyPanelIDsField, value) != true)) {
                    this.BodyPanelIDsField = value;
                    this.RaisePropertyChanged("BodyPanelIDs");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ColMapId {
            get {
                return this.ColMapIdField;
            }
            set {
                if ((this.ColMapIdField.Equals(value) != true)) {
                    this.ColMapIdField = value;
                    this.RaisePropertyChanged("ColMapId");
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Footer {
            get {
                return this.FooterField;
            }
            set {
                if ((this.FooterField.Equals(value) != true)) {
                    this.FooterField = value;
                    this.RaisePropertyChanged("Footer");
                }
            }
        }
        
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
        public System.DateTime PriceBookDate {
            get {
                return this.PriceBookDateField;
            }
            set {
                if ((this.PriceBookDateField.Equals(value) != true)) {
                    this.PriceBookDateField = value;
                    this.RaisePropertyChanged("PriceBookDate");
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductUnit {
            get {
                return this.ProductUnitField;
            }
            set {
                if ((this.ProductUnitField.Equals(value) != true)) {
                    this.ProductUnitField = value;
                    this.RaisePropertyChanged("ProductUnit");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TemplateID {
            get {
                return this.TemplateIDField;
            }
            set {
                if ((this.TemplateIDField.Equals(value) != true)) {
                    this.TemplateIDField = value;
                    this.RaisePropertyChanged("TemplateID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TypeId {
            get {
                return this.TypeIdField;
            }
            set {
                if ((this.TypeIdField.Equals(value) != true)) {
                    this.TypeIdField = value;
                    this.RaisePropertyChanged("TypeId");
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
