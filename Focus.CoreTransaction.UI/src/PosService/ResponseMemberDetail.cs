namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseMemberDetail", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    [System.SerializableAttribute()]
    public class ResponseMemberDetail : ResponseBase {
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.MemberRecord MasterMemberField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.MemberCards MemberCardField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.MemberRecord[] MemberListField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairCardTypeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairMemberTypeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairOutletNameField;
        
        [System.Runtime.Serialization.OptionalField()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairTitleField;
        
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
    }
}
