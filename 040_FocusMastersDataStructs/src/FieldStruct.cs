namespace Focus.Masters.DataStructs
{
    public class FieldStruct
    {
    }
}
