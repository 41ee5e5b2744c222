using System;
using System.IO;
using System.IO.Compression;

namespace Focus.DataManagement.DataStructs
{
    /// <summary>
    /// Zip archives of backup files: one file packed into an archive, and an archive's entry
    /// unpacked into a writer. Failures come back in strErrMsg.
    /// </summary>
    public static class CBackupRestore
    {
        public static void CompressFile(string strZipPath, string strFileName, ref string strErrMsg)
        {
            try
            {
                using (ZipArchive objZip = new ZipArchive(new FileStream(strZipPath, FileMode.Create), ZipArchiveMode.Create))
                using (Stream objEntry = objZip.CreateEntry(Path.GetFileName(strFileName)).Open())
                using (FileStream objFile = File.OpenRead(strFileName))
                {
                    objFile.CopyTo(objEntry);
                }
            }
            catch (Exception ex)
            {
                strErrMsg = ex.Message;
            }
        }

        /// <summary>
        /// Writes the entry at iEntryIndex of the archive strZipFile to bWrite.
        /// </summary>
        public static void DecompressData(string strZipFile, BinaryWriter bWrite, int iEntryIndex, ref string strErrMsg)
        {
            try
            {
                using (ZipArchive objZip = ZipFile.OpenRead(strZipFile))
                using (Stream objEntry = objZip.Entries[iEntryIndex].Open())
                {
                    objEntry.CopyTo(bWrite.BaseStream);
                }
            }
            catch (Exception ex)
            {
                strErrMsg = ex.Message;
            }
        }
    }
}
