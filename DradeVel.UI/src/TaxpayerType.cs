namespace DradeVel.UI
{
    /// <summary>
    /// An account's type of taxpayer (TypeofTaxpayers): 8 SEZ Unit, 14 SEZ Developer, as the masters' list numbers them.
    /// </summary>
    public enum TaxpayerType
    {
        SEZUNIT = 8,
        DEVELOPERS = 14
    }
}
