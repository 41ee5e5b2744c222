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

        /// <summary>
        /// Shows a message with no image (a progress note).
        /// </summary>
        public void SetMessage(string strSummary)
        {
            SetMessage(ImageType.NoImage, strSummary, string.Empty);
        }

        /// <summary>
        /// Clears the message.
        /// </summary>
        public void SetMessage()
        {
            SetMessage(ImageType.NoImage, string.Empty, string.Empty);
        }
    }
}
