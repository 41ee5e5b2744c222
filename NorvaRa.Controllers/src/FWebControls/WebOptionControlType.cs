/*
 * Lists three option control kinds as byte values, numbered explicitly from zero.
 */
namespace FWebControls
{
    /// <summary>
    /// The byte base type keeps each value in the range 0 to 255.
    /// </summary>
    public enum WebOptionControlType : byte
    {
        Masters = 0,
        Table_View = 1,
        Unit = 2
    }
}
