using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Who authorizes at a level (mCore_AuthorizationUserSelection): a user, role, designation or
    /// variable, with the limit up to which they may.
    /// </summary>
    [Serializable, DataContract]
    public class AuthorizationUserSelection
    {
        [DataMember]
        public int AuthorizationUserSelectionId { get; set; }
        [DataMember]
        public int AuthorizationDetailId { get; set; }
        /// <summary>
        /// 0 a user, 1 a role, 2 a designation, 3 a variable.
        /// </summary>
        [DataMember]
        public int UserSelectionFlagId { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public int RoleId { get; set; }
        [DataMember]
        public int DesignationId { get; set; }
        [DataMember]
        public string Variable { get; set; }
        [DataMember]
        public AdvanceFilterQuery[] LimitCondition { get; set; }
        [DataMember]
        public decimal LimitValue { get; set; }
        [DataMember]
        public byte LimitOn { get; set; }
        [DataMember]
        public byte FrequencyId { get; set; }
        [DataMember]
        public bool MarkDeleted { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string RoleName { get; set; }
    }
}
