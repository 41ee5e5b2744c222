/*
 * Calls the private GetFieldValue and GetFieldName of Preference on a fresh instance through
 * reflection, and checks the text the audit log gives for stored values and field ids.
 */
using System.Reflection;
using Preference = Focus.TranSettings.BL.Preference;
using Focus.TranSettings.DataStructs;
using Xunit;

namespace Focus.Tests.TranSettings
{
    // How the settings audit log reads a stored preference value and field (no server needed).
    public class PreferenceAuditLogTests
    {
        private static string Call(string strMethod, PreferenceCategories eCategory, int iValue)
        {
            return (string)typeof(Preference).GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Preference(), new object[] { eCategory, iValue });
        }

        [Fact]
        public void ValuesReadAsCheckStatesOrNumbersAndUnmappedFieldsByTheirId()
        {
            // The values -1, 1 and 0 read as the check states Blank, Checked and Uncheck, while
            // any other number, such as 7, comes back as its digits.
            Assert.Equal("Blank", Call("GetFieldValue", PreferenceCategories.Tags, -1));
            Assert.Equal("Checked", Call("GetFieldValue", PreferenceCategories.Tags, 1));
            Assert.Equal("Uncheck", Call("GetFieldValue", PreferenceCategories.Tags, 0));
            Assert.Equal("7", Call("GetFieldValue", PreferenceCategories.Tags, 7));
            // An id with no name under DisplayDate comes back as its number.
            Assert.Equal("12", Call("GetFieldName", PreferenceCategories.DisplayDate, 12));
        }
    }
}
