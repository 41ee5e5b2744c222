namespace DradeVel.DataStructs
{
    /// <summary>
    /// A row of the GST report customization's pick list (BLGSTR1.GetCustomizeRptData: the
    /// price indexes): its id, name and whether it is ticked.
    /// </summary>
    public class ClsMappingDetails
    {
        public bool IsChecked { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
