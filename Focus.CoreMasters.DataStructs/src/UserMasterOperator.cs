namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The operator of a master field's filter (FilterCriteria.OperatorID): none (equals), 0.
    /// </summary>
    public enum UserMasterOperator
    {
        NONE = 0
    }
}
