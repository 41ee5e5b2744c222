/*
 * Holds one header extra field as an int field id plus a string value and name, listed in
 * VHeaderPos.arrExtras.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class VHeaderExtrasPos
    {
        [DataMember]
        public int iFieldId { get; set; }
        [DataMember]
        public string sValue { get; set; }
        [DataMember]
        public string sName { get; set; }
    }

}
