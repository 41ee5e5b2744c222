using System.IO;
using Ionic.Zip;

namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// Password-protected zip archives of exported settings: the template import packs a settings
    /// file into one (TemplateCompany), the settings import unpacks one (ExportSettings).
    /// </summary>
    public class ZipHelper
    {
        /// <summary>
        /// Packs strSource into the archive strZipFile (replaced when it exists): a file as it is,
        /// a folder as its files matching strPattern (and those of its subfolders when
        /// bRecursive), each under its path inside the folder. False when nothing could be packed.
        /// </summary>
        public bool AddFilesToZip(string strZipFile, string strSource, string strPattern, bool bRecursive, string strPassword)
        {
            try
            {
                using (ZipFile objZip = new ZipFile())
                {
                    objZip.Password = strPassword;
                    if (Directory.Exists(strSource))
                    {
                        foreach (string strFile in Directory.GetFiles(strSource, strPattern, bRecursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                        {
                            string strFolder = Path.GetDirectoryName(strFile).Substring(strSource.TrimEnd('\\', '/').Length).TrimStart('\\', '/');
                            objZip.AddFile(strFile, strFolder);
                        }
                    }
                    else
                    {
                        objZip.AddFile(strSource, string.Empty);
                    }
                    if (objZip.Count == 0)
                        return false;
                    if (File.Exists(strZipFile))
                        File.Delete(strZipFile);
                    objZip.Save(strZipFile);
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unpacks the archive strZipFile into the folder strFolder (created when missing;
        /// existing files are overwritten). False when the archive can't be read or the password
        /// is wrong.
        /// </summary>
        public bool ExtractFilesFromZip(string strZipFile, string strFolder, string strPassword)
        {
            try
            {
                Directory.CreateDirectory(strFolder);
                using (ZipFile objZip = ZipFile.Read(strZipFile))
                {
                    foreach (ZipEntry objEntry in objZip)
                        objEntry.ExtractWithPassword(strFolder, ExtractExistingFileAction.OverwriteSilently, strPassword);
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
