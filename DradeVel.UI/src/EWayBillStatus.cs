namespace DradeVel.DataStructs
{
    /// <summary>
    /// An e-invoice record's e-way bill state (iEWayBillStatus): 1 made, 2 cancelled (081's IRNStatus).
    /// </summary>
    public enum EWayBillStatus
    {
        SUCCESS = 1,
        CANCEL = 2
    }
}
