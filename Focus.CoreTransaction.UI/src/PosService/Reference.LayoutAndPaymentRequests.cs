/*
 * Declares nineteen request message classes, all deriving from RequestBase, that carry POS layout,
 * panel, scheme, member, payment, voucher, filter and company data under fixed data-contract names
 * in one shared contract namespace. Each class keeps its data in private backing fields and
 * exposes them through properties marked as data members, so DataContractSerializer reads and
 * writes the properties while the [Serializable] field path works on the fields. Every setter
 * first compares the incoming value with the stored one: reference identity for objects, arrays
 * and strings, and Equals for int, bool and DateTime. Only when they differ does it store the
 * value and then call the base class's RaisePropertyChanged with the property's own name. No class
 * validates its values or links a single-item member to its list member, so either, both or
 * neither may be set.
 */
namespace Focus.CoreTransaction.UI.PosService {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// Request message for layout records: CustLayout carries one record, CustLayoutList several,
    /// and FileName a plain string, all optional on the wire. The explicit contract Name keeps the
    /// serialized type name RequestCustLayout even if the class is renamed. Members inherited from
    /// RequestBase are written first, then these three in alphabetical order, since no member sets
    /// an Order.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustLayout", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestCustLayout : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        /// <summary>
        /// OptionalField lets a field-based ([Serializable]) stream that lacks this field still
        /// deserialize, leaving null. Such a stream records the private field name, so renaming the
        /// field breaks those streams even though the data-contract element name comes from the
        /// property.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustLayout CustLayoutField;
        
        /// <summary>
        /// Holds the array reference exactly as assigned, with no copy. Changes a caller later
        /// makes to the elements therefore show up here without any change notice.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustLayout[] CustLayoutListField;
        
        /// <summary>
        /// Nothing in this class assigns a default, so the field stays null until a caller or an
        /// incoming message supplies a value.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FileNameField;
        
