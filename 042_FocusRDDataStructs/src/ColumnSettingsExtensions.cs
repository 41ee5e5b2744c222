using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Reads a layout column's packed settings (_Column.Miscelleneous, _Column.ColumnAlignment)
    /// as 003's column settings panel packs them.
    /// </summary>
    public static class ColumnSettingsExtensions
    {
        /// <summary>
        /// Whether the flag's bit is set in a column's Miscelleneous value.
        /// </summary>
        public static bool GetMiscValue(this int iMisc, MiscFields eField)
        {
            return (iMisc & (1 << (int)eField)) != 0;
        }

        /// <summary>
        /// The alignment index (bits 3-4 of the packed alignment: 0 left, 1 centre, 2 right).
        /// </summary>
        public static int GetAlignment(this int iAlignment)
        {
            return (iAlignment >> 3) & 0x3;
        }
    }
}
