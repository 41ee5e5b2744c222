using Focus.Pos.BusinessObjects;

namespace Focus.Pos.UI.Schemes
{
    /// <summary>
    /// The schemes (offers) engine a voucher entry screen drives when its voucher type enables
    /// schemes: the implementation is the point of sale's; the screen holds it by this base.
    /// </summary>
    public abstract class SchemesErpImplAbstract
    {
        /// <summary>
        /// Forgets the scheme prompts already shown for the voucher (a new voucher starts).
        /// </summary>
        public abstract void ClearSchemeAppliedPrompts();

        /// <summary>
        /// Loads the schemes valid for the item category and party on the date.
        /// </summary>
        public abstract void GetValidSchemesData(int iItemCategory, int iParty, int iDate);

        /// <summary>
        /// Takes the schemes a saved voucher applied (for the tag, book and date it was saved with).
        /// </summary>
        public abstract void LoadTransSchemesApplied(CustTransSchemesApplied objApplied, int iTag, int iBook, int iDate);

        /// <summary>
        /// The schemes applied to the voucher, to be saved with it.
        /// </summary>
        public abstract CustTransSchemesApplied GetTransSchemesApplied(int iTransId);
    }
}
