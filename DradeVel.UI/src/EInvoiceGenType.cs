namespace DradeVel.UI
{
    /// <summary>
    /// How an e-invoice record's e-way bill was made (iGenType): 1 on its own from the voucher, as ClsDradeVel.EWayBillGeneration compares it (081's ChkGenType: 2 the IRN alone, 3 with the IRN).
    /// </summary>
    public enum EInvoiceGenType
    {
        GENERATE = 1
    }
}
