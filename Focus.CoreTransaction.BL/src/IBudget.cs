namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// Budget service; Budget implements it. No caller reaches a budget member through it, so it
    /// declares none.
    /// </summary>
    public interface IBudget
    {
    }
}
