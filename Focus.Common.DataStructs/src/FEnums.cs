namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The program's kinds the web GSTR-1 offline export (032's GSTController.GSTR1OfflineExport) records its JSON
    /// generation under (no source holds them): their values are those 032's GSTController.GSTR1BooksData
    /// passes in the same places of BL_General.SaveJsonGenerationTracking.
    /// </summary>
    public static class FEnums
    {
        /// <summary>The product's edition (the tracking's iEdition): the Lyte one 1, as .17 passes it.</summary>
        public enum FocusEdition
        {
            Focus = 0,
            ValreNix = 1
        }

        /// <summary>The program the JSON came from (the tracking's form, iFormtype): the web GST UI's GSTR-1 export 1, as .17 passes it.</summary>
        public enum FocusApplicationUI
        {
            Focus8GSTWUI = 1
        }
    }
}
