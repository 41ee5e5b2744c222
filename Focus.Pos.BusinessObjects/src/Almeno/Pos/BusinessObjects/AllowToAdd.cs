/*
 * Byte-backed yes/no flag; Yes holds zero, so it is the default.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum AllowToAdd : byte
    {
        Yes,
        No
    }
}
