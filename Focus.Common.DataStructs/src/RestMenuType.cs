namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The kind of a restaurant menu entry (RestMenu.Type): a category, under which the items
    /// sit. No source gives the number; numbered from 1 (the printer configuration's empty entry
    /// has type -1).
    /// </summary>
    public enum RestMenuType
    {
        Category = 1
    }
}
