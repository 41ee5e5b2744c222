namespace FControls
{
    /// <summary>
    /// FStatusControl's piece for the callers that pass a message without details.
    /// </summary>
    public partial class FStatusControl
    {
        public void SetMessage(ImageType bImage, string strSummary)
        {
            SetMessage(bImage, strSummary, string.Empty);
        }
    }
}
