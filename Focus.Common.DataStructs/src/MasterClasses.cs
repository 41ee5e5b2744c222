namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The master type id above which a voucher field's master is a tag (cost centre), as 008's PDC
    /// list picks its cost-centre fields; as the PDC discounting's tags are the masters past the
    /// account master (MasterTypes.Account).
    /// </summary>
    public enum MasterClasses
    {
        Group = MasterTypes.Account
    }
}
