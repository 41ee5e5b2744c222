namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The kind of an external module (cCore_ExternalModule.iExModType, stored as a byte; a null
    /// counts as 0). No source gives the numbers: the core/system modules are 0 (what a missing
    /// value reads as), the modules an added field carries 1, those of forms 2, updates 3; Both
    /// and ALL stand for all kinds.
    /// </summary>
    public enum ExModType : byte
    {
        Core = 0,
        None = 0,
        System = 0,
        EMT0 = 0,
        Extended = 1,
        EMT = 1,
        Forms = 2,
        ExModForm = 2,
        Update = 3,
        Both = 4,
        ALL = 4
    }
}
