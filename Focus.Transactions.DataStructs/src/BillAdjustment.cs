namespace Focus.Transactions.DataStructs
{
    public partial class BillAdjustment
    {
        /// <summary>
        /// The reference type of an adjustment row, as iRefType stores it (0 new reference,
        /// 2 against a reference).
        /// </summary>
        public enum AdjType
        {
            New = 0,
            Agst = 2
        }

        /// <summary>
        /// The kind of reference an adjusted bill is (on account, on advance account): the
        /// voucher entry takes the adjusted amount back when one is.
        /// </summary>
        public Focus.Common.DataStructs.ReferenceDetailsKind iKind { get; set; }
    }
}
