/*
 * Links a name and master id to a parent record through iPAId, the same key name ProvAsst uses.
 */
namespace TelbeDex
{
    public class ProvAsstProducts
    {
        public int iPId { get; set; }
        public int iMasterId { get; set; }
        public int iPAId { get; set; }
        public string sName { get; set; }
    }
}
