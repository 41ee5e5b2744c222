#region USING DIRECTIVES
using Focus.Pos.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
#endregion
namespace Focus.Pos.BusinessObjects
{
    /// <summary>	
    /// Class to Store data related to Import/Export of EmployeeDiscountDefinition in POS
    /// </summary>
    [Serializable]
    [DataContract]
    public class EmployeeDiscountDefinitionImportExport : ImportExportBase
    {
        /// <summary>	
        /// EmployeeDiscountDefinition MasterData in string format
        /// </summary>
        [DataMember]
        public string MasterData { set; get; }

        /// <summary>	
        /// Stores EmployeeDiscountDefinition Data in List format
        /// </summary>
        [DataMember]
        public List<EmployeeDiscountDefinition> EmployeeDiscountDefinitionList { get; set; }
    }
}
