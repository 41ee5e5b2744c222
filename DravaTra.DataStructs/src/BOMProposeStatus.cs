namespace DravaTra.DataStructs
{
    /// <summary>
    /// A BOM variant's stored iAuthStatus: approved is 1, as the re-link after a rejection tests it.
    /// </summary>
    public enum BOMProposeStatus
    {
        Approved = 1
    }
}
