/*
 * A plain holder for three integers: iId, iSeq and iVoucherId.
 */
namespace Focus.Masters.BL
{
    internal class CNodeIDSeq
    {
        public int iId;
        public int iSeq;
        public int iVoucherId;
    }
}
