namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Flag bits of a voucher field id: the cheque fields (the missing entries keep the general
    /// voucher fields that carry it). No source gives the bit: a free one.
    /// </summary>
    public enum VCBIT
    {
        Cheque = 0x00040000
    }
}
