/*
 * Names one date display option, which as the only member equals the default value.
 */
namespace Focus.TranSettings.DataStructs
{
    public enum DisplayDatePrefs
    {
        DisplayExpDateMonthYear
    }
}
