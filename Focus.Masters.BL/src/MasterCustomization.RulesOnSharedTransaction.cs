using System;
using System.Data.Common;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    public partial class MasterCustomization
    {
        /// <summary>
        /// The rule save (AddRules: cCore_Rules and their bodies through the rule procedures) on
        /// another class's database and transaction: the form customisation's rules are kept in
        /// the same tables. The caller commits or rolls back.
        /// </summary>
        internal bool AddRules(Database objDb, DbTransaction objTrans, Rules[] arrRules, int iLinkTypeId, ref string strErrorMsg, bool bIsFromImport, int iTypeId)
        {
            m_db = objDb;
            m_Trans = objTrans;
            return AddRules(arrRules, iLinkTypeId, ref strErrorMsg, bIsFromImport, iTypeId);
        }

        /// <summary>
        /// A rule deleted (DeleteRule's steps) on another class's database and transaction, which
        /// the caller commits or rolls back. 1 when deleted, 0 with strErrorMsg when not.
        /// </summary>
        internal int DeleteRule(Database objDb, DbTransaction objTrans, int iRuleId, ref string strErrorMsg)
        {
            m_db = objDb;
            m_Trans = objTrans;
            try
            {
                return DeleteRuleUnderTrans(iRuleId, ref strErrorMsg);
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return 0;
            }
        }
    }
}
