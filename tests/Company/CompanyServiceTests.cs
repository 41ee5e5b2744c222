using System.Data;
using Focus.Common.DataStructs;
using Focus.Company.BL;
using Focus.Company.DataStructs;
using Focus.Masters.Web;
using Xunit;

namespace Focus.Tests.Company
{
    public class CompanyServiceTests
    {
        // The login window lists the companies before there is a session (ServiceType.Master,
        // GetAllCompaniesList, the refresh flag): the masters service answers it, not as an
        // invalid session, with the list or the reason none could be read as the Message (here
        // no SQL Server answers the program's database).
        [Fact]
        public void LoginCompanyListIsAnsweredWithoutASession()
        {
            Output objOutput = (Output)Compression.DeConvert(new MasterServices().ServeRequest(
                Compression.Convert(new Input { Params = new object[] { CompanyMethods.GetAllCompaniesList, false } }), string.Empty));
            Assert.NotNull(objOutput);
            Assert.Equal(objOutput.ReturnData == null, objOutput.Message.Length > 0);
        }

        // The company window in edit mode asks the countries and currencies: both lists come
        // back through the service's packing as the window casts them.
        [Fact]
        public void CountryAndCurrencyListsComeBackAsTheCompanyWindowReadsThem()
        {
            Output objOutput = (Output)Compression.DeConvert(new MasterServices().ServeRequest(
                Compression.Convert(new Input { Params = new object[] { CompanyMethods.GetCountryCurrencyList, 72 } }), string.Empty));
            object[] arrLists = (object[])objOutput.ReturnData;
            Assert.Contains(((System.Collections.Generic.IList<CompanyPair>)arrLists[0]), p => p.Code == "IN" && p.CurrencyCode == "INR");
            Assert.Contains(((System.Collections.Generic.IList<CompanyPair>)arrLists[1]), p => p.Code == "INR");
        }

        // Each year of a company is a row whose id is its code's (as the login computes the id it
        // opens); a later year is a child of the company's first year, the first year is not.
        [Fact]
        public void LaterYearsAreListedUnderTheCompanysFirstYear()
        {
            DataTable dtYears = new DataTable();
            foreach (string strColumn in new[] { "sCompanyCode", "iYearId", "iAccountingDate", "sCompanyName", "iCalendarType" })
                dtYears.Columns.Add(strColumn);
            dtYears.Rows.Add("020", 0, 20240401, "Demo", 1);
            dtYears.Rows.Add("021", 1, 20250401, "Demo", 1);
            AllLanguagues[] arrLanguages = { new AllLanguagues { iLanguageId = 0, bDefault = true } };

            CompanyList[] arrList = Companies.ToCompanyList(dtYears, iCompanyId => arrLanguages);

            Assert.Equal(new[] { 72, 73 }, new[] { arrList[0].ChildCompanyId, arrList[1].ChildCompanyId });
            Assert.Equal(new[] { 0, 72 }, new[] { arrList[0].ParentCompanyId, arrList[1].ParentCompanyId });
            Assert.Equal(20250401, arrList[1].FiscalDate);
            Assert.Same(arrLanguages, arrList[1].arrAllLanguagues);
        }

        // The languages come by the name the windows look their caption up with, the default one
        // marked, with their culture.
        [Fact]
        public void CompanyLanguagesCarryNameCultureAndDefault()
        {
            DataTable dtLanguages = new DataTable();
            dtLanguages.Columns.Add("iLanguageId", typeof(int));
            dtLanguages.Columns.Add("bDefault", typeof(bool));
            dtLanguages.Rows.Add(0, false);
            dtLanguages.Rows.Add(1, true);

            AllLanguagues[] arrLanguages = Companies.ToLanguages(dtLanguages);

            Assert.Equal("Arabic", arrLanguages[1].sLanguageName);
            Assert.Equal("ar-SA", arrLanguages[1].sLanguageCulture);
            Assert.Equal(new[] { false, true }, new[] { arrLanguages[0].bDefault, arrLanguages[1].bDefault });
        }
    }
}
