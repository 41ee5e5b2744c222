using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Masters as the voucher screens and imports ask for them: ids by name or code (created
    /// when asked), their name field, tree levels, pages of a master list or of a product's
    /// units, image fields, a master field's display value, alternate products, menus.
    /// A master type's table is named in cCore_MasterDef, its fields in cCore_MasterFields.
    /// </summary>
    public partial class Transactions
    {
        /// <summary>Rows a page of a master list holds.</summary>
        public const int MASTER_PAGE_SIZE = 50;

        private IdNamePair[] MasterIds(string[] arrKeys, string strTable, string strKeyColumn, bool bCreate, Database objDb)
        {
            List<IdNamePair> lstIds = new List<IdNamePair>();
            foreach (string strKey in arrKeys ?? new string[0])
            {
                int iId = ToInt(Scalar(objDb, null, "select isnull(min(iMasterId), 0) from " + strTable + " where " + strKeyColumn + " = @p0", strKey ?? ""));
                if (iId == 0 && bCreate && !string.IsNullOrEmpty(strKey))
                {
                    iId = ToInt(Scalar(objDb, null, "insert into " + strTable + " (sName, sCode) output inserted.iMasterId values (@p0, @p0)", strKey));
                }
                lstIds.Add(new IdNamePair(iId, strKey));
            }
            return lstIds.ToArray();
        }

        /// <summary>
        /// The ids of the masters named (ID the id, 0 when not found, Name the name), of the
        /// master type iType (accounts with bAccount); bCreateTag creates the ones not found.
        /// </summary>
        public IdNamePair[] GetMasterId(string[] arrMasters, int iType, bool bAccount, bool bCreateTag, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return MasterIds(arrMasters, bAccount ? "mCore_Account" : MasterTable(objDb, iType), "sName", bCreateTag, objDb);
        }

        /// <summary>The ids of the masters of the type (iMasterId) given by code; bCreateTag creates the ones not found.</summary>
        public IdNamePair[] GetSelectedMasterId(string[] arrMasterId, int iMasterId, int iTagType, bool bCreateTag, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return MasterIds(arrMasterId, MasterTable(objDb, iMasterId > 0 ? iMasterId : iTagType), "sCode", bCreateTag, objDb);
        }

        /// <summary>The field id of the master type's field of that column name (0 none).</summary>
        public int GetMasterNameFieldId(int iMasterTypeId, int iCompanyId, string sFieldName)
        {
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select isnull(min(iFieldId), 0) from cCore_MasterFields where iMasterTypeId = @p0 and sFieldName = @p1", iMasterTypeId, sFieldName ?? ""));
        }

        /// <summary>The deepest level of the master type's tree (its masters' iLevel in the tree), 0 flat.</summary>
        public byte GetMaxLevelOfMaster(int iMasterTypeId, int iTreeId, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            return (byte)Math.Min(255, ToInt(Scalar(objDb, null, "select isnull(max(iLevel), 0) from " + MasterTable(objDb, iMasterTypeId) + " where iTreeId = @p0", iTreeId)));
        }

        /// <summary>
        /// The ancestor of each master at the level asked for it (in order; ID the master, Name
        /// the ancestor's name, Tag its id), climbing the tree by iParentId.
        /// </summary>
        public IdNamePair[] GetLevelWiseMasters(int iMasterTypeId, int[] arrMasters, int[] arrLevels, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string strTable = MasterTable(objDb, iMasterTypeId);
            List<IdNamePair> lstResult = new List<IdNamePair>();
            for (int i = 0; i < (arrMasters ?? new int[0]).Length; i++)
            {
                int iLevel = arrLevels != null && i < arrLevels.Length ? arrLevels[i] : 0;
                int iId = arrMasters[i];
                DataTable dt = Table(objDb, null, "select iMasterId, sName, isnull(iParentId, 0) iParentId, isnull(iLevel, 0) iLevel from " + strTable + " where iMasterId = @p0", iId);
                while (dt.Rows.Count > 0 && ToInt(dt.Rows[0]["iLevel"]) > iLevel && ToInt(dt.Rows[0]["iParentId"]) > 0)
                {
                    dt = Table(objDb, null, "select iMasterId, sName, isnull(iParentId, 0) iParentId, isnull(iLevel, 0) iLevel from " + strTable + " where iMasterId = @p0", ToInt(dt.Rows[0]["iParentId"]));
                }
                lstResult.Add(dt.Rows.Count == 0 ? new IdNamePair(arrMasters[i], "", 0) : new IdNamePair(arrMasters[i], Convert.ToString(dt.Rows[0]["sName"]), ToInt(dt.Rows[0]["iMasterId"])));
            }
            return lstResult.ToArray();
        }

        /// <summary>
        /// One page of a master list as "id|name|code" lines, in name order: filtered by the group
        /// kind (groups, non-groups), the parent group, the search text (iSearchOn 0 name, 1 code)
        /// and the filter (a condition on the table's columns); iTotalPage the pages there are.
        /// arrDisplayFields gets the columns shown (name and code).
        /// </summary>
        public List<string> GetMastersData(int iMasterTypeId, GroupType iGroupType, string strFilter, short iPageNo, string strSearchString, string strMandatoryField, int iLoginId, int iCompanyId, ref short iTotalPage, ref OptionFlds[] arrDisplayFields, int iGroupId, bool bEditing, byte iSearchOn, int iLangId, int iAltLangId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            string strTable = MasterTable(objDb, iMasterTypeId);
            string strWhere = " where (@p0 = '' or " + (iSearchOn == 1 ? "sCode" : "sName") + " like @p0 + '%') and (@p1 = 0 or iParentId = @p1)" +
                (iGroupType == GroupType.Group ? " and bGroup = 1" : iGroupType == GroupType.NonGroup ? " and bGroup = 0" : "") + (string.IsNullOrWhiteSpace(strFilter) ? "" : " and (" + strFilter + ")");
            arrDisplayFields = new[] { new OptionFlds { Name = "sName", Display = "Name", Width = 200 }, new OptionFlds { Name = "sCode", Display = "Code", Width = 100 } };
            return MasterPage(objDb, "iMasterId", "sName", "sCode", strTable, strWhere, iPageNo, ref iTotalPage, strSearchString ?? "", iGroupId);
        }

        /// <summary>One page of any table's rows as "key|display" lines (see the master list above).</summary>
        public List<string> GetMastersData(string strTableName, string strPrimaryField, string strDisplayField, string strFilter, short iPageNo, string strSearchString, string strMandatoryFields, string strOrderBy, int iLoginId, int iCompanyId)
        {
            short iTotalPage = 0;
            string strWhere = " where (@p0 = '' or [" + strDisplayField.Replace("]", "") + "] like @p0 + '%')" + (string.IsNullOrWhiteSpace(strFilter) ? "" : " and (" + strFilter + ")");
            return MasterPage(DatabaseWrapper.GetDatabase(iCompanyId), "[" + strPrimaryField.Replace("]", "") + "]", "[" + strDisplayField.Replace("]", "") + "]", null, strTableName, strWhere, iPageNo, ref iTotalPage, strSearchString ?? "", 0);
        }

        private static List<string> MasterPage(Database objDb, string strKey, string strName, string strCode, string strTable, string strWhere, short iPageNo, ref short iTotalPage, params object[] arrValues)
        {
            int iCount = ToInt(Scalar(objDb, null, "select count(*) from " + strTable + strWhere, arrValues));
            iTotalPage = (short)((iCount + MASTER_PAGE_SIZE - 1) / MASTER_PAGE_SIZE);
            int iSkip = Math.Max(0, iPageNo - 1) * MASTER_PAGE_SIZE;
            DataTable dt = Table(objDb, null, "select " + strKey + ", " + strName + (strCode == null ? "" : ", " + strCode) + " from " + strTable + strWhere + " order by " + strName + " offset " + iSkip + " rows fetch next " + MASTER_PAGE_SIZE + " rows only", arrValues);
            return dt.Rows.Cast<DataRow>().Select(dr => string.Join("|", dr.ItemArray.Select(o => Convert.ToString(o)))).ToList();
        }

        /// <summary>
        /// The units a product can be entered in (its base unit and the units of its conversions,
        /// muCore_Product_Units), matching the search, as "id|name" lines of one page.
        /// </summary>
        public List<string> GetUnitsData(int iItemId, int iBaseUnitId, short iPageNo, string strSearchString, int iLoginId, int iCompanyId, ref OptionFlds[] arrDispFields, ref string strError)
        {
            try
            {
                short iTotalPage = 0;
                arrDispFields = new[] { new OptionFlds { Name = "sName", Display = "Unit", Width = 150 } };
                return MasterPage(DatabaseWrapper.GetDatabase(iCompanyId), "iMasterId", "sName", null, "mCore_Units", " where (@p0 = '' or sName like @p0 + '%') and (iMasterId = @p1 or iMasterId in (select iUnitId from muCore_Product_Units where iMasterId = @p2))",
                    iPageNo, ref iTotalPage, strSearchString ?? "", iBaseUnitId, iItemId);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return new List<string>();
            }
        }

        /// <summary>The image fields (data type image) of each master type: ID the type, Name the field's column, Tag its field id.</summary>
        public IdNamePair[] GetMasterImageFields(int[] arrMasterTypes, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            List<IdNamePair> lstFields = new List<IdNamePair>();
            foreach (int iType in arrMasterTypes ?? new int[0])
            {
                lstFields.AddRange(Table(objDb, null, "select sFieldName, iFieldId from cCore_MasterFields where iMasterTypeId = @p0 and iDataType = @p1", iType, (int)MasterDataType.Image).Rows.Cast<DataRow>()
                    .Select(dr => new IdNamePair(iType, Convert.ToString(dr[0]), ToInt(dr[1]))));
            }
            return lstFields.ToArray();
        }

        /// <summary>
        /// The display value of a master field: ID the master type, Name the field's column, Tag
        /// the master id.
        /// </summary>
        public string LoadMasterFieldValue(IdNamePair oInput, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            string strTable = MasterTable(objDb, oInput.ID);
            if (string.IsNullOrEmpty(strTable) || string.IsNullOrEmpty(oInput.Name))
            {
                return "";
            }
            return Convert.ToString(Scalar(objDb, null, "select [" + oInput.Name.Replace("]", "") + "] from " + strTable + " where iMasterId = @p0", Convert.ToInt32(oInput.Tag)));
        }

        /// <summary>The values of the document view's fields: each field (ID the master type, Tag the master id) with its name in Name.</summary>
        public IdNamePair[] GetDocumentViewFieldData(IdNamePair[] arrField, int iCompanyId)
        {
            return (arrField ?? new IdNamePair[0]).Select(f => new IdNamePair(f.ID, GetMasterName(f.ID, Convert.ToInt32(f.Tag ?? 0), 0, iCompanyId), f.Tag)).ToArray();
        }

        /// <summary>The id of the menu of that name (0 none).</summary>
        public int GetMenuId(string sMenuName, int iCompanyId)
        {
            return ToInt(Scalar(DatabaseWrapper.GetDatabase(iCompanyId), null, "select isnull(min(iMenuId), 0) from cCore_Menus where sMenuName = @p0", sMenuName ?? ""));
        }

        /// <summary>
        /// The alternate products of the product (muCore_Product_Alternates) with their stock in
        /// the warehouse on the date: ID the product, Name its name, Tag the stock.
        /// </summary>
        public IdNamePair[] GetAlternateItems(int iItem, int iDate, int iInvTag, int iLanguageId, int iLoginId, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            return Table(objDb, null, "select A.iAlternateId, P.sName from muCore_Product_Alternates A join mCore_Product P on P.iMasterId = A.iAlternateId where A.iMasterId = @p0", iItem).Rows.Cast<DataRow>().Select(dr =>
            {
                decimal dQty = 0, dVal = 0, dAlt = 0;
                GetStock(ToInt(dr[0]), iDate, ref dQty, ref dVal, false, iInvTag, 0, ref dAlt, 0, 0, 0, iCompId, iLoginId, objDb, true, false);
                return new IdNamePair(ToInt(dr[0]), Convert.ToString(dr[1]), dQty);
            }).ToArray();
        }
    }
}
