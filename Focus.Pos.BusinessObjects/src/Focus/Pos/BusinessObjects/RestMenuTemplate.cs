/*
 * Defines a menu template record with a name, an int start/end pair, a list of RestMenu objects
 * and the usual audit and sync fields. It also defines a small wrapper that carries one template
 * as a screen payload.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.CoreTransaction.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    [Serializable]
    public class RestMenuTemplate
    {
        [DataMember]
        public int MenuTemplateId { get; set; }

        [DataMember]
        public int TemplateId { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Held as int, while CreatedDate and ModifiedDate are long, so the two kinds of date
        /// values cannot be swapped without conversion.
        /// </summary>
        [DataMember]
        public int StartDate { get; set; }

        [DataMember]
        public int EndDate { get; set; }

        /// <summary>
        /// Never initialized here, so it stays null until it is assigned or deserialized, and
        /// callers must check before iterating.
        /// </summary>
        [DataMember]
        public List<RestMenu> RestMenus { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public long CreatedDate { get; set; }

        [DataMember]
        public long ModifiedDate { get; set; }

        [DataMember]
        public int LocationId { get; set; }

        [DataMember]
        public bool EditedFrom { get; set; }

        [DataMember]
        public int SourceId { get; set; }

        [DataMember]
        public long SyncReceivedDate { get; set; }
        [DataMember]
        public int EditingLocation { get; set; }
        [DataMember]
        public short Status { get; set; }
    }

    /// <summary>
    /// Wraps one template under RestMenuPanel, which is null until it is set.
    /// </summary>
    [DataContract]
    [Serializable]
    public class RestMenuPanelScreenFields
    {
        [DataMember]
        public RestMenuTemplate RestMenuPanel { get; set; }
    }


   
}
