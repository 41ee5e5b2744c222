/*
 * Covers the migration's conversion helpers. Old extra field types become field properties. Old
 * type numbers that link masters map to new master type ids through two private lookups set by
 * reflection. SplitDates lists the budget period start dates over a year from an accounting date.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Xunit;
using DisplayControl = Focus.TranSettings.DataStructs.DisplayControl;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// The company migration from the older program: its extra fields' types and controls, and
    /// the budget's period dates.
    /// </summary>
    public class MigrationTests
    {
        /// <summary>
        /// Converts a calendar date to the int form that the migration's date methods take and
        /// return.
        /// </summary>
        private static int D(int iYear, int iMonth, int iDay) { return Date.DateToInt(new DateTime(iYear, iMonth, iDay)); }

        [Fact]
        public void OldExtraFieldTypesBecomeFieldPropertiesWithTheirDefaults()
        {
            var objMigration = new Focus.Masters.BL.Migration();
            ExtraFieldProperties objText = objMigration.GetF8PropertiesFromF7(1, 1, 4, "");
            Assert.Equal(MasterDataType.FreeText, objText.MasterDataType);
            Assert.True(objText.Multiline && objText.Mandatory && !objText.ReadOnly);
            Assert.Equal("", objText.DefaultValue);

            // An empty default on a list field becomes "0", and its control is the combobox list.
            ExtraFieldProperties objList = objMigration.GetF8PropertiesFromF7(2, 4, 0, "");
            Assert.Equal(MasterDataType.ListOfValues, objList.MasterDataType);
            Assert.Equal((int)DisplayControl.ComboboxList, objList.DisplayControlId);
            Assert.Equal("0", objList.DefaultValue);

            Assert.Equal("0,None", objMigration.GetF8PropertiesFromF7(17, 2, 2, "").DefaultValue);
            Assert.True(objMigration.GetF8PropertiesFromF7(16, 0, 2, "Nar").StdNarration);
            // For type 7 the given default "3" is kept as given.
            ExtraFieldProperties objLink = objMigration.GetF8PropertiesFromF7(7, 0, 5, "3");
            Assert.Equal(MasterDataType.Gradation, objLink.MasterDataType);
            Assert.True(objLink.Unique);
            Assert.Equal("3", objLink.DefaultValue);
        }

        [Fact]
        public void MasterLinkTypesAfterTheSpecialTypesGoOnFromTheNextMaster()
        {
            // Types 5 to 15 link masters 0 to 10; 16 to 19 are special types; 20 links master 11.
            var objMigration = new Focus.Masters.BL.Migration();
            string[] arrNames = new string[12];
            var dicIds = new Dictionary<string, int>();
            for (int i = 0; i < arrNames.Length; i++) { arrNames[i] = "M" + i; dicIds.Add(arrNames[i], 100 + i); }
            // Names M0 to M11 sit at positions 0 to 11 and map to ids 100 to 111.
            typeof(Focus.Masters.BL.Migration).GetField("m_arrMasterNames", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objMigration, arrNames);
            typeof(Focus.Masters.BL.Migration).GetField("dicMasterNames", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objMigration, dicIds);
            // Type 15 is the eleventh link type, so it takes position 10 and id 110. Type 20 skips
            // the special types 16 to 19 and takes position 11, id 111.
            Assert.Equal(110, objMigration.GetF8MasterTypeIdByF7DataTypeId(15));
            Assert.Equal(111, objMigration.GetF8MasterTypeIdByF7DataTypeId(20));
        }

        [Fact]
        public void BudgetDatesRunFromTheAccountingDateToTheYearEnd()
        {
            var objMigration = new Focus.Masters.BL.Migration { m_objCalType = CalendarType.Gregorian };
            // With the "Weekly" argument the first date is the accounting date itself. The rest
            // are the first days of the following months, so index 11 is the first day of the
            // twelfth month.
            var lstMonths = objMigration.SplitDates("Weekly", D(2024, 4, 15), 1);
            Assert.True(lstMonths.Count >= 12);
            Assert.Equal(D(2024, 4, 15), lstMonths[0]);
            Assert.Equal(D(2024, 5, 1), lstMonths[1]);
            Assert.Equal(D(2025, 3, 1), lstMonths[11]);

            // 15 Apr 2024 is a Monday: weeks start on Wednesdays (3), the first on 17 Apr.
            var lstWeeks = objMigration.SplitDates("Monthly", D(2024, 4, 15), 3);
            // After the first week start, each one comes seven days on, so the 24th follows. The
            // list ends on the start date one year on, with the 9th, the last week start, six days
            // before it.
            Assert.Equal(new[] { D(2024, 4, 15), D(2024, 4, 17), D(2024, 4, 24) }, lstWeeks.GetRange(0, 3));
            Assert.Equal(D(2025, 4, 15), lstWeeks[lstWeeks.Count - 1]);
            Assert.Equal(D(2025, 4, 9), lstWeeks[lstWeeks.Count - 2]);
        }
    }
}
