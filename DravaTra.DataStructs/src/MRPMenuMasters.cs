namespace DravaTra.DataStructs
{
    /// <summary>
    /// MRP menus whose rights the resource alerts read (with <see cref="Actions"/>): creating a
    /// production order, asset, labour and tool allocation, material and capacity availability.
    /// Their stored numbers are not in the source: numbered from 1 in the order the code names them.
    /// </summary>
    public enum MRPMenuMasters
    {
        CREATE_PRODUCTION_ORDER = 1,
        AssetDivision,
        MRPLABOUR,
        MRPTOOL,
        MRPMATERIALAVAILABILITY,
        MRPCAPACITYAVAILABILITY
    }
}
