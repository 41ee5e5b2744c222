// Record type of the Pronghorn socket server's cache (stand-in, see ProngHorn.cs).
namespace Focus.Pronghorn.BL
{
    public class VoucherDef
    {

        public string strRateFormula { get; set; }

        public string strQtyFormula { get; set; }

        public bool EnableQC { get; set; }

        public bool UpdateFA { get; set; }

        public bool AccInLine { get; set; }

        public bool InputExchRate { get; set; }

        public bool UpdateInvCanBeChanged { get; set; }

        public bool UpdateInv { get; set; }

        public bool LocalExch { get; set; }
    }
}
