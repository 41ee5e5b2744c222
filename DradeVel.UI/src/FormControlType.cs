namespace DradeVel.UI
{
    /// <summary>
    /// The header flag BL_General.getFieldId takes for the header's look-up fields (the state and place of supply: 1, as ClsDradeVel's other reads of StateName pass it).
    /// </summary>
    public enum FormControlType
    {
        Search = 1
    }
}
