namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The variables an information panel can show (iFieldVal); the source names none.
    /// </summary>
    public enum InfoPanelVariables
    {
    }
}
