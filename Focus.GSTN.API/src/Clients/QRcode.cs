using System;
using System.Drawing;
using System.Drawing.Imaging;
using QRCoder;

namespace Focus.GSTN.API.Clients
{
    /// <summary>
    /// The QR code the printed e-way bill and e-invoice carry (the bill's number, GSTIN and date, or
    /// the signed QR text): written as a PNG file.
    /// </summary>
    public static class QRcode
    {
        /// <summary>
        /// Writes the QR code of sText to sPath, each module iPixelsPerModule pixels wide. Returns 1
        /// when the file was written, 0 when it could not be.
        /// </summary>
        public static int GenerateQRCode(string sText, string sPath, int iPixelsPerModule)
        {
            try
            {
                QRCodeGenerator qrGenerator = new QRCodeGenerator();
                using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(sText, QRCodeGenerator.ECCLevel.L))
                using (QRCode qrCode = new QRCode(qrCodeData))
                using (Bitmap bitMap = qrCode.GetGraphic(iPixelsPerModule))
                {
                    bitMap.Save(sPath, ImageFormat.Png);
                }
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The consolidated e-way bill's QR code (its number, transporter and date), written as
        /// GenerateQRCode writes a bill's.
        /// </summary>
        public static int GenerateConsolidateQRCode(string sText, string sPath, int iPixelsPerModule)
        {
            return GenerateQRCode(sText, sPath, iPixelsPerModule);
        }
    }
}
