namespace Focus.Common.DataStructs
{
    public enum TransformType
    {

    }
}
