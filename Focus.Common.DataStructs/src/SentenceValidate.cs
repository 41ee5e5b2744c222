namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Makes free text safe to stand inside a quoted T-SQL string.
    /// </summary>
    public static class SentenceValidate
    {
        /// <summary>
        /// The text with each single quote doubled; null gives an empty string.
        /// </summary>
        public static string GetValidatedString(string strText)
        {
            if (strText == null)
                return string.Empty;
            return strText.Replace("'", "''");
        }
    }
}
