namespace DradeVel.DataStructs
{
    /// <summary>
    /// The rule set GSTRValidate.GSTRValidateProduct checks HSN codes by (its iAggregateTurnover
    /// argument): 6 is the e-way bill's, under which a company whose last year's turnover is above
    /// 5 crore needs 6-digit codes.
    /// </summary>
    public enum GstnValidationType
    {
        EWayBill = 6
    }
}
