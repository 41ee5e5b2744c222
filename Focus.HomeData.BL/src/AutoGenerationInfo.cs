namespace Focus.HomeData.BL
{
    /// <summary>
    /// The automatic generation (of master codes) of a company: 006's inter-company mapping makes
    /// one for the company it creates masters in before saving them through MasterGeneration.
    /// </summary>
    public class AutoGenerationInfo
    {
        public AutoGenerationInfo(int iCompanyId)
        {
            CompanyId = iCompanyId;
        }

        public int CompanyId { get; private set; }
    }
}
