namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The printing preferences (PreferenceCategories.Print) 028's copy-document screen reads:
    /// whether the document list loads its data when it opens. No source gives the ids: numbered
    /// from 0.
    /// </summary>
    public enum PreferenceCategoriesPrint
    {
        PreLoadDocumentDatainDocumentList,
    }
}
