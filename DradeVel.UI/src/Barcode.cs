using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace DradeVel.UI
{
    /// <summary>
    /// The bar code (Code 128) of an e-way bill's number that its printed copy carries: written as a
    /// PNG file of the size the print layout draws it at.
    /// </summary>
    public static class Barcode
    {
        /// <summary>
        /// Writes sText's bar code, iWidth × iHeight pixels, to sPath. Returns 1 when the file was
        /// written, 0 when it could not be.
        /// </summary>
        public static int GenerateBarCode(string sText, string sPath, int iWidth, int iHeight)
        {
            try
            {
                BarcodeLib.Barcode objBarcode = new BarcodeLib.Barcode();
                using (Image imgBars = objBarcode.Encode(BarcodeLib.TYPE.CODE128, sText))
                using (Bitmap bmp = new Bitmap(iWidth, iHeight))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        // Nearest neighbour keeps the bars' edges sharp when they are scaled.
                        g.InterpolationMode = InterpolationMode.NearestNeighbor;
                        g.DrawImage(imgBars, 0, 0, iWidth, iHeight);
                    }
                    bmp.Save(sPath, ImageFormat.Png);
                }
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
