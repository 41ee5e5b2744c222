using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// An external module hooked to an event, button or menu (cCore_ExternalModule): the assembly, class and function it runs and when.
    /// </summary>
    [Serializable, DataContract]
    public class ExternalModules
    {
        [DataMember]
        public int OnEvent { get; set; }
        [DataMember]
        public string ButtonCaption { get; set; }
        [DataMember]
        public int ModuleType { get; set; }
        [DataMember]
        public string ModuleName { get; set; }
        [DataMember]
        public string ClassName { get; set; }
        [DataMember]
        public string FunctionName { get; set; }
        [DataMember]
        public int CallingOrder { get; set; }
        [DataMember]
        public int AvailableIn { get; set; }
        [DataMember]
        public int MenuGroupId { get; set; }
        [DataMember]
        public int MenuId { get; set; }
        [DataMember]
        public string MenuName { get; set; }
        /// <summary>
        /// Removed in the editor: its menu is dropped on save.
        /// </summary>
        [DataMember]
        public bool ToBeDeleted { get; set; }

        [DataMember]
        public bool ExecuteOnServer { get; set; }
    }
}
