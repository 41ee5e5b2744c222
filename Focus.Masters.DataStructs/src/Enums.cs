using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Enums the form entry (Forms) names under Enums.
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// The kind of a form table (cCore_FormTables.iTableType): the header (the main table and
        /// each tab's own), the body rows (`_Details`) and the footer.
        /// </summary>
        [DataContract]
        public enum FormTableType
        {
            [EnumMember]
            Header = 0,
            [EnumMember]
            Body = 1,
            [EnumMember]
            Footer = 2
        }

        /// <summary>
        /// The decision on a form record's authorization level, as the masters' authorization
        /// takes it (1 approve).
        /// </summary>
        [DataContract]
        public enum FormAuthStatus
        {
            [EnumMember]
            Authorised = 1
        }
    }
}
