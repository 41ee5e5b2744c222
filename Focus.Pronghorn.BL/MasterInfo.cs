// Part of the plain stand-in for the Pronghorn socket server's client: a cached master record.
namespace Focus.Pronghorn.BL
{
    /// <summary>
    /// A master record as the masters cache hands it out (for the unit master, its base unit).
    /// </summary>
    public class MasterInfo
    {
        public int iBaseUnit;
    }
}
