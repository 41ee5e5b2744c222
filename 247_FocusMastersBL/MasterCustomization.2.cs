using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The sub-ledger master's import (030's Preference.4 enables the sub-ledger with it). It runs
    /// the masters import of MasterCustomization.12, so it is compiled once that piece is in.
    /// </summary>
    public partial class MasterCustomization
    {
        /// <summary>
        /// Imports the sub-ledger master (its definition in XMLFiles/SubLedger.xml beside the
        /// assembly) as the master import does.
        /// </summary>
        public bool ImportSubLedgerMaster(int iCompanyId, ref string strErrorMsg, bool bIsFromReindex)
        {
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                string strPath = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;
                strPath = Path.Combine(Path.GetDirectoryName(strPath), "XMLFiles", "SubLedger.xml");
                MasterImportExportData objData;
                using (StreamReader objReader = new StreamReader(strPath))
                {
                    objData = (MasterImportExportData)new XmlSerializer(typeof(MasterImportExportData)).Deserialize(objReader);
                }
                ImportComplateMasters(objData, 1, 0, 0, iCompanyId, 0, ref strErrorMsg, bIsFromReindex);
                return strErrorMsg.Length == 0;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
        }
    }
}
