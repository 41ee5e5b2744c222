/*
 * An external module attached to a form or a field. It holds the module's id, name and type, its
 * class and function names, a button caption, the OnEvent and AvailableIn codes, a flag for
 * running on the server, and its field mappings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FormsExternalModule
    {
        [DataMember]
        public byte AvailableIn { get; set; }

        [DataMember]
        public string ButtonCaption { get; set; }

        /// <summary>
        /// CallingOrder is a byte, so it ranges from 0 to 255.
        /// </summary>
        [DataMember]
        public byte CallingOrder { get; set; }

        [DataMember]
        public string ClassName { get; set; }

        [DataMember]
        public bool ExecuteOnServer { get; set; }

        [DataMember]
        public FormsExMapping[] FormsExMapping { get; set; }

        [DataMember]
        public string FunctionName { get; set; }

        [DataMember]
        public int ModuleId { get; set; }

        [DataMember]
        public string ModuleName { get; set; }

        [DataMember]
        public byte ModuleType { get; set; }

        [DataMember]
        public int OnEvent { get; set; }
    }
}
