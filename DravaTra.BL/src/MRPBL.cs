/*
 * Nested data holders with only auto-properties and no logic or validation, so the list properties
 * stay null until a caller assigns them.
 */
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.MRP.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
namespace DravaTra.BL
{
    public partial class MRPBL 
    {
        public class ScheduleNodes
        {
            public List<IdNamePair> lstPONodes { get; set; }
            public List<IdNamePair> lstFinishedProcess { get; set; }
            public List<IdNamePair> lstTobeScheduleProcess { get; set; }
        }
        public class WorkCenterAllotedQuantities
        {
            /// <summary>
            /// The quantity is a decimal, while the two ids below are a long and an int.
            /// </summary>
            public decimal dQuanitity { get; set; }
            public long iScheduleId { get; set; }
            public int iVarientId { get; set; }
        }
        
    }

}
