/*
 * Describes how to call one external module: the class and function to run, its name and type, the
 * event and calling order that trigger it, where it is available, and whether it runs on the
 * server.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// An external module attached to a master or one of its fields (cCore_ExternalModule).
    /// </summary>
    [Serializable, DataContract]
    public class ExternalModules
    {
        [DataMember]
        public byte AvailableIn { get; set; }

        [DataMember]
        public string ButtonCaption { get; set; }

        [DataMember]
        public byte CallingOrder { get; set; }

        [DataMember]
        public string ClassName { get; set; }

        /// <summary>
        /// Enum property named after its type; its values serialize by name, so renaming enum
        /// members changes the contract.
        /// </summary>
        [DataMember]
        public ExModType ExModType { get; set; }

        [DataMember]
        public bool ExecuteOnServer { get; set; }

        [DataMember]
        public string FunctionName { get; set; }

        [DataMember]
        public string ModuleName { get; set; }

        [DataMember]
        public byte ModuleType { get; set; }

        [DataMember]
        public int OnEvent { get; set; }
    }
}
