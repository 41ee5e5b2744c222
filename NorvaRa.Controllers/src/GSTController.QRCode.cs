using System;
using System.Drawing;
using System.IO;
using System.Web.Mvc;
using QRCoder;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// The QR code of a text as a PNG data URI, for an img tag (piece EWayBillPrintAndJson's e-way bill print),
        /// drawn as GSTTriggersController's print draws its QR code.
        /// </summary>
        private string GenerateQRCODE(string sText)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                QRCodeData qrCodeData = new QRCodeGenerator().CreateQrCode(sText, QRCodeGenerator.ECCLevel.L);
                using (Bitmap bitMap = new QRCode(qrCodeData).GetGraphic(20))
                {
                    bitMap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                }
                return "data:image/png;base64," + Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
