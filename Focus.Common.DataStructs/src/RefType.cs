namespace Focus.Common.DataStructs
{
    public enum RefType
    {
        // 028's bill adjustment: the adjust-bills choice (its radio buttons' tags): 0 against
        // references, 1 advances
        NewReference = 0,
        Advance = 1
    }
}
