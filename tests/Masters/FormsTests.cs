using System.Reflection;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// The form entry (Forms): the list search's condition (GetSearchData: each searched field
    /// compared as the search condition says, sName on the form's view, the other fields by
    /// name, joined with "or"), and the record save's validation before any write (no form
    /// named: -1 with the reason; no SQL Server runs here).
    /// </summary>
    public class FormsTests
    {
        private static string Filter(string[] arrFields, string strText, Searchcondition eCondition)
        {
            MethodInfo objMethod = typeof(Forms).GetMethod("RetrunFilterQuery", BindingFlags.NonPublic | BindingFlags.Instance);
            return (string)objMethod.Invoke(new Forms(1), new object[] { arrFields, strText, (int)eCondition, "sCrm_Lead", "vsCrm_Lead", false, 1, 1, 1 });
        }

        [Fact]
        public void SearchComparesEachFieldAsTheConditionSays()
        {
            Assert.Equal("LOWER(vsCrm_Lead.sName) Like LOWER(N'ab%')  or LOWER([sCity]) Like LOWER(N'ab%') ",
                Filter(new[] { "sName", "sCity" }, "ab", Searchcondition.StartsWith));
            Assert.Equal("LOWER([sCity])=LOWER( N'ab')", Filter(new[] { "sCity" }, "ab", Searchcondition.Equalsto));
            Assert.Equal("LOWER([sCity]) Like LOWER(N'%ab%') ", Filter(new[] { "sCity" }, "ab", (Searchcondition)9));
        }

        [Fact]
        public void SearchFieldNameIsQuotedAsOneColumn()
        {
            Assert.Equal("LOWER([sCode]]) or (1=1])=LOWER( N'ab')", Filter(new[] { "sCode]) or (1=1" }, "ab", Searchcondition.Equalsto));
        }

        [Fact]
        public void SaveRejectsARecordWithoutFormTypeOrName()
        {
            string strError = string.Empty;
            FormAPI objRecord = new FormAPI { FormTypeId = 0, FormName = "", ModuleName = "", Name = "Visit 1" };
            Assert.Equal(-1, new Forms(1).SaveForm(objRecord, ref strError, 1));
            Assert.Equal("Form Type Id or Form Name is Mandatory", strError);
        }
    }
}
