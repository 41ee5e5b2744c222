/*
 * One view of a form, with flags for default, visible and mobile use. UserOrRoleIds is an int
 * array kept next to the IsUserOrRole flag, and nothing in this type ties one to the other.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormViewDetails
    {
        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public bool Default { get; set; }

        [DataMember]
        public bool IsAvlblOnMobile { get; set; }

        [DataMember]
        public bool IsUserOrRole { get; set; }

        [DataMember]
        public bool IsVisible { get; set; }

        [DataMember]
        public int[] UserOrRoleIds { get; set; }

        [DataMember]
        public int ViewId { get; set; }
    }
}
