namespace DradeVel.UI
{
    /// <summary>
    /// A row of the GSTR-2B screen's detail preview: isColor marks the row shown in salmon.
    /// </summary>
    public class CLPreview
    {
        public bool isColor { get; set; }
    }
}
