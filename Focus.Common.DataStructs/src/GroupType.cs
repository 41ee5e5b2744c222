namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Which rows of a master tree an option list shows: groups, plain masters or both, and for
    /// products how groups and attributes are merged. Both is the default (no narrowing).
    /// </summary>
    public enum GroupType
    {
        Both,
        Group,
        NonGroup,
        Attribute,
        OnlyAttributes,
        Mergered,
        AttributeVsGroups,
        TrackCollection
    }
}
