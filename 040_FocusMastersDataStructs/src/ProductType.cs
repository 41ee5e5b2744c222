namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A product's type (iProductType of mCore_Product): 1 is a service, as the queries that
    /// report "Service" for iProductType = 1 read it.
    /// </summary>
    public enum ProductType
    {
        Service = 1
    }
}
