/*
 * Declares two data-contract enums whose [Description] attributes carry descriptive text and whose
 * [EnumMember] attributes let DataContractSerializer write members by name. Both use explicit,
 * non-contiguous values, so code must not treat them as dense ranges.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Focus.MRP.DataStructs
{
    [Serializable]
    [DataContract]
    public enum MRPSettings
    {
        [Description("Test Definition")] 
        [EnumMember]
        TestDefinition = 0,
        
        [Description("Requisition")] 
        [EnumMember]
        Requisition = 1,

        [Description("Sample Check")] 
        [EnumMember]
        SampleCheck = 2,

        [Description("Modify TestResult")]
        [EnumMember]
        ModifyTestResult = 3,

        [Description("Total Check")] 
        [EnumMember]
        TotalCheck = 4,

        /// <summary>
        /// Values 5 through 9 have no member, so casting such an int gives an unnamed MRPSettings
        /// value.
        /// </summary>
        [Description("MRP Process")]
        [EnumMember]
        MRPProcess = 10,


        [Description("Planned Independent Order")]
        [EnumMember]
        PIO = 11,

        [Description("Bill Of Material")]
        [EnumMember]
        BillOfMaterial = 12,

        [Description("Purchase Planning")]
        [EnumMember]
        PurchasePlanning = 13
       
    }

    [Serializable]
    [DataContract]
    public enum OrderStatus
    {
        [Description("Not released")]
        [EnumMember]
        NotReleased = 0,

        /// <summary>
        /// No member has value 1 or 5, so casting those ints gives undefined OrderStatus values
        /// that DataContractSerializer refuses to serialize.
        /// </summary>
        [Description("Released")]
        [EnumMember]
        Released = 2, 

        [Description("Work in process")]
        [EnumMember]
        WIP = 3, 

        [Description("Finish")]
        [EnumMember]
        Finish = 4, 

        [Description("Closed")]
        [EnumMember]
        Closed = 6
    }
}
