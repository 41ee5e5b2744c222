namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// Alert service of this part; Alert implements it and declares no members.
    /// </summary>
    public interface IAlert
    {
    }
}
