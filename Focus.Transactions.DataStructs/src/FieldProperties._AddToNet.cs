namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// FieldProperties' piece: what AddToNet's values mean (0 the field is added to the net, 1 it is
    /// taken off, as the footer totals treat them).
    /// </summary>
    public partial class FieldProperties
    {
        public enum _AddToNet : byte
        {
            Addition = 0,
            Deduction = 1,
        }
    }
}
