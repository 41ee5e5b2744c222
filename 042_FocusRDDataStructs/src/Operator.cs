namespace Focus.RD.DataStructs
{
    public enum Operator
    {
    }
}
