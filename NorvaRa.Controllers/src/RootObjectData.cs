namespace NorvaRa.Controllers
{
    /// <summary>
    /// The reply of the program's REST API (CoreMasters/SellerPriceBook, Company/CompanyLogo) the
    /// GST controllers log: its message.
    /// </summary>
    public class RootObjectData
    {
        public string message { get; set; }
    }
}
