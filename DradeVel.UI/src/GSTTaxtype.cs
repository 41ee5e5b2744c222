namespace DradeVel.UI
{
    /// <summary>
    /// The return ClsDradeVel.EWayBillValidation validates products for; no source gives it: numbered in order (0, as GSTRValidateProduct's other callers pass).
    /// </summary>
    public enum GSTTaxtype
    {
        GSTR3B = 0
    }
}
