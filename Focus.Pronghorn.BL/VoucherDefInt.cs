// Record type of the Pronghorn socket server's cache (stand-in, see ProngHorn.cs).
namespace Focus.Pronghorn.BL
{
    /// <summary>
    /// A voucher type's definition with its flag words, as the cache hands it out.
    /// </summary>
    public class VoucherDefInt : VoucherDef
    {

        public int iRateFormulaBehaviour { get; set; }

        public int iInvFlag { get; set; }

        public int iMiscFlag { get; set; }

        public byte iBatchPick { get; set; }

        public byte iReserveStock { get; set; }

        public byte iCurrencyPos { get; set; }

        public byte iDueDate { get; set; }

        public int iARAPBillAdj { get; set; }

        public byte iProdRateOpt { get; set; }

        public byte iRFID { get; set; }
    }
}
