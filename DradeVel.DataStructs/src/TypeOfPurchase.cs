namespace DradeVel.DataStructs
{
    /// <summary>
    /// A purchase line's type of purchase (iTypeofPurchase), numbered as the GST screens list it
    /// (T1 0 … T4 3, the common credits 4 and 5, ineligible credit 6, as 016's BLGeneralW lists
    /// "Non Business(T1)" … "Ineligible Credit Section 17(5)"); a line with none given is taken as
    /// bought for taxable supply (stock), the default 3 the note windows write.
    /// </summary>
    public enum TypeOfPurchase
    {
        ForOtherthanBusiness = 0,
        ForExemptSupply = 1,
        ForCreditnotavailable = 2,
        ForTaxableSupply = 3,
        ForCommonCredit_NonBusiness = 4,
        ForCommonCredit_ExemptSupply = 5,
        ForIneligibleCredit_Sec175 = 6,
        Comments_for_Stock = ForTaxableSupply
    }
}
