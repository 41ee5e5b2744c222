/*
 * Carries one configuration record for a POS external module as a serializable data contract, with
 * event, module type, class and function names, plus status, audit and sync values. It holds no
 * logic.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Every property is a DataMember and none sets Name, so all of them travel with
    /// DataContractSerializer under their property names. Renaming a property changes the
    /// serialized name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PosExternalModule
    {
        [DataMember]
        public short SerialNo { get; set; }
        [DataMember]
        public int MasterId { get; set; }
        /// <summary>
        /// OnEventEnum, OnEvent and OnEventId are three independent members, as are the three
        /// module type members below. Nothing in this class keeps them in step, so each has to be
        /// set on its own.
        /// </summary>
        [DataMember]
        public PosExternalOnEvent OnEventEnum { get; set; }        
        [DataMember]
        public string OnEvent { get; set; }
        [DataMember]
        public int OnEventId { get; set; }
        [DataMember]
        public PosExternalModuleType ModuleTypeEnum { get; set; }        
        [DataMember]
        public string ModuleType { get; set; }
        [DataMember]
        public int ModuleTypeId { get; set; }
        [DataMember]
        public string ModuleName { get; set; }
        [DataMember]
        public string ModuleNameFullPath { get; set; }
        [DataMember]
        public string ClassName { get; set; }
        [DataMember]
        public string FunctionName { get; set; }
        [DataMember]
        public string ShortcutName { get; set; }
        [DataMember]
        public Int16 Status { get; set; }
        [DataMember]
        public int CreatedBy { get; set; }
        [DataMember]
        public int ModifiedBy { get; set; }
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public int EditingLocationId { get; set; }
        [DataMember]
        public long SyncReceiveDate { get; set; }
        [DataMember]
        public int SourceId { get; set; }                    
    }
}
