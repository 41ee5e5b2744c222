/*
 * Settings for exporting a form type: its id plus three yes/no flags, IsAutherization,
 * IsFormSetting and IsViews, which are all false unless set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormExport
    {
        [DataMember]
        public int FormTypeID { get; set; }

        [DataMember]
        public bool IsAutherization { get; set; }

        [DataMember]
        public bool IsFormSetting { get; set; }

        [DataMember]
        public bool IsViews { get; set; }
    }
}
