// Record type of the Pronghorn socket server's cache (stand-in, see ProngHorn.cs).
namespace Focus.Pronghorn.BL
{
    /// <summary>
    /// A master of a tree as the groups-with-leaves query hands it out.
    /// </summary>
    public class GroupLeafRec
    {
        public int iMasterId { get; set; }

        public int iParentId { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        /// <summary>The account type of the master.</summary>
        public byte iTypeId { get; set; }
    }
}
