/*
 * Same properties as ClsMasterFields except the nested MasterFields list, so a MasterFlds entry
 * cannot hold child fields and a list of them is always one level deep.
 */
namespace DradeVel.DataStructs
{
    public class MasterFlds
    {
        //used for getting dropdowns
        public int iValue { get; set; }
        public int iFieldId { get; set; }
        public string sFieldCaption { get; set; }
        public string sFieldName { get; set; }
        public string Alias { get; set; }
        public int iDataTypeId { get; set; }
        public string sDefaultValue { get; set; }
        public int MaxSize { get; set; }
        public bool ReadOnly { get; set; }
        public int iMasterTypeId { get; set; }
        public int iDisplayControlId { get; set; }
        public string sMasterName { get; set; }
    }
}
