namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A master field's behaviour (cCore_MasterFields.iBehaviour): 0 plain, 2 standard narration
    /// as the extra-field save writes it; an auto-increment field (its value built from
    /// cCore_FieldIncrement parts) is taken as 1, no source gives it.
    /// </summary>
    public enum FieldBehaviour
    {
        Increment = 1
    }
}
