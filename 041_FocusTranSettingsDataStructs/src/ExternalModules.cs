using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// An external module hooked to a program event: the function ClassName.FunctionName of the
    /// assembly ModuleName, run when the event OnEvent occurs (6: sign-in).
    /// </summary>
    [Serializable, DataContract]
    public class ExternalModules
    {
        [DataMember]
        public string ModuleName { get; set; }

        [DataMember]
        public string ClassName { get; set; }

        [DataMember]
        public string FunctionName { get; set; }

        [DataMember]
        public int OnEvent { get; set; }
    }
}
