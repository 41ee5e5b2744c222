namespace Focus.Transactions.UI
{
    /// <summary>
    /// FormulaBehaviour: a body field's formula that is computed again when the row's master
    /// changes. No source gives the number: numbered past Transaction.ScreenProperties.BehaviourType's.
    /// </summary>
    public enum FormulaBehaviour
    {
        ReComputeWithMaster = 8,
    }
}
