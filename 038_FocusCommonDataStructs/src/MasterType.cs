namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Master types the screens ask master lists for (RDMethods.GetMasterScreens). The source
    /// gives no stored numbers; members are numbered in order.
    /// </summary>
    public enum MasterType
    {
        TVAT
    }
}
