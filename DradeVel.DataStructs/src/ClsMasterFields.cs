/*
 * Describes master fields: ClsMasterFieldsCreation names a master type and tab caption and holds a
 * list of ClsMasterFields, each a field with caption, alias, data type, default, size, read-only
 * flag and display control.
 */
using System.Collections.Generic;

namespace DradeVel.DataStructs
{
    public class ClsMasterFieldsCreation
    {
        public int iMasterTypeId { get; set; } 
        public string sMasterName { get; set; }
        public string sTabCaption { get; set; }
        public List<ClsMasterFields> MasterFields { get; set; }
        
    }
    public class ClsMasterFields
    {
        public int iValue { get; set; }
        public int iFieldId { get; set; }
        public string sFieldCaption { get; set; }
        public string Alias { get; set; }
        public string sFieldName { get; set; }
        public int iDataTypeId { get; set; }
        public string sDefaultValue { get; set; }
        public int MaxSize { get; set; }
        public bool ReadOnly { get; set; }
        public int iMasterTypeId { get; set; }
        public int iDisplayControlId { get; set; }
        public string sMasterName { get; set; }
        /// <summary>
        /// The list is of this same type, so fields can nest to any depth; like every list in these
        /// classes it stays null until assigned.
        /// </summary>
        public List <ClsMasterFields> MasterFields { get; set; }

    }

}
