namespace TelbeDex
{
    public partial class ReturnsCredentials
    {
        /// <summary>
        /// The tag master's name, as 015's GST preferences read it from the credentials grid.
        /// </summary>
        public string sTagMasterName { get; set; }
    }
}
