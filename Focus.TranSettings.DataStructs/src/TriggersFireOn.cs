/*
 * Declares no members, so its only ready value is the default, 0.
 */
namespace Focus.TranSettings.DataStructs
{
    public enum TriggersFireOn
    {
    }
}
