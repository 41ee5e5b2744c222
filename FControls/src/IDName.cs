namespace FControls
{
    /// <summary>
    /// An id with its display name, as a combo box's item (DisplayMemberPath Name, SelectedValuePath
    /// ID) and as the hidden columns a links grid keeps by index.
    /// </summary>
    public class IDName
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
