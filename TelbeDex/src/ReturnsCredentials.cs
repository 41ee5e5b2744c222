/*
 * Holds a tag master id with a user name, GSTIN and enable status; the status is a string, not a
 * bool.
 */
namespace TelbeDex
{
    public partial class ReturnsCredentials
    {
        public int iTagMasterId { get; set; }
        public string sGSTUserName { get; set; }
        public string sGSTIN { get; set; }
        public string sGSTEnableStatus { get; set; }
    }
}
