/*
 * A screen type enum with one member, PriceBookReport, at zero.
 */
namespace Focus.CoreMasters.DataStructs
{
    public enum ScreenTypeId
    {
        PriceBookReport
    }
}
