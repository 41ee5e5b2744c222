// Replacement for BarcodeLib's Barcode (library not served here): Encode turns a text into bars of the chosen symbology and draws them; SaveImage writes the drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace BarcodeLib
{
    public class Barcode
    {
        // Pixels per module (the narrowest bar or space), height of the bars, and the empty
        // modules left and right of the symbol that a scanner needs to find its ends.
        private const int ModuleWidth = 2;
        private const int BarHeight = 80;
        private const int QuietZone = 10;

        private Image m_imgEncoded;

        public Image Encode(TYPE iType, string StringToEncode)
        {
            string sModules;
            switch (iType)
            {
                case TYPE.CODE128:
                    sModules = Code128.Encode(StringToEncode);
                    break;
                case TYPE.UCC12:
                    sModules = Upca.Encode(StringToEncode);
                    break;
                default:
                    throw new NotSupportedException("Symbology " + iType + " is not supported.");
            }
            m_imgEncoded = Draw(sModules);
            return m_imgEncoded;
        }

        public void SaveImage(Stream stream, SaveTypes FileType)
        {
            if (m_imgEncoded == null)
                throw new InvalidOperationException("Encode must be called before SaveImage.");
            m_imgEncoded.Save(stream, ImageFormat.Png);
        }

        // sModules holds one character per module: '1' a dark module, '0' a light one.
        private static Image Draw(string sModules)
        {
            Bitmap bmp = new Bitmap((sModules.Length + 2 * QuietZone) * ModuleWidth, BarHeight);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                for (int i = 0; i < sModules.Length; i++)
                {
                    if (sModules[i] == '1')
                        g.FillRectangle(Brushes.Black, (QuietZone + i) * ModuleWidth, 0, ModuleWidth, BarHeight);
                }
            }
            return bmp;
        }
    }
}
