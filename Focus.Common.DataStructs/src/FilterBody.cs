/*
 * A serializable filter entry with no behaviour. It holds ids, an int ControlType, text naming a
 * field, a table or view and two columns, a Value string, an IsDefault flag and a list of
 * FilterItem.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class FilterBody
    {
        [DataMember]
        public int FilterId { get; set; }

        [DataMember]
        public int FilterBodyId { get; set; }

        [DataMember]
        public int ControlType { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string TableOrViewName { get; set; }

        [DataMember]
        public string DisplayColumn { get; set; }

        [DataMember]
        public string PrimaryColumn { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        /// <summary>
        /// ListItems is null until assigned, and the list is serialized with the object.
        /// </summary>
        [DataMember]
        public List<FilterItem> ListItems { get; set; }
    }
}
