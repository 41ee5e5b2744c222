using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// One row of values saved through the master/form API: each field is an IdNamePair whose Name
    /// is the field name and whose Tag is the value.
    /// </summary>
    [Serializable, DataContract]
    public class MAPIDataRow
    {
        public MAPIDataRow()
        {
            Fields = new List<IdNamePair>();
        }

        [DataMember]
        public List<IdNamePair> Fields { get; set; }

        /// <summary>
        /// Sets the value of a field, adding the field when the row does not have it yet.
        /// </summary>
        public void AddField(string strFieldName, object objValue)
        {
            IdNamePair objField = GetField(strFieldName);
            if (objField == null)
                Fields.Add(new IdNamePair { Name = strFieldName, Tag = objValue });
            else
                objField.Tag = objValue;
        }

        /// <summary>
        /// Sets the value of each given field (its Name the field name, its Tag the value).
        /// </summary>
        public void AddField(List<IdNamePair> lstFields)
        {
            foreach (IdNamePair objField in lstFields)
            {
                AddField(objField.Name, objField.Tag);
            }
        }

        /// <summary>
        /// The field of that name (case-insensitive), or null.
        /// </summary>
        public IdNamePair GetField(string strFieldName)
        {
            return Fields.FirstOrDefault(p => string.Equals(p.Name, strFieldName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
