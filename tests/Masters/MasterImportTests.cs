/*
 * Runs the import's three private steps in order: masters, then tabs, then fields. The file holds
 * Lead and Contact, and the company holds the same two masters under other ids. Afterwards the
 * file's masters, tabs, tables and fields must carry the company's ids and keep the file's ids as
 * old ids where the model has them. Their links and increment types must move to the company's
 * ids.
 */
using System.Data.Common;
using System.Reflection;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Xunit;

namespace Focus.Tests.Masters
{
    /// <summary>
    /// The masters import onto a company that holds the imported masters already: their ids,
    /// tabs, fields, links and increment parts are taken over from the company's (no SQL is run).
    /// </summary>
    public class MasterImportTests
    {
        /// <summary>
        /// The field step takes the error before the company id, and the other two steps take it
        /// after. The error slot is read back after Invoke, where reflection leaves a by-ref
        /// argument's final value, and it must be empty.
        /// </summary>
        private static bool Step(MasterCustomization objMC, string strName, MasterImportExportData objData, Master[] arrExisting)
        {
            string strError = "";
            DbTransaction objTrans = null;
            object[] arrArgs = strName == "CreatingFieldsAfterSavingAllMaster"
                ? new object[] { objData, arrExisting, strError, 1, objTrans }
                : new object[] { objData, arrExisting, 1, strError, objTrans };
            bool bOk = (bool)typeof(MasterCustomization).GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objMC, arrArgs);
            Assert.Equal("", strName == "CreatingFieldsAfterSavingAllMaster" ? arrArgs[2] : arrArgs[3]);
            return bOk;
        }

        /// <summary>
        /// Builds a Lead whose ids all derive from the arguments. The view id is the type id times
        /// ten, and the table id is the tab id plus one. The three fields take consecutive ids: the
        /// second links Contact and holds an increment typed with the first field's id, and the
        /// third links back to the Lead itself.
        /// </summary>
        private static Master Lead(int iMasterTypeId, int iTabId, int iFieldId, int iContactId)
        {
            var objIncrement = new FieldIncrement { TypeID = iFieldId };
            var arrFields = new[]
            {
                new Fields { FieldName = "sCode", FieldId = iFieldId },
                new Fields { FieldName = "iContact", FieldId = iFieldId + 1, LinkMasterId = iContactId, FieldIncrement = new[] { objIncrement } },
                new Fields { FieldName = "iParentLead", FieldId = iFieldId + 2, LinkMasterId = iMasterTypeId }
            };
            return new Master { MasterName = "Lead", Module = "Crm", MasterTypeId = iMasterTypeId, ViewId = iMasterTypeId * 10,
                Tabs = new[] { new Tabs { TabName = "General", TabId = iTabId, Tables = new[] { new Tables { TableId = iTabId + 1, Fields = arrFields } } } } };
        }

        [Fact]
        public void ImportOntoExistingMastersTakesTheirIdsWithoutChainingTheLinks()
        {
            var objMC = new MasterCustomization();
            typeof(MasterCustomization).GetField("m_db", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objMC, new SqlDatabase("Data Source=127.0.0.1"));
            // file: Lead 5 links Contact 7 and itself; company: Lead is 7, Contact is 9
            var objContact = new Master { MasterName = "Contact", Module = "Crm", MasterTypeId = 7, Tabs = new Tabs[0] };
            var objData = new MasterImportExportData { Masters = new[] { Lead(5, 20, 100, 7), objContact } };
            var arrExisting = new[] { Lead(7, 40, 300, 9), new Master { MasterName = "Contact", Module = "Crm", MasterTypeId = 9, Tabs = new Tabs[0] } };

            Assert.True(Step(objMC, "CreateAllMasters", objData, arrExisting));
            Assert.True(Step(objMC, "CreateAllTabsOfMasters", objData, arrExisting));
            Assert.True(Step(objMC, "CreatingFieldsAfterSavingAllMaster", objData, arrExisting));

            Master objLead = objData.Masters[0];
            Assert.Equal(new[] { 7, 9 }, new[] { objLead.MasterTypeId, objContact.MasterTypeId });
            Assert.Equal(70, objLead.ViewId);
            Tabs objTab = objLead.Tabs[0];
            // The tab takes the company's 40, keeps the file's 20 as OldTabId, and its table
            // becomes 41.
            Assert.Equal(new[] { 40, 20, 41 }, new[] { objTab.TabId, objTab.OldTabId, objTab.Tables[0].TableId });
            Fields[] arrFields = objTab.Tables[0].Fields;
            Assert.Equal(new[] { 300, 301, 302 }, new[] { arrFields[0].FieldId, arrFields[1].FieldId, arrFields[2].FieldId });
            Assert.Equal(100, arrFields[0].OldFieldId);
            Assert.Equal(9, arrFields[1].LinkMasterId);
            // The file's self link 5 becomes 7, the company's Lead. Because 7 is also the file's
            // Contact id, remapping it again would turn it into 9. It must stay 7, while the real
            // Contact link 7 becomes 9. The increment's TypeID likewise moves from 100 to the
            // company's 300.
            Assert.Equal(7, arrFields[2].LinkMasterId);
            Assert.Equal(300, arrFields[1].FieldIncrement[0].TypeID);
        }
    }
}
