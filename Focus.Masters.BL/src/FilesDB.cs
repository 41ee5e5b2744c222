namespace Focus.Masters.BL
{
    /// <summary>
    /// The store of a master's attached files (Mongo or Google Drive, by the company's settings);
    /// MasterGeneration keeps one. No piece reads a member of it yet.
    /// </summary>
    public class FilesDB
    {
    }
}
