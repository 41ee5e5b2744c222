/*
 * Carries the settings of one list request as a serializable data contract with no behaviour of
 * its own, so any rule about the values lies with the code that reads them. Each property is a
 * DataMember without an explicit Name, so renaming one also renames it on the wire.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// What the masters (or forms) list asks for: the master and its module, tree, parent, page and rows a page, the columns, the search text and the fields searched, the view, the kind of list.
    /// </summary>
    [Serializable, DataContract]
    public class GetListData
    {
        [DataMember]
        public int MasterTypeId { get; set; }

        [DataMember]
        public string MasterName { get; set; }

        [DataMember]
        public string Module { get; set; }

        [DataMember]
        public int TreeId { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public int ViewId { get; set; }

        [DataMember]
        public int PageNumber { get; set; }

        [DataMember]
        public int NoOfRows { get; set; }

        [DataMember]
        public int LastRowSequenceId { get; set; }

        [DataMember]
        public int LanguageId { get; set; }

        [DataMember]
        public int AltLanguageId { get; set; }

        [DataMember]
        public int iUserId { get; set; }

        /// <summary>
        /// An array property with no initializer, so it is null until a caller or the serializer
        /// sets it; readers should allow for that.
        /// </summary>
        [DataMember]
        public FieldCustomize[] FieldCustomize { get; set; }

        [DataMember]
        public bool SearchByText { get; set; }

        /// <summary>
        /// Also null by default; nothing here checks that these names match real fields.
        /// </summary>
        [DataMember]
        public string[] SearchByFieldNames { get; set; }

        [DataMember]
        public string SearchText { get; set; }

        [DataMember]
        public bool IsAdvanceSearch { get; set; }

        [DataMember]
        public int FilterCondition { get; set; }

        [DataMember]
        public bool IsGroupCreated { get; set; }

        [DataMember]
        public bool IsReport { get; set; }

        [DataMember]
        public bool IsPageLoad { get; set; }

        [DataMember]
        public bool IsAuthorization { get; set; }

        [DataMember]
        public bool IsClosedRecords { get; set; }

        /// <summary>
        /// Stays null when not sent, because DataContractSerializer does not run constructors and
        /// no default is set.
        /// </summary>
        [DataMember]
        public int[] AccountProductTypeIds { get; set; }
    }
}
