namespace DradeVel.UI
{
    /// <summary>
    /// An account's type of taxpayer (TypeofTaxpayers) as ClsDradeVel's e-invoice checks compare it: the values of the masters' TypeofTaxpayers list (0 Normal, 2 Casual, 8 SEZ Unit, 9 UIN Holder, 10 Exporter/Importer, 14 SEZ Developer), as the GST preferences set it.
    /// </summary>
    public enum TaxPayer_Consts
    {
        NormalTaxPayer = 0,
        CasualTaxpayer = 2,
        SEZUnit = 8,
        UIN = 9,
        Exporter_Importer = 10,
        SEZDeveloper = 14
    }
}
