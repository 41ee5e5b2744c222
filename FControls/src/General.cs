namespace FControls
{
    /// <summary>
    /// trace error methods
    /// </summary>
    public static class General
    {
        /// <summary>
        /// Trace Error - reads the calling stack frame
        /// </summary>
        /// <param name="strError">string error</param>
        public static void TraceError(string strError)
        {
            System.Diagnostics.StackTrace stack = new System.Diagnostics.StackTrace(true);
            // The frame at index 1 is the caller of TraceError; it is read and then not used.
            System.Diagnostics.StackFrame firstFrame = stack.GetFrame(1);
        }
    }
}
