namespace Focus.CoreTransaction.UI.PosService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestMessageBroadCast", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary.Messages")]
    public class RequestMessageBroadCast : RequestBase {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CounterIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DeleteMsgIdsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] DeleteMsgIdsListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool DeleteNewMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int FromDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MessageBroadCastingImportExport MessageImpExpRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MessageBroadCasting MessageRecordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MessageBroadCasting[] MessageRecordListField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MessageBroadCastingDetails[] MsgBrdCastingDetailsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OutletIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ToDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.ViewConversationCriteria ViewConvrtionCriteriaField;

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
        public string DeleteMsgIds {
            get {
                return this.DeleteMsgIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.DeleteMsgIdsField, value) != true)) {
                    this.DeleteMsgIdsField = value;
                    this.RaisePropertyChanged("DeleteMsgIds");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] DeleteMsgIdsList {
            get {
                return this.DeleteMsgIdsListField;
            }
            set {
                if ((object.ReferenceEquals(this.DeleteMsgIdsListField, value) != true)) {
                    this.DeleteMsgIdsListField = value;
                    this.RaisePropertyChanged("DeleteMsgIdsList");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DeleteNewMessage {
            get {
                return this.DeleteNewMessageField;
            }
            set {
                if ((this.DeleteNewMessageField.Equals(value) != true)) {
                    this.DeleteNewMessageField = value;
                    this.RaisePropertyChanged("DeleteNewMessage");
                }
            }
        }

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
        public Focus.Pos.BusinessObjects.MessageBroadCastingDetails[] MsgBrdCastingDetails {
            get {
                return this.MsgBrdCastingDetailsField;
            }
            set {
                if ((object.ReferenceEquals(this.MsgBrdCastingDetailsField, value) != true)) {
                    this.MsgBrdCastingDetailsField = value;
                    this.RaisePropertyChanged("MsgBrdCastingDetails");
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

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.ViewConversationCriteria ViewConvrtionCriteria {
            get {
                return this.ViewConvrtionCriteriaField;
            }
            set {
                if ((object.ReferenceEquals(this.ViewConvrtionCriteriaField, value) != true)) {
                    this.ViewConvrtionCriteriaField = value;
                    this.RaisePropertyChanged("ViewConvrtionCriteria");
                }
            }
        }
    }
}
