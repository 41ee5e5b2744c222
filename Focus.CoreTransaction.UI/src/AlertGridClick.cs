namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// An alert picked in the alerts list: the module and screen it opens, with the parameters
    /// (its own, or them with its purpose and id) the screen takes.
    /// </summary>
    public delegate void AlertGridClick(int iModule, int iScreenId, object oParam);
}
