/*
 * Names one field of a table, together with its layout and its English and Arabic names, as a
 * serializable contract of six strings, each null until set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class MigrationChangeField
    {
        [DataMember]
        public string ArabicName { get; set; }

        [DataMember]
        public string EnglishName { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string Layout { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string TableName { get; set; }
    }
}
