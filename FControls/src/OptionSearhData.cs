namespace FControls
{
    /// <summary>
    /// One row of an option search: the master's id, name, code and alias.
    /// </summary>
    public class OptionSearhData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Alias { get; set; }
    }
}
