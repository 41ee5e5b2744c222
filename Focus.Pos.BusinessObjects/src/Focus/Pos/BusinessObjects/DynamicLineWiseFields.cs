/*
 * Holds one extra numeric field attached to a transaction line: an id and a name, two doubles for
 * input and value, a column mapping, and two state flags. FieldInput, FieldValue, FieldColMap,
 * IsHidden and IsEnabled notify on set, while FieldId and FieldName do not.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class DynamicLineWiseFields : NotifyPropertyChangedBase
    {
        public DynamicLineWiseFields()
        {
        }

        [DataMember()]
        public int FieldId { get; set; }

        [DataMember()]
        public string FieldName { get; set; }

        double fieldInput;

        [DataMember()]
        public double FieldInput
        {
            get { return fieldInput; }
            set
            {
                fieldInput = value;
                OnPropertyChanged("FieldInput");
            }
        }

        double fieldValue;

        [DataMember()]
        public double FieldValue
        {
            get
            {
                return fieldValue;
            }
            set
            {
                fieldValue = value;
                OnPropertyChanged("FieldValue");
            }
        }

        int fieldColMap;

        [DataMember()]
        public int FieldColMap
        {
            get { return fieldColMap; }
            set
            {
                fieldColMap = value;
                OnPropertyChanged("FieldColMap");
            }
        }

        bool isHidden;

        public bool IsHidden
        {
            get
            {
                return isHidden;
            }

            set
            {
                isHidden = value;
                OnPropertyChanged("IsHidden");
            }
        }

        /// <summary>
        /// IsHidden and IsEnabled have no DataMember. Because DataContract deserialization runs no
        /// initializers, a deserialized instance reads IsEnabled as false, even though instances
        /// created with new start as true.
        /// </summary>
        bool isEnabled = true;

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
    }
}
