using System.IO.Compression;

namespace DradeVel.UI
{
    /// <summary>
    /// Unpacks the downloaded GST patch (FWindow.FileDownload: GST8.zip into the GST8 folder).
    /// </summary>
    public static class UnZipper
    {
        public static void UnZipTo(string sZipFile, string sFolder)
        {
            ZipFile.ExtractToDirectory(sZipFile, sFolder);
        }
    }
}
