namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Which records of a master a field is shown for (Fields.IncludeGroups): none of the groups
    /// 0, all 2, as the WMS set-up's fields set it.
    /// </summary>
    public enum FieldGroupType : byte
    {
        None = 0,
        All = 2
    }
}
