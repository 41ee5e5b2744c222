using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable, DataContract]
    public class CustSyncExportImport : ImportExportBase
    {
        /// <summary>
        /// The templates' header extra fields (the settings export writes them to
        /// TemplatesHeaderExtraFields.xml when there are any).
        /// </summary>
        [DataMember]
        public List<VHeaderExtrasPos> HeaderExtraFields { get; set; }
    }
}
