namespace DradeVel.DataStructs
{
    /// <summary>
    /// An account's type of taxpayer (its TypeofTaxpayers field) as 016's GSTR2AW.cs checks it. The
    /// field's list (015's preferences, 016's PreferenceVM: 0 Normal … 9 UIN Holder … 17) gives
    /// UINTypeId 9; it holds no individual, other taxpayer or TDS deductor, so those are numbered past
    /// it: no account of this program is one.
    /// </summary>
    public enum TaxPayers
    {
        UINTypeId = 9,
        Individual = 18,
        OtherTaxPayer = 19,
        TDSDeductor = 20
    }
}
