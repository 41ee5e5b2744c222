/*
 * Holds an id, a sequence number and a voucher id as public fields.
 */
namespace Focus.CoreMasters.BL
{
    class CNodeIDSeq
    {
        public int iId;
        public int iSeq;
        public int iVoucherId;
        public CNodeIDSeq()
        {

        }
    }
}
