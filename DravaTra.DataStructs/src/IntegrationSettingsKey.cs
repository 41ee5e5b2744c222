namespace DravaTra.DataStructs
{
    /// <summary>
    /// Scheduling bits of tCore_Company_Details.iModulesImplemented: production orders scheduled by
    /// resource or by operation without level overlap. Not in the source: the bits after
    /// <see cref="CompanyDetails.MRP8"/>.
    /// </summary>
    public enum IntegrationSettingsKey
    {
        ResourceProdOrderSchedulingWithoutLevelOverlap = 0x80,
        OperationProdOrderSchedulingWithoutLevelOverlap = 0x100
    }
}
