namespace DradeVel.DataStructs
{
    /// <summary>
    /// How an e-invoice record's e-way bill was made (iGenType): 1 on its own from the voucher (081's ChkGenType: 2 the IRN alone, 3 with the IRN).
    /// </summary>
    public enum EInvoiceGenerateType
    {
        AUTOGEN = 1
    }
}
