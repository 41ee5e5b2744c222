namespace DradeVel.DataStructs
{
    /// <summary>
    /// Where a GST field mapping takes its value (iHBSFM): a body line field (3) or a footer field (4), as the queries of 016's triggers compare iHBSFM.
    /// </summary>
    public enum HeaderBodySettingsFieldMappings
    {
        BodyLineFields = 3,
        FooterFields = 4
    }
}
