using System.IO;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.CoreMasters.DataStructs;
using Focus.Synchronization.DataStructs;
using Xunit;

namespace Focus.Tests.CoreMastersBL
{
    // A settings folder packed as the export packs it (its files written by SyncCommon, the folder
    // zipped with the password) is unpacked and imported part by part (no server needed for a
    // dashboards file that holds none): every part found imported gives code 1, and the archive
    // is gone.
    public class ExportSettingsTests
    {
        [Fact]
        public void PackedSettingsFolderIsUnpackedAndImported()
        {
            string strRoot = Path.Combine(Path.GetTempPath(), "ExportSettingsTests_" + Path.GetRandomFileName());
            string strFolder = Path.Combine(strRoot, "Set") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(strFolder);
            string strError = "";
            Assert.True(new SyncCommon().WriteToXML(new DashBoardDtls[0], strFolder + ExportSettingFiles.DashBoard, ref strError));
            string strZip = Path.Combine(strRoot, "Set.Zip");
            Assert.True(new ZipHelper().AddFilesToZip(strZip, strFolder, "*.*", true, "pwd"));
            Directory.Delete(strFolder, true);

            int iErrorNo = 0;
            Assert.True(new ExportSettings().ImportSettingsDataThroughSync(strZip, 0, "pwd", 0, 0, ref strError, ref iErrorNo, ExportSettingScreens.Others));
            Assert.Equal(1, iErrorNo);
            Assert.False(File.Exists(strZip));
            Directory.Delete(strRoot, true);
        }
    }
}
