namespace Focus.Common.DataStructs
{
    public enum ColumnAlignment
    {
        Left,
        Center,
        Right,
        // the name other screens give the same alignment
        RIGHT = Right,
        ALIGN_RIGHT = Right,
        ALIGN_CENTER = Center,
        Centre = Center,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        right = 6,
        // 028's bill adjustment's names (other names)
        AlignRight = Right,
        MiddleCenter = Center,
        // 015's GST preferences' name of the left alignment
        Near = Left,
        // 015's GSTR-1 report grid's name of its amounts' alignment
        Decimal = Right,
    }
}
