/*
 * Ten column kinds, numbered implicitly by position from SingleLineText as 0 to Expand as 9.
 */
namespace Focus.Common.DataStructs
{
    public enum ColumnType
    {
        SingleLineText,
        Integer,
        Decimal,
        Boolean,
        DateTimePicker,
        NumberList,
        Color,
        Font,
        FontBar,
        Expand
    }
}
