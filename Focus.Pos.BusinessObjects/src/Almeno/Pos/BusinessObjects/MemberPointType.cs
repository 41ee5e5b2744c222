/*
 * Member point kinds Generic, Billwise and Productwise, numbered 0 to 2.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum MemberPointType
    {
        Generic = 0,
        Billwise = 1,
        Productwise = 2
    }
}
