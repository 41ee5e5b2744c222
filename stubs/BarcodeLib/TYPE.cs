// Replacement for BarcodeLib's TYPE (library not served here): the symbologies the callers ask Barcode.Encode for.
namespace BarcodeLib
{
    public enum TYPE
    {
        // Code 128: any ASCII text, code sets A, B and C chosen per run of characters.
        CODE128,
        // UPC-A: 11 digits and a check digit.
        UCC12
    }
}
