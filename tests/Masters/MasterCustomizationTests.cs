/*
 * Calls the customisation's private point check with a data type, a band's lower and upper bound
 * as text, and an answer. It also calls the save and read methods on fresh instances that have no
 * reachable database. Each of those must return its failure value (false, 0 or an empty string)
 * and fill the error by ref instead of throwing.
 */
using System.Data;
using System.Data.Common;
using System.Reflection;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// The master customisation: a questionnaire answer's points (QualifyPointsCondition, which
    /// the rating of an account rests on), the field save's output parameters, and the
    /// extra-field, tab and rule saves when the company's database can't be opened (no SQL
    /// Server runs here).
    /// </summary>
    public class MasterCustomizationTests
    {
        /// <summary>
        /// The data type is passed as its int value, which is the form the private method takes.
        /// </summary>
        private static bool Qualifies(FDataType eType, string strFrom, string strTo, object objValue)
        {
            MethodInfo objMethod = typeof(MasterCustomization).GetMethod("QualifyPointsCondition", BindingFlags.NonPublic | BindingFlags.Instance);
            return (bool)objMethod.Invoke(new MasterCustomization(), new object[] { (int)eType, strFrom, strTo, objValue });
        }

        [Fact]
        public void AnswersScoreWhenInTheirBandOrEqualToTheValue()
        {
            // For numbers both ends of the band count: 5 is in 1 to 5, but 6 is not. Text and
            // Boolean answers use only the first bound and must equal it exactly, so "yes" misses
            // "Yes". A Date type gives false. So does a BigInteger band end that is not a whole
            // number, or a bound that does not parse.
            Assert.True(Qualifies(FDataType.Integer, "1", "5", 5));
            Assert.False(Qualifies(FDataType.Integer, "1", "5", 6));
            Assert.False(Qualifies(FDataType.BigInteger, "1.5", "9", 3));
            Assert.True(Qualifies(FDataType.SmallDecimal, "0.5", "1.5", 1.25m));
            Assert.True(Qualifies(FDataType.Text, "Yes", "", "Yes"));
            Assert.False(Qualifies(FDataType.Text, "Yes", "", "yes"));
            Assert.True(Qualifies(FDataType.Boolean, "True", "", true));
            Assert.False(Qualifies(FDataType.Date, "1", "9", 3));
            Assert.False(Qualifies(FDataType.Integer, "x", "5", 3));
        }

        [Fact]
        public void DecimalAnswersWithAFractionAreComparedAsWholeNumbers()
        {
            // A StrongDecimal answer given as text is brought to a whole number before the
            // comparison. "12.4" matches "12". "13.6" misses whether it is cut to 13 or rounded to
            // 14.
            Assert.True(Qualifies(FDataType.StrongDecimal, "12", "", "12.4"));
            Assert.False(Qualifies(FDataType.StrongDecimal, "12", "", "13.6"));
        }

        [Fact]
        public void FieldSaveSizesItsVariableOutputAndRuleSaveReportsFailureWithoutTheDatabase()
        {
            var objMC = new MasterCustomization();
            typeof(MasterCustomization).GetField("m_db", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objMC, new SqlDatabase("Data Source=127.0.0.1"));
            MethodInfo objOut = typeof(MasterCustomization).GetMethod("AddOutParameter", BindingFlags.NonPublic | BindingFlags.Instance);
            // The value passed is empty, yet the InputOutput string parameter comes back with Size
            // 100, so its size does not follow the value.
            var objParam = (DbParameter)objOut.Invoke(objMC, new object[] { "@sVariable", DbType.String, "", ParameterDirection.InputOutput });
            Assert.Equal(100, objParam.Size);

            string strError = string.Empty;
            // An empty rule list does not count as success here: the call still returns false with
            // the error set.
            Assert.False(new MasterCustomization().SaveRules(new Rules[0], 1, 72, 1, ref strError));
            Assert.NotEqual(string.Empty, strError);
        }

        [Fact]
        public void ExtraFieldAndTabSavesReportFailureWithoutTheDatabase()
        {
            string strError = string.Empty;
            var objField = new AddField { MasterTypeId = 1, TabId = 5, FieldsDetails = new Fields { FieldName = "GSTIN", FieldCaption = "GSTIN", MaxSize = 60 } };
            Assert.Equal(0, new MasterCustomization().SaveExtraField(objField, ref strError, 72));
            Assert.NotEqual(string.Empty, strError);

            strError = string.Empty;
            int iTabId = 0;
            // The tab id passed by ref as 0 must still be 0 after the failure.
            Assert.Equal(0, new MasterCustomization().SaveTab(0, 1, "GST", "GST", ref iTabId, 0, "", "", "", ref strError, 72));
            Assert.NotEqual(string.Empty, strError);
            Assert.Equal(0, iTabId);
        }

        [Fact]
        public void TemplateMessageIsEmptyWithTheErrorWithoutTheDatabase()
        {
            string strError = string.Empty;
            Assert.Equal(string.Empty, new MasterCustomization().GetTemplateMessage(3, new Focus.Common.DataStructs.HeaderGroup[0], 1, 72, ref strError));
            Assert.NotEqual(string.Empty, strError);
        }

        [Fact]
        public void AdministratorSignInIsRefusedWhenTheProgramsDatabaseCantBeReached()
        {
            string strError = string.Empty;
            Assert.False(new MasterCustomization().AdminAuthentication("admin", "focus", true, ref strError));
            Assert.NotEqual(string.Empty, strError);
        }
    }
}
