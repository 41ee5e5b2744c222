/*
 * Carries schemes for import or export on top of ImportExportBase: a list of Schemes, an existence
 * flag, an XML string and a list of product restriction headers, all as DataMembers. No setter
 * here makes a change call.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [System.Serializable]
    [DataContract]
    public class SchemesImportExport : ImportExportBase
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<Schemes> _schemes;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isSchemesExist;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _sDVMastersXMLString;

        /// <summary>
        /// The backing field has no initializer, so the list is null until it is assigned.
        /// </summary>
        [DataMember]
        public List<Schemes> SchemesList
        {
            get { return _schemes; }
            set { _schemes = value; }
        }

        [DataMember]
        public bool IsSchemesExist
        {
            get { return _isSchemesExist; }
            set { _isSchemesExist = value; }
        }

        /// <summary>
        /// Holds the XML as a plain string; nothing here parses or validates it.
        /// </summary>
        [DataMember]
        public string DVMastersXMLString
        {
            get { return _sDVMastersXMLString; }
            set { _sDVMastersXMLString = value; }
        }

        [DataMember]
        public List<ProductRestrictionHeader> ProductRestrictionList { get; set; }

    }
}