        /// <summary>
        /// DataMember sets no Name or IsRequired, so the element is named CustLayout after the
        /// property and may be absent. When it is absent, the deserializer never calls this setter
        /// and the null default remains.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustLayout CustLayout {
            get {
                return this.CustLayoutField;
            }
            set {
                // Identity, not content, decides whether this counts as a change. Assigning the
                // same instance again is a no-op, while assigning a distinct CustLayout with
                // identical values still stores it and raises the notice.
                if ((object.ReferenceEquals(this.CustLayoutField, value) != true)) {
                    this.CustLayoutField = value;
                    this.RaisePropertyChanged("CustLayout");
                }
            }
        }
        
        /// <summary>
        /// Replacing the array with a new one raises a CustLayoutList notice. Writing into the
        /// elements of the current array raises nothing, because the reference stays the same.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustLayout[] CustLayoutList {
            get {
                return this.CustLayoutListField;
            }
            set {
                // The field is updated before RaisePropertyChanged runs, so a handler that reads
                // CustLayoutList during the notice already sees the new array.
                if ((object.ReferenceEquals(this.CustLayoutListField, value) != true)) {
                    this.CustLayoutListField = value;
                    this.RaisePropertyChanged("CustLayoutList");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileName {
            get {
                return this.FileNameField;
            }
            set {
                // Strings are compared by reference here. A new string with the same text, such as
                // one built by concatenation, still counts as a change and raises FileName, while
                // reassigning the same string instance does not.
                if ((object.ReferenceEquals(this.FileNameField, value) != true)) {
                    this.FileNameField = value;
                    this.RaisePropertyChanged("FileName");
                }
            }
        }
    }
    
    /// <summary>
    /// Request message for bottom panels, pairing one CustBottomPanel and an array of them with an
    /// integer TemplateID. Nothing in the class ties the ID to the panels it carries.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustBottomPanel", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestCustBottomPanel : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustBottomPanel CustBottomPanelField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustBottomPanel[] CustBottomPanelListField;
        
        /// <summary>
        /// An int that reads 0 whenever a message or stream omits it, so 0 cannot be told apart
        /// from a value that was never sent.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TemplateIDField;
        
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
        
        /// <summary>
        /// Null and an empty array are different values here. Setting an empty array over null
        /// counts as a change, and DataContractSerializer writes the two differently: a nil element
        /// for null and an element with no items for an empty array.
        /// </summary>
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
        public int TemplateID {
            get {
                return this.TemplateIDField;
            }
            set {
                // Compared by value through Equals. With TemplateID at 5, setting 5 stores and
                // raises nothing, while setting 6 stores 6 and raises TemplateID. During
                // deserialization, an incoming 0 matches the default field and raises nothing.
                if ((this.TemplateIDField.Equals(value) != true)) {
                    this.TemplateIDField = value;
                    this.RaisePropertyChanged("TemplateID");
                }
            }
        }
    }
    
    /// <summary>
    /// Request message for left panels, combining an array of CustLeftPanel items, two id strings,
    /// a FooterPanel flag and a TemplateID. Because no member sets an Order, the serializer writes
    /// them alphabetically after the RequestBase members: BottomPanelIds, CustLeftPanel,
    /// FooterPanel, LeftPanelIds, TemplateID.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustLeftPanel", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestCustLeftPanel : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        /// <summary>
        /// This class neither parses nor checks the text in this string; it travels as a single
        /// string value.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BottomPanelIdsField;
        
        /// <summary>
        /// This member holds an array of CustLeftPanel, sent under the element name CustLeftPanel.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustLeftPanel[] CustLeftPanelField;
        
        /// <summary>
        /// A bool that defaults to false, so an omitted FooterPanel reads the same as one
        /// explicitly sent as false.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool FooterPanelField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LeftPanelIdsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TemplateIDField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BottomPanelIds {
            get {
                return this.BottomPanelIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.BottomPanelIdsField, value) != true)) {
                    this.BottomPanelIdsField = value;
                    this.RaisePropertyChanged("BottomPanelIds");
                }
            }
        }
        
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
        public bool FooterPanel {
            get {
                return this.FooterPanelField;
            }
            set {
                // Setting the flag from false to true stores it and raises FooterPanel once.
                // Setting true again leaves the field alone and raises nothing.
                if ((this.FooterPanelField.Equals(value) != true)) {
                    this.FooterPanelField = value;
                    this.RaisePropertyChanged("FooterPanel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LeftPanelIds {
            get {
                return this.LeftPanelIdsField;
            }
            set {
                // Handled like BottomPanelIds, with a reference comparison. Assigning null over a
                // stored string counts as a change and raises LeftPanelIds.
                if ((object.ReferenceEquals(this.LeftPanelIdsField, value) != true)) {
                    this.LeftPanelIdsField = value;
                    this.RaisePropertyChanged("LeftPanelIds");
                }
            }
        }
        
        /// <summary>
        /// This TemplateID belongs to this class alone; it shares only the name with the TemplateID
        /// members of the other request classes.
        /// </summary>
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
    }
    
    /// <summary>
    /// Request message whose single member is an array of CustLeftPanelDisplay. If the array is
    /// left unset, the serializer still writes the element, marked nil, rather than dropping it.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustLeftPanelDisplay", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestCustLeftPanelDisplay : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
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
    
    /// <summary>
    /// Request message holding one CustomLeftPanelDisplay object. Its element is named
    /// CustShortcutsDisplay after the property, not after the type.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustShortcutsDisplay", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestCustShortcutsDisplay : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustomLeftPanelDisplay CustShortcutsDisplayField;
        
        /// <summary>
        /// Because DataMember supplies no explicit Name, renaming this property changes the element
        /// name on the wire. The property type can change without affecting that name.
        /// </summary>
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
    
    /// <summary>
    /// Request message bundling three independent objects: CustDefLeftPanel, CustDefLeftPanelBody
    /// and CustTemplate. Each has its own backing field, setter check and change notice, so setting
    /// one leaves the other two untouched.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustDefLeftPanel", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestCustDefLeftPanel : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustDefLeftPanel CustDefLeftPanelField;
        
        /// <summary>
        /// On the wire this element comes after CustDefLeftPanel and before CustTemplate, because
        /// elements without an Order are sorted alphabetically.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustDefLeftPanelBody CustDefLeftPanelBodyField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustTemplate CustTemplateField;
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustTemplate CustTemplate {
            get {
                return this.CustTemplateField;
            }
            set {
                // Raises only the CustTemplate notice, even when the new template differs from the
                // one the panel or body objects might refer to.
                if ((object.ReferenceEquals(this.CustTemplateField, value) != true)) {
                    this.CustTemplateField = value;
                    this.RaisePropertyChanged("CustTemplate");
                }
            }
        }
    }
    
    /// <summary>
    /// Request message for default left-panel display rows. It carries an array of
    /// CustDefLeftPanelDisplay together with an AlternateLanguageId integer and a PriceBookDate,
    /// and it is the only class here with a DateTime member.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustDefLeftPanelDisplay", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestCustDefLeftPanelDisplay : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        /// <summary>
        /// An int that defaults to 0 when the message or stream omits it.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AlternateLanguageIdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustDefLeftPanelDisplay[] CustDefLeftPanelDisplayField;
        
        /// <summary>
        /// When absent, this holds default(DateTime), which is DateTime.MinValue, never null,
        /// because DateTime is a value type.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime PriceBookDateField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AlternateLanguageId {
            get {
                return this.AlternateLanguageIdField;
            }
            set {
                if ((this.AlternateLanguageIdField.Equals(value) != true)) {
                    this.AlternateLanguageIdField = value;
                    this.RaisePropertyChanged("AlternateLanguageId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustDefLeftPanelDisplay[] CustDefLeftPanelDisplay {
            get {
                return this.CustDefLeftPanelDisplayField;
            }
            set {
                // A reference check, so swapping in a rebuilt array holding the same rows still
                // raises CustDefLeftPanelDisplay.
                if ((object.ReferenceEquals(this.CustDefLeftPanelDisplayField, value) != true)) {
                    this.CustDefLeftPanelDisplayField = value;
                    this.RaisePropertyChanged("CustDefLeftPanelDisplay");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime PriceBookDate {
            get {
                return this.PriceBookDateField;
            }
            set {
                // DateTime.Equals compares ticks only and ignores Kind. Replacing a Local value
                // with a Utc value of the same ticks is therefore treated as no change and raises
                // no PriceBookDate notice, even though the serializer writes a Utc value and a
                // Local value differently.
                if ((this.PriceBookDateField.Equals(value) != true)) {
                    this.PriceBookDateField = value;
                    this.RaisePropertyChanged("PriceBookDate");
                }
            }
        }
    }
    
    /// <summary>
    /// Request message naming a parent by ParentID and ParentName, together with a TemplateID, all
    /// scalars. Nothing checks that the id and the name refer to the same parent.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustDefLeftPanelParent", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestCustDefLeftPanelParent : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ParentIDField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ParentNameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TemplateIDField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ParentID {
            get {
                return this.ParentIDField;
            }
            set {
                // Setting ParentID from 0 to 12 stores 12 and raises ParentID; a later set to 12
                // is skipped.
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
                // Compared by reference like the other strings, so equal text from a different
                // string instance still raises ParentName.
                if ((object.ReferenceEquals(this.ParentNameField, value) != true)) {
                    this.ParentNameField = value;
                    this.RaisePropertyChanged("ParentName");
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
    }
    
    /// <summary>
    /// Request message with one CustDefaultLeftPanelDisplay object. Its property and element are
    /// named CustDefLeftPanelDisplay, the same element name RequestCustDefLeftPanelDisplay uses for
    /// its array, but the two belong to different contracts and hold different types.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCustProductsDisplay", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestCustProductsDisplay : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.CustDefaultLeftPanelDisplay CustDefLeftPanelDisplayField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.CustDefaultLeftPanelDisplay CustDefLeftPanelDisplay {
            get {
                return this.CustDefLeftPanelDisplayField;
            }
            set {
                // The notice name passed here is the property name CustDefLeftPanelDisplay, not
                // the type name, so handlers filtering on the name must use that string.
                if ((object.ReferenceEquals(this.CustDefLeftPanelDisplayField, value) != true)) {
                    this.CustDefLeftPanelDisplayField = value;
                    this.RaisePropertyChanged("CustDefLeftPanelDisplay");
                }
            }
        }
    }
    
    /// <summary>
    /// Request message for member types: MemberType carries one object and MemberTypeList an array.
    /// Neither setter clears the other, so a message can carry both.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestMemberType", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestMemberType : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberType MemberTypeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.MemberType[] MemberTypeListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.MemberType MemberType {
            get {
                return this.MemberTypeField;
            }
            set {
                // Assigning null over a stored MemberType counts as a change and raises
                // MemberType. Null over null does not, because ReferenceEquals(null, null) is
                // true.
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
    
    /// <summary>
    /// Request message whose only member, FreeSchemes, is typed SchemesFreeItems. The property
    /// name, not the type, fixes the element name FreeSchemes.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestFreeSchemes", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestFreeSchemes : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesFreeItems FreeSchemesField;
        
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
    }
    
    /// <summary>
    /// Request message with one SchemeSetsMain object exposed as SchemeSet. An unset SchemeSet is
    /// written as a nil element.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestSchemeSet", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestSchemeSet : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemeSetsMain SchemeSetField;
        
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
    }
    
    /// <summary>
    /// Request message for id/name pairs. The two KnownType attributes register PaymentType and
    /// BankCardType with the serializer for this contract, so instances of those types can be
    /// written and read back inside it. A runtime type the serializer does not know makes
    /// DataContractSerializer throw.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestIdNamePair", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Focus.Pos.BusinessObjects.PaymentType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Focus.Pos.BusinessObjects.BankCardType))]
    public class RequestIdNamePair : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        /// <summary>
        /// If an instance of a registered type that derives from IdNamePairPos is stored here, the
        /// serializer records its actual type on the element so the receiver can rebuild it as that
        /// type.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos IdNamePairDataField;
        
        /// <summary>
        /// Array items are serialized by their own runtime type as well, so the KnownType
        /// registration also covers mixed items in IdNamePairList.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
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
    
    /// <summary>
    /// Request message for payment types, with elements named PaymentType for one object and
    /// PaymentTypes for an array.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestPaymentType", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestPaymentType : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PaymentType PaymentTypeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PaymentType[] PaymentTypesField;
        
        /// <summary>
        /// The member is declared as PaymentType itself, so a value of exactly that type needs no
        /// KnownType attribute to serialize here.
        /// </summary>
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
                // During DataContractSerializer deserialization, this setter runs for each element
                // present. Since the field starts null, a non-null incoming array raises
                // PaymentTypes then too.
                if ((object.ReferenceEquals(this.PaymentTypesField, value) != true)) {
                    this.PaymentTypesField = value;
                    this.RaisePropertyChanged("PaymentTypes");
                }
            }
        }
    }
    
    /// <summary>
    /// Request message for bank card types, using BankCardTypeData for one object and
    /// BankCardTypeList for an array.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestBankCardType", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestBankCardType : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.BankCardType BankCardTypeDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.BankCardType[] BankCardTypeListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.BankCardType BankCardTypeData {
            get {
                return this.BankCardTypeDataField;
            }
            set {
                // Replacing one BankCardType instance with another raises BankCardTypeData even
                // when both describe the same card type.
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
    
    /// <summary>
    /// Request message for bulk scheme updates, carrying one SchemesBulkUpdate or an array of them.
    /// The class applies nothing itself; it only holds the values for serialization.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestSchemesBulkUpdate", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestSchemesBulkUpdate : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.SchemesBulkUpdate SchemesBulkUpdateDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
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
                // Only a new array reference raises SchemesBulkUpdateList; adding or changing
                // items in place goes unnoticed.
                if ((object.ReferenceEquals(this.SchemesBulkUpdateListField, value) != true)) {
                    this.SchemesBulkUpdateListField = value;
                    this.RaisePropertyChanged("SchemesBulkUpdateList");
                }
            }
        }
    }
    
    /// <summary>
    /// Request message holding PosTransactionFilter values as PosTranFilterData and
    /// PosTranFilterList. The element names follow these property names, not the type name.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestTransactionFilter", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestTransactionFilter : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PosTransactionFilter PosTranFilterDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.PosTransactionFilter[] PosTranFilterListField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PosTransactionFilter PosTranFilterData {
            get {
                return this.PosTranFilterDataField;
            }
            set {
                if ((object.ReferenceEquals(this.PosTranFilterDataField, value) != true)) {
                    // The stored filter object is the caller's own instance, so edits to it after
                    // assignment travel with the request.
                    this.PosTranFilterDataField = value;
                    this.RaisePropertyChanged("PosTranFilterData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.PosTransactionFilter[] PosTranFilterList {
            get {
                return this.PosTranFilterListField;
            }
            set {
                if ((object.ReferenceEquals(this.PosTranFilterListField, value) != true)) {
                    this.PosTranFilterListField = value;
                    this.RaisePropertyChanged("PosTranFilterList");
                }
            }
        }
    }
    
    /// <summary>
    /// Request message for gift voucher definitions, carrying one GiftVoucherDefination, an array
    /// of them, and an array of IdNamePairPos values named PairValue.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestGiftVoucherDefinition", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestGiftVoucherDefinition : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GiftVoucherDefination GVDefinitionField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.GiftVoucherDefination[] GVDefinitionListField;
        
        /// <summary>
        /// This class declares no KnownType attributes of its own. PaymentType or BankCardType
        /// items placed in PairValue therefore serialize only if those types are registered
        /// elsewhere for the operation.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.IdNamePairPos[] PairValueField;
        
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
                    // GVDefinitionList and PairValue are separate arrays. Nothing matches their
                    // lengths or pairs their items by index.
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
    }
    
    /// <summary>
    /// Request message carrying a single Company object under the element name Company.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestCompany", Namespace="http://schemas.datacontract.org/2004/07/Focus.Pos.ServiceLibrary")]
    [System.SerializableAttribute()]
    public class RequestCompany : Focus.CoreTransaction.UI.PosService.RequestBase {
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Focus.Pos.BusinessObjects.Company CompanyField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Focus.Pos.BusinessObjects.Company Company {
            get {
                return this.CompanyField;
            }
            set {
                // As with every setter in this file, assigning the same Company instance again
                // raises nothing, while a different instance raises Company after the field is
                // stored.
                if ((object.ReferenceEquals(this.CompanyField, value) != true)) {
                    this.CompanyField = value;
                    this.RaisePropertyChanged("Company");
                }
            }
        }
    }
}
