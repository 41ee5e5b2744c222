/*
 * Item entry mode: Barcode is one, Search two; zero matches neither.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum Mode
    {
        Barcode=1,
        Search=2
    }
}
