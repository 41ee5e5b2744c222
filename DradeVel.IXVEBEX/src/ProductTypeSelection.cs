namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The iProductType a product created by the import gets. No source gives the number
    /// (1 is a service): numbered in order.
    /// </summary>
    public enum ProductTypeSelection
    {
        Product
    }
}
