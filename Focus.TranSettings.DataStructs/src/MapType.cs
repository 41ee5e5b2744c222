/*
 * Neither member has an explicit number, so DirectMap is 0 and FixedMap is 1, and DirectMap is
 * also the default.
 */
namespace Focus.TranSettings.DataStructs
{
    public enum MapType
    {
        DirectMap,
        FixedMap
    }
}
