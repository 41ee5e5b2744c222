#region USING DIRECTIVES
using Focus.Pos.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
#endregion

namespace Focus.Pos.BusinessObjects
{
    /// <summary>	
    /// Class to Store data related to Import/Export of Free Schemes in POS
    /// </summary>
    [Serializable]
    [DataContract]
    public class FreeSchemesImportExport : ImportExportBase
    {
        /// <summary>	
        /// Stores FreeSchemes Data in List format
        /// </summary>
        [DataMember]
        public List<SchemesFreeItems> FreeSchemes
        {
            // This can be null when the sender omitted it, since the field has no initialiser.
            get { return _freeSchemes; }
            set
            {
                _freeSchemes = value;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SchemesFreeItems> _freeSchemes;
    }
}
