namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The image format a printed document's pages are saved in (the Display preference
    /// ImageFormat); a member's name is the file extension. No source gives the numbers.
    /// </summary>
    public enum ImageFormats : byte
    {
        png,
        jpg,
        bmp,
        tiff,
        gif
    }
}
