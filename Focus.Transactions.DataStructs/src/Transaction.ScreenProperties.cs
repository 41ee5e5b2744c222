namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// Transaction's piece: the kinds of screen fields the voucher entry screen computes.
    /// </summary>
    public partial class Transaction
    {
        public static class ScreenProperties
        {
            /// <summary>
            /// How a body screen field's formula behaves (FieldProperties.FormulaBehaviour): an
            /// amount, added to or taken from the gross (cascading on the fields before it), a
            /// revision of the rate, or a plain formula. No source gives the numbers: numbered in
            /// this order.
            /// </summary>
            public enum BehaviourType
            {
                Amount = 0,
                Addition = 1,
                AdditionCascading = 2,
                GrossAddition = 3,
                Deduction = 4,
                Revision = 5,
                RevisionCascading = 6,
                Formula = 7,
            }
        }
    }
}
