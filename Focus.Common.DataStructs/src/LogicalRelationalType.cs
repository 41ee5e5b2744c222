namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The conjunction of an authorization rule's condition row (a byte): an auto authorization
    /// saves an "except" row that opens a bracket with field 0. No source gives the number.
    /// </summary>
    public enum LogicalRelationalType : byte
    {
        EXCEPT_AN_OPEN_BRACKET = 3
    }
}
