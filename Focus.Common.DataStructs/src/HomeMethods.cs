namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Method codes of the home service (ServiceType.Home): element 0 of the Input's parameters.
    /// </summary>
    public enum HomeMethods
    {
        GetDashBoardItemsList
    }
}
