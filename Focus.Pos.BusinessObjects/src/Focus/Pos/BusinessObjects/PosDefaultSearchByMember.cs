/*
 * Default member search field, starting at Code=1, so Name is 2 and Phone 3; 0 has no name.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum PosDefaultSearchByMember
    {
        Code=1,
        Name,
        Phone
    }
}
