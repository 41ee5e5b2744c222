using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The company's AI assistant setup (cCore_AISetUp): the agent and project it talks to, its
    /// access token and when that was issued, and the entities it is taught.
    /// </summary>
    [Serializable, DataContract]
    public class AISetUp
    {
        [DataMember]
        public int AISetUpId { get; set; }
        [DataMember]
        public string AccessToken { get; set; }
        [DataMember]
        public int NoOfResultsToDisplay { get; set; }
        [DataMember]
        public string AgentName { get; set; }
        [DataMember]
        public string ProjectId { get; set; }
        [DataMember]
        public long TokenCreatedDate { get; set; }
        [DataMember]
        public string ServiceAccountFileName { get; set; }
        [DataMember]
        public bool IsOverrideServerIP { get; set; }
        [DataMember]
        public string IPAddressFulfillment { get; set; }
        /// <summary>
        /// The assistant runs on a Rasa server: no token, agent or project is needed.
        /// </summary>
        [DataMember]
        public bool IsRasa { get; set; }
        [DataMember]
        public List<AISetUpEntity> AISetUpEntities { get; set; }
    }
}
