/*
 * Application module kinds, explicitly numbered 0 to 3 from Retail.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum ModuleType
    {
        Retail = 0,
        Restaurant = 1,
        RetailNew = 2,
        RMSApp = 3
    }
}
