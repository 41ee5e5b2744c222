/*
 * Extends SchemeHeader with three more data-contract members, IsActive, ScreenName and IsSelected,
 * each a plain auto-property.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class SchemesBulkUpdate : SchemeHeader
    {
        #region Properties
        [DataMember]
        public bool IsActive { get; set; }
        [DataMember]
        public string ScreenName { get; set; }
        [DataMember]
        public bool IsSelected { get; set; }
        #endregion
    }
}
