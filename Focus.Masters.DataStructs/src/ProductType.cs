namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A product's type (iProductType of mCore_Product): 1 is a service, as the queries that
    /// report "Service" for iProductType = 1 read it.
    /// </summary>
    public enum ProductType
    {
        Service = 1,
        // 016's DataImportExportW's names: services, and products-and-services, which no source
        // gives: numbered past the master import's list (service 1 … finished goods 4)
        Services = Service,
        ProAndSrv = 5
    }
}
