/*
 * AfterProduct, AfterQuantityUnit, AfterRfid and AfterQuantity are numbered 0 to 3 in order.
 */
namespace Focus.Common.DataStructs
{
    public enum _SectionFieldPrefs
    {
        AfterProduct,
        AfterQuantityUnit,
        AfterRfid,
        AfterQuantity
    }
}
