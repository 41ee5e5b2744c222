using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The servers the program's services run on.
    /// </summary>
    [Serializable, DataContract]
    public class ServSetting
    {
        /// <summary>
        /// The server of the master services (company, masters, database maintenance, ...).
        /// </summary>
        [DataMember]
        public ServerDetails MasterServer { get; set; }

        /// <summary>
        /// The server of the organization (group synchronisation) service.
        /// </summary>
        [DataMember]
        public ServerDetails Organization { get; set; }
    }
}
