namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The fields of the VAT return's layout (028's grdVATInput): ids 1–99 are the total-sales
    /// group, 101–150 the sales fields, 201–250 the purchase fields (the user's own texts take
    /// 151 and 251 on). Only the member the screen names; no source gives its number: the first
    /// of its group.
    /// </summary>
    public enum VATVariable
    {
        Sales = 1
    }
}
