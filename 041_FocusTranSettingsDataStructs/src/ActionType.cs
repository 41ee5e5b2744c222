namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The actions of the settings audit log (iActionType); the source names none.
    /// </summary>
    public enum ActionType
    {
    }
}
