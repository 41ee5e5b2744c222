/*
 * A data contract that bundles scheme sets for import or export. It holds a list of SchemeSetsMain
 * records, a list of set master ids, a single SchemeSetsMain and a list of SchemeSetsBodyHeader
 * entries, on top of what ImportExportBase carries.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    [Serializable]
    [DataContract]
    public class SetsImportExport : ImportExportBase
    {
        #region Members
        /// <summary>
        /// Neither list has an initializer, so each is null until it is assigned or deserialized
        /// with content. Readers must check for null before iterating.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<SchemeSetsMain> _setsList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<int> iSetMasterIdsList;
        #endregion

        #region Properties
        [DataMember]
        public List<SchemeSetsMain> SetsList { get { return _setsList; } set { _setsList = value; } }

        [DataMember]
        public List<int> SetMasterIdsList { get { return iSetMasterIdsList; } set { iSetMasterIdsList = value; } }

        [DataMember]
        public SchemeSetsMain SetsData { get; set; }

        [DataMember]
        public List<SchemeSetsBodyHeader> SetsBodyHeaderList { get; set; }

        #endregion
    }
}
