namespace DradeVel.UI
{
    /// <summary>
    /// Values the GST screens share. ProdName is the caption of their message boxes, the name
    /// the other GST screens write out as their caption.
    /// </summary>
    public static class AppGlobal
    {
        public const string ProdName = "Focus8GST";
    }
}
