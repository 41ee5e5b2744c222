using System;
using System.Runtime.Serialization;

namespace Focus.Organization.DataStructs
{
    /// <summary>
    /// A location's registration with its organisation's server: the registration id, the
    /// server (binding, name, virtual directory) and the company there.
    /// </summary>
    [Serializable, DataContract]
    public class SyncOrgRegistration
    {
        [DataMember]
        public int OrgRegistrationId { get; set; }

        [DataMember]
        public string Binding { get; set; }

        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string VirtualDirectory { get; set; }

        [DataMember]
        public int CompanyId { get; set; }
    }
}
