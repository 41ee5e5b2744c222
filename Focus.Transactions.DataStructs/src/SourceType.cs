/*
 * Declares SourceType as an enum with no named members, so any value needs a cast.
 */
namespace Focus.Transactions.DataStructs
{
    public enum SourceType
    {

    }
}
