namespace Focus.CoreTransaction.UI.PosService
{
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseProductsGroup", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponseProductsGroup : ResponseBase {
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.ProductsGroup ProdGroupField;
        
        [System.Runtime.Serialization.OptionalField()]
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
                if ((object.ReferenceEquals(this.ProdGroupsField, value) != true)) {
                    this.ProdGroupsField = value;
                    this.RaisePropertyChanged("ProdGroups");
                }
            }
        }
    }
}
