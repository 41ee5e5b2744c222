/*
 * Signed-byte credit sale modes; FIFO holds zero and is the default.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum CreditSaleType : sbyte
    {
        FIFO,
        Bill,
        MultipleBills
    }
}
