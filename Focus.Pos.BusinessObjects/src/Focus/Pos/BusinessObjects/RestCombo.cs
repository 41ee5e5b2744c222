/*
 * Adds an id and a single SchemeSetsBody to the RestMenuFormat fields for a combo menu entry.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class RestCombo : RestMenuFormat
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public SchemeSetsBody RestComboBody { get; set; }
    }
}
