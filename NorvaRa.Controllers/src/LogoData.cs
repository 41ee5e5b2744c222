namespace NorvaRa.Controllers
{
    /// <summary>
    /// The company logo that GSTController.DetailedViewAndLogoUpload's UpdateCompanyLogo sends to the REST API, as a
    /// base64 image.
    /// </summary>
    public class LogoData
    {
        public string CompanyLogo { get; set; }
    }
}
