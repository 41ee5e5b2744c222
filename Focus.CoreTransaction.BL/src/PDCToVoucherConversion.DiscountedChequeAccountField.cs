using Focus.TranSettings.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class PDCToVoucherConversion
    {
        /// <summary>
        /// The PDC preferences' discounted-cheque account field (category PDC), as the cheque
        /// discounting reads it.
        /// </summary>
        private const int PDC_PDC_PDRDisAC = (int)PDC.PDRDisAC;
    }
}
