using Focus.Common.DataStructs;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// TransBody's piece: what the voucher entry screen keeps on a body row besides its posted
    /// data: the row's quantity (a footer row posting a price difference clears it), which total a
    /// total row stands for, the loaded document row it came from (LData: Head and Body) and the
    /// code text typed into the row (a look-up by code).
    /// </summary>
    public partial class TransBody
    {
        public decimal Quantity { get; set; }

        public _SubTotalType SubTotalType { get; set; }

        public LoadedData LData { get; set; }

        public string sCode { get; set; }
    }
}
