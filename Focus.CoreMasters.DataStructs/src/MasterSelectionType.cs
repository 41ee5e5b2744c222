/*
 * Which master field a selection uses: none, code or name; None is zero.
 */
using System;
using System.Runtime.Serialization;


namespace Focus.CoreMasters.DataStructs
{
    [Serializable]
    [DataContract]
    public enum MasterSelectionType
    {
        [EnumMember]
        None,
        [EnumMember]
        sCode,
        [EnumMember]
        sName
    }
}
