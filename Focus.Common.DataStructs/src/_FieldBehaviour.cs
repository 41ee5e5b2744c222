/*
 * Hidden, ReadOnly and TabStop are 0, 1 and 2; these are not bit flags.
 */
namespace Focus.Common.DataStructs
{
    public enum _FieldBehaviour
    {
        Hidden,
        ReadOnly,
        TabStop
    }
}
