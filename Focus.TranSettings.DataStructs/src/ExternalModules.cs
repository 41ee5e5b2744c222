using Focus.Common.DataStructs;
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
        public ExternalModules()
        {
        }

        /// <summary>
        /// The module of a record of the Pronghorn cache.
        /// </summary>
        public ExternalModules(ExternalModulesRec objRecord)
        {
            OnEvent = objRecord.OnEvent;
            ButtonCaption = objRecord.ButtonCaption;
            ModuleType = objRecord.ModuleType;
            ModuleName = objRecord.ModuleName;
            ClassName = objRecord.ClassName;
            FunctionName = objRecord.FunctionName;
            CallingOrder = objRecord.CallingOrder;
            AvailableIn = objRecord.AvailableIn;
            ExecuteOnServer = objRecord.ExecuteOnServer;
        }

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
