using System;
using System.Data;
using System.Data.Common;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Pronghorn.BL;

namespace Focus.Masters.BL
{
    /// <summary>
    /// Look-ups the masters, authorization, price book and budget classes share: a user's role,
    /// a master type's table and caption, and output parameters for the company's stored
    /// procedures.
    /// </summary>
    public class MasterCommon
    {
        private int m_iCompanyId;

        public MasterCommon()
        {
        }

        public MasterCommon(int iCompanyId)
        {
            m_iCompanyId = iCompanyId;
        }

        /// <summary>
        /// The ERP role of the user in the company's current year, 0 when the user has none.
        /// </summary>
        public int GetRoleId(int iUserId)
        {
            Database objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(m_iCompanyId);
            DbCommand dbCmd = objDb.GetSqlStringCommand(@"select isnull(iERPRole, 0) iERPRole from mSec_Users_Roles With (ReadUncommitted) 
                                            where iUserId = @iUserId and iYearId = @iYearId");
            objDb.AddInParameter(dbCmd, "@iUserId", DbType.Int32, iUserId);
            objDb.AddInParameter(dbCmd, "@iYearId", DbType.Int32, FConvert.GetYearId(m_iCompanyId));
            return Convert.ToInt32(objDb.ExecuteScalar(dbCmd));
        }

        /// <summary>
        /// The master type's main table (m&lt;Module&gt;_&lt;MasterName&gt;), from the Pronghorn cache
        /// when it holds the masters, else from cCore_MasterDef; empty when the type is unknown,
        /// with the error in strError when the look-up fails.
        /// </summary>
        public string GetMasterNameByMasterTypeId(int iMasterTypeId, int iCompanyId, ref string strError)
        {
            if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetSocketFlag(iCompanyId).MastersEnabled)
            {
                return ProngHorn.LoadMasterDefSocket(iMasterTypeId, iCompanyId).Table;
            }
            return GetMasterDefValue(@"Select 'm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId = @iMasterTypeId",
                iMasterTypeId, iCompanyId, ref strError);
        }

        /// <summary>
        /// The caption the master type is shown under (cCore_MasterLanguage, link type 0 = master
        /// definition); the lowest language id's caption when there are several.
        /// </summary>
        public string GetMasterCaptionByMasterTypeId(int iMasterTypeId, int iCompanyId, ref string strError)
        {
            return GetMasterDefValue(@"Select top 1 cCore_MasterLanguage.sCaption from cCore_MasterDef With (ReadUncommitted) 
                                        join cCore_MasterLanguage With (ReadUncommitted) on cCore_MasterLanguage.iLinkId = cCore_MasterDef.iMasterTypeId and iLinkTypeId = 0
                                        where cCore_MasterDef.iMasterTypeId = @iMasterTypeId order by cCore_MasterLanguage.iLanguageId",
                iMasterTypeId, iCompanyId, ref strError);
        }

        /// <summary>
        /// A parameter of the company's database kind, for stored procedures that hand back a
        /// value through it (ParameterDirection.Output or InputOutput).
        /// </summary>
        public DbParameter AddOutParameter(string strName, DbType dbType, object objValue, ParameterDirection direction)
        {
            Database objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(m_iCompanyId);
            DbParameter objParam = objDb.DbProviderFactory.CreateParameter();
            objParam.ParameterName = strName;
            objParam.DbType = dbType;
            objParam.Value = objValue;
            objParam.Direction = direction;
            // String outputs need a size; the procedures' messages fit in their nvarchar columns.
            if (dbType == DbType.String)
                objParam.Size = 500;
            return objParam;
        }

        private string GetMasterDefValue(string strQuery, int iMasterTypeId, int iCompanyId, ref string strError)
        {
            string strValue = "";
            try
            {
                Database objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                DbCommand dbCmd = objDb.GetSqlStringCommand(strQuery);
                objDb.AddInParameter(dbCmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                object objValue = objDb.ExecuteScalar(dbCmd);
                strValue = (objValue != DBNull.Value && objValue != null) ? Convert.ToString(objValue) : "";
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
            return strValue;
        }

        /// <summary>
        /// Rebuilds the price books' views (vCore_SellingPriceBook, vCore_BuyingPriceBook) after
        /// the price books' tag changed (the Tags preference What): each price book row with its
        /// book's name and state and the name of its tag (iTagId) in the tag master's table. The
        /// message is left in strError when it fails.
        /// </summary>
        public void CreatePriceBookView(int iCompanyId, ref string strError)
        {
            try
            {
                Database objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
                DbCommand dbCmd = objDb.GetSqlStringCommand(string.Format("select iValue from cCore_PreferenceVal{0} With (ReadUncommitted) where iCategory = @iCategory and iFieldId = @iFieldId", FConvert.GetSuffix(iCompanyId)));
                objDb.AddInParameter(dbCmd, "@iCategory", DbType.Int32, (int)Focus.TranSettings.DataStructs.PreferenceCategories.Tags);
                objDb.AddInParameter(dbCmd, "@iFieldId", DbType.Int32, (int)Focus.TranSettings.DataStructs.Tags.What);
                int iTagType = Convert.ToInt32(objDb.ExecuteScalar(dbCmd));
                string sTagTable = iTagType > 0 ? GetMasterNameByMasterTypeId(iTagType, iCompanyId, ref strError) : string.Empty;
                foreach (string sBook in new string[] { "Selling", "Buying" })
                {
                    string sView = string.Format("vCore_{0}PriceBook", sBook);
                    objDb.ExecuteNonQuery(CommandType.Text, string.Format("IF OBJECT_ID(N'{0}', N'V') IS NOT NULL DROP VIEW {0}", sView));
                    objDb.ExecuteNonQuery(CommandType.Text, string.Format(@"CREATE VIEW {0} AS SELECT d.*, h.sPriceBookName, h.bActive, {2} sTagName
                        FROM mCore_{1}PriceBookDetails d JOIN mCore_{1}PriceBookHeader h ON h.iPriceBookId = d.iPriceBookId {3}",
                        sView, sBook, string.IsNullOrEmpty(sTagTable) ? "''" : "t.sName",
                        string.IsNullOrEmpty(sTagTable) ? string.Empty : string.Format("LEFT JOIN {0} t ON t.iMasterId = d.iTagId", sTagTable)));
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }
    }
}
