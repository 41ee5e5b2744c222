using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// The API master save (MasterGeneration.SaveMaster): its validation before any write, which
    /// rejects a record that names no master type (-1 with the reason) and a master type whose
    /// definition can't be read (no SQL Server runs here), and reports both without throwing.
    /// </summary>
    public class MasterSaveTests
    {
        private static MasterAPI Record(int iMasterTypeId)
        {
            return new MasterAPI { MasterTypeId = iMasterTypeId, MasterName = "", ModuleName = "", Name = "Acme", Code = "AC01" };
        }

        [Fact]
        public void SaveRejectsARecordWithoutMasterTypeOrName()
        {
            string strError = string.Empty;
            Assert.Equal(-1, new MasterGeneration().SaveMaster(Record(0), ref strError, 72, 1));
            Assert.Equal("Master Type Id or Master Name is Mandatory", strError);
        }

        [Fact]
        public void SaveRejectsAMasterTypeWhoseDefinitionCantBeRead()
        {
            string strError = string.Empty;
            Assert.Equal(-1, new MasterGeneration().SaveMaster(Record(1), ref strError, 72, 1));
            Assert.NotEqual(string.Empty, strError);
        }
    }
}
