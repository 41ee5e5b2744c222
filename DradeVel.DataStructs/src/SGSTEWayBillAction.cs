namespace DradeVel.DataStructs
{
    /// <summary>
    /// The actions of the GST access point's e-invoice/e-way bill API, sent by name as the call's
    /// sAPIaction (CANEWB cancels an e-way bill, as the desktop's e-way bill popup sends it).
    /// </summary>
    public enum SGSTEWayBillAction
    {
        CANEWB
    }
}
