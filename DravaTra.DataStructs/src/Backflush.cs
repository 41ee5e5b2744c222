/*
 * Declares an empty public class with no attributes or members.
 */
namespace DravaTra.DataStructs
{
    public class Backflush
    {
        #region Construction
        #endregion
    }
}
