using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// One extra column of a PDC row: its caption, its value, the field it is read from and its width
    /// (the grid fields the PDC conversion is asked for).
    /// </summary>
    [Serializable, DataContract]
    public class Property
    {
        public Property()
        {
        }

        public Property(string strName, object objValue, string strFieldName, int iWidth)
        {
            Name = strName;
            Value = objValue;
            FieldName = strFieldName;
            Width = iWidth;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Value { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public int Width { get; set; }

        /// <summary>
        /// The field the column is read from (FieldName).
        /// </summary>
        public string Field
        {
            get { return FieldName; }
        }

        /// <summary>
        /// The column's caption part (name, field, width): the property itself.
        /// </summary>
        public Property PropCaption
        {
            get { return this; }
        }
    }
}
