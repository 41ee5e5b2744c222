namespace DradeVel.UI
{
    /// <summary>
    /// The master type of the accounts (the sundry books), as ClsDradeVel reads an account's address columns through BL_General.GetMasterTagFieldValue (038's MasterType.Account).
    /// </summary>
    public enum Book
    {
        Sundry = 1
    }
}
