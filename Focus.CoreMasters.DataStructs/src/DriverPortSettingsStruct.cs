/*
 * Holds the port and counter settings for one driver as a WCF data contract. Each member is
 * serialized under its own property name, so renaming a property changes the contract.
 */
using Focus.Common.DataStructs;
using System;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
   [Serializable]
   [DataContract]
    public class DriverPortSettingsStruct
    {
       [DataMember]
       public int DriverPortId { get; set;}
       [DataMember]
       public int DrawerPortId { get; set;}
       [DataMember]
       public int PrinterPortId { get; set;}
       [DataMember]
       public int LineDisplayPortId { get; set; }
       [DataMember]
       public int WMachinePortId { get; set; }
       [DataMember]
       public int MachineTypeId { get; set; }
       [DataMember]
       public int CounterId { get; set; }
       /// <summary>
       /// CounterAlias is the only reference-typed member here and stays null unless it is
       /// assigned.
       /// </summary>
       [DataMember]
       public string CounterAlias { get; set; }
    }
}
