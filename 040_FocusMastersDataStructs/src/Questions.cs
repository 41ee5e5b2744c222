namespace Focus.Masters.DataStructs
{
    public class Questions
    {
    }
}
