namespace DradeVel.BL
{
    /// <summary>
    /// The kind of a voucher type for the e-way bill, as BL_General.GetTypeOfVoucher returns it
    /// (1 sales, 2 purchase, 3 sales return, 4 purchase return, as the e-way bill screen names its
    /// cases). Sales and purchase returns ship from the company, purchases and sales returns
    /// (Delincment) to it.
    /// </summary>
    public enum Vouchertype
    {
        Sales = 1,
        Purchase = 2,
        Delincment = 3,
        PurchaseReturn = 4
    }
}
