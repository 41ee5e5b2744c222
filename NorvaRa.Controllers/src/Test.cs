namespace NorvaRa.Controllers
{
    /// <summary>
    /// The REST API request GSTController.DetailedViewAndLogoUpload's UpdateCompanyLogo serialises:
    /// {"data":[{"CompanyLogo":"…"}]}.
    /// </summary>
    public class Test
    {
        public LogoData[] data { get; set; }
    }
}
