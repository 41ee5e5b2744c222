namespace DravaTra.DataStructs
{
    /// <summary>
    /// The master type a combined BOM is built for: the product master
    /// (Focus.Common.DataStructs.MasterType.Product).
    /// </summary>
    public enum FormDocumentType
    {
        Product = Focus.Common.DataStructs.MasterType.Product
    }
}
