namespace Focus.Masters.DataStructs
{
    public enum ProductType
    {

    }
}
