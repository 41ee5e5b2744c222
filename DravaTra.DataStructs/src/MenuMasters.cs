namespace DravaTra.DataStructs
{
    /// <summary>
    /// The production order menu whose rights the resource alerts read when an MRP module is on;
    /// not in the source: numbered on after <see cref="MRPMenuMasters"/>.
    /// </summary>
    public enum MenuMasters
    {
        PRODUCTION_ORDER = MRPMenuMasters.MRPCAPACITYAVAILABILITY + 1
    }
}
