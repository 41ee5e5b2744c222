namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The line-wise allocation grid's carton column (010's wndAssignedUsersNew): the field slot
    /// that shows the carton or the product name (CartonWisePack) and the carton column hidden
    /// outside carton mode (sCarton). No source gives the positions.
    /// </summary>
    public enum CartonWisePack
    {
        sCarton = 1,
        CartonWisePack = 1
    }
}
