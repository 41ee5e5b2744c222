/*
 * Default product lookup field: Name is 0 and Code is 1.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum PosDefaultSearchBy
    {
        Name,
        Code
    }
}
