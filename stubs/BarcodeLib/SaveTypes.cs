// Replacement for BarcodeLib's SaveTypes (library not served here): the image formats Barcode.SaveImage writes.
namespace BarcodeLib
{
    public enum SaveTypes
    {
        PNG
    }
}
