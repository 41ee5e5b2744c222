/*
 * Declares ActionType, an enum with no members; only its zero value exists.
 */
namespace Focus.Transactions.DataStructs
{
    public enum ActionType
    {

    }
}
