/*
 * Gathers what a form screen is built from into one object: the FormDetail, its list data and tree
 * customizations, and an error message. FormName and FormTypeId sit here beside the members of the
 * same names inside Form, and nothing in this type keeps the copies equal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormScreenStructure
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public FormDetail Form { get; set; }

        [DataMember]
        public FormListData FormListData { get; set; }

        [DataMember]
        public string FormName { get; set; }

        [DataMember]
        public TreeCustomization[] FormTreeCustomization { get; set; }

        [DataMember]
        public int FormTypeId { get; set; }

        [DataMember]
        public int FormViewId { get; set; }

        [DataMember]
        public string Module { get; set; }
    }
}
