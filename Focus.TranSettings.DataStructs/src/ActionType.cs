namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The action of a settings audit entry (cCore_SettingAuditLog.iActionType, a byte; shown by
    /// name in the settings audit report). No source names its actions, so it holds no members.
    /// </summary>
    public enum ActionType : byte
    {
    }
}
