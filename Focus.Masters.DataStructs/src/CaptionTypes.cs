namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The link kind of a caption in cCore_MasterLanguage: a field's captions are kept under 2,
    /// as the field queries join them.
    /// </summary>
    public enum CaptionTypes
    {
        FormField = 2
    }
}
