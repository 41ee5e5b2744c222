/*
 * Product line state: None is 0 and Void is 1.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum ProductStatus
    {
        None,
        Void
    }
}
