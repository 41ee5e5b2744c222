using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The masters customization exported or imported: the master types, their views, their authorization flows and the other masters.
    /// </summary>
    [Serializable, DataContract]
    public class MasterImportExportData
    {
        [DataMember]
        public Master[] Masters { get; set; }

        [DataMember]
        public MasterViewDetails[] Views { get; set; }

        /// <summary>
        /// The master types' authorization flows (each with its levels), as the import saves them.
        /// </summary>
        [DataMember]
        public AuthorizationMasterTrans[] AuthorizationDetails { get; set; }

        [DataMember]
        public OtherMaster[] OtherMaster { get; set; }
    }
}
