namespace Focus.Masters.UI
{
    /// <summary>
    /// What a master window closed with: whether the master was saved.
    /// </summary>
    public class MasterWindowResult
    {
        public bool Saved { get; set; }
    }
}
