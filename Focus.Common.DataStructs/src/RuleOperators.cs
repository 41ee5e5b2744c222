namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The comparison of a rule condition (RuleCondition.OperatorId), numbered as the filter
    /// grid numbers its operators; FConvert.GetRuleOperator writes it into a formula.
    /// </summary>
    public enum RuleOperators
    {
        Equal = 0,
        NotEqual = 1,
        LessThan = 2,
        GreaterThan = 3,
        LessThanOrEqual = 4,
        GreaterThanOrEqual = 5
    }
}
