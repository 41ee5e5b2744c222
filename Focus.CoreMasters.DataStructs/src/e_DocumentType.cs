namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The authorization type of price books (mCore_Authorization_0.iAuthorizationType): 3, as
    /// AuthorizationTypes.PriceBookAuth; the document id is the book (0 buying, 1 selling).
    /// </summary>
    public enum e_DocumentType
    {
        PriceBook = 3
    }
}
