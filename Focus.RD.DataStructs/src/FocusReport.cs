namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The MRP documents whose next number is worked out from their own table.
    /// </summary>
    public enum FocusReport
    {
        Bom_Header,
        Rounting_Header,
        Productionorder,
        ProdOrder
    }
}
