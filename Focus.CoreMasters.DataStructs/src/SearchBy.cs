/*
 * Search field choice; ProductName aliases Name, so both equal zero.
 */
namespace Focus.CoreMasters.DataStructs
{
    public enum SearchBy
    {
        Name,
        Code,
        ProductName = Name,
    }
}
