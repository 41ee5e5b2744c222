namespace DradeVel.UI
{
    /// <summary>
    /// The bit of a voucher field's id that marks a body extra field (StaticResources' bit, as 013's preferences set it).
    /// </summary>
    public enum BRowExtraCols
    {
        Body = (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes
    }
}
