using System.Reflection;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// MasterGeneration's master fields, master list and id mapping when the company's database
    /// can't be opened (no SQL Server runs here), and the masters service handing the fields code
    /// to it: callers get an empty answer with the reason, never a throw (the price book import
    /// lists the mapping at once).
    /// </summary>
    public class MasterFieldsTests
    {
        [Fact]
        public void FieldsListAndIdsAnswerEmptyWithTheReasonWithoutTheDatabase()
        {
            string strError = string.Empty;
            Assert.Null(new MasterGeneration().GetMasterHeaderBodyFields(1, false, 72, ref strError));
            Assert.NotEqual(string.Empty, strError);

            strError = string.Empty;
            Assert.Empty(new MasterGeneration().GetAllMastersList(72, ref strError));
            Assert.NotEqual(string.Empty, strError);

            Assert.Empty(new MasterGeneration().GetNewMasterIds("<Masters><Master", 0, 72, false));
        }

        [Fact]
        public void MasterServiceHandsTheFieldsCodeToMasterGeneration()
        {
            MethodInfo objServe = typeof(Focus.Masters.Web.MasterServices).GetMethod("ServeMasters", BindingFlags.NonPublic | BindingFlags.Static);
            object objParam = objServe.Invoke(null, new object[] { new object[] { MastersMethods.GetMasterHeaderBodyFields, 1, false, 72 }, new Focus.Common.DataStructs.Session { CompanyId = 72 } });
            Output objOutput = (Output)Compression.DeConvert((Param)objParam);
            Assert.Null(objOutput.ReturnData);
            Assert.False((bool)objOutput.Status);
            Assert.NotEqual(string.Empty, objOutput.Message);
        }
    }
}
