namespace DravaTra.DataStructs
{
    /// <summary>
    /// The alert module of MRP documents: the MRP module (Focus.Common.DataStructs.MenuTypes.MRP, 20).
    /// </summary>
    public enum NodeModules
    {
        CoreMRP = Focus.Common.DataStructs.MenuTypes.MRP
    }
}
