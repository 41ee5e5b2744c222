/*
 * Number grouping styles, each carrying its display pattern in a Description attribute;
 * DefaultGlobalPreference is zero.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public enum NumericSeparator
    {
        [EnumMember]
        [Description("Default Global Preference")]
        DefaultGlobalPreference,
        [EnumMember]
        [Description("#,###,###.00")]
        million,
        /// <summary>
        /// This pattern groups the last three digits, then pairs.
        /// </summary>
        [EnumMember]
        [Description("##,##,###.00")]
        Lakhs,
    }
}
