/*
 * Builds a product's rate history from its buying or selling price book, for display as one named
 * group of columns. GetProductRateHistory first reads the value-column captions from the year's
 * preference text. It then resolves an optional inventory-tag master table and the account or
 * subledger table, and runs one joined query over the price book header and detail tables for the
 * product. Each detail row is spread across parallel per-column lists, which become TemplateFields
 * whose arrays line up by row index. Grid customization decides which of the extra value columns
 * Val1 to Val13 appear and in what order, and GetValueColumnCaption names them; with auditing on,
 * a log entry is written before the work and updated in the finally block.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.BL;
using Focus.TranSettings.DataStructs;

using System.Data.SqlClient;

#endregion
namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        /// <summary>
        /// bFlag selects the buying price book when true and the selling one when false, and it
        /// drives every table, column, screen and field-ID choice below. Errors are not thrown:
        /// they come back through iErrorNo and strErrorMsg along with the list, which is still
        /// empty because the group is added only at the very end.
        /// </summary>
        public List<HeaderGroup> GetProductRateHistory(int iCompanyId, int iProductId, bool bFlag, int iInvTag, ref int iErrorNo, ref string strErrorMsg)
        {
            List<HeaderGroup> objHeaderGroup = new List<HeaderGroup>();
            DbConnection objConn = null;
            int iValue = 0;

            #region logging
            // The first log call records the view before any database work. The id it returns in
            // iValue is passed into the second UpdateLog call in the finally block, so the two
            // calls must stay paired.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.View;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.Master;
                objSecurityLog.RecordId = iProductId;
                // Screen 13 is logged for a buying price book and screen 7 for a selling one.
                objSecurityLog.ScreenId = bFlag ? 13 : 7;
                objSecurityLog.Source = iAuditSource;
                iValue = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iValue, m_objCalType);
            }
            #endregion
            try
            {
                // The connection opened here is closed in the finally block; the two readers below
                // are closed explicitly after their loops.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                objConn = m_objDB.CreateConnection();
                objConn.Open();
                List<IdNamePair> objFields = new List<IdNamePair>();
                IdNamePair objPriceBookRow;
                // Caption texts live in category 16 with buying and selling fields interleaved by
                // parity: buying takes even field IDs ({0}=0) and selling odd ones ({0}=1), so
                // only the current book's captions are loaded. The table name carries the
                // company's year ID.
                String strqfields = string.Format("select iFieldId,sValue  from cCore_PreferenceText_{1}  where iCategory=16 and iFieldId % 2 = {0}", bFlag ? 0 : 1, FConvert.GetYearId(iCompanyId));
                IDataReader idr = m_objDB.ExecuteReader(System.Data.CommandType.Text, strqfields.ToString());
                while (idr.Read())
                {
                    objPriceBookRow = new IdNamePair();
                    objPriceBookRow.ID = Convert.ToInt32(idr["iFieldId"]);
                    objPriceBookRow.Tag = Convert.ToString(idr["sValue"]);
                    objFields.Add(objPriceBookRow);
                }
                // The caption reader is closed before the next command runs on the same database
                // object.
                idr.Close();
                string strTags = string.Empty;
                string strTable = string.Empty;
                string strTagJoin = string.Empty;
                string strTagNameColumn = string.Empty;
                string strTagCodeColumn = string.Empty;
                // With an inventory tag, the tag's master table name is built from cCore_MasterDef
                // and joined as T on the detail row's iTagId, skipping status 5 rows, and TagName
                // and TagCode are added to the select. Without one, all four strings stay empty
                // and their placeholders add nothing to the query.
                if (iInvTag > 0)
                {
                    strTags = string.Format("Select 'm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iInvTag);
                    // ExecuteScalar returns the first column of the first row, and that text is
                    // used as it stands as the table name in the join.
                    strTable = Convert.ToString(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strTags));
                    strTagJoin = String.Format("inner join {0} T on T.iMasterId = D.iTagId AND T.iStatus <> 5", strTable);
                    strTagNameColumn = ",T.sName TagName";
                    strTagCodeColumn = ",T.sCode TagCode";
                }
                // Buying rows link to a vendor through iVendorTagId and selling rows to an account
                // through iAccountId; that column is the join key to table A.
                string strHeader = bFlag ? "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                string strDetails = bFlag ? "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                string column = bFlag ? "iVendorTagId" : "iAccountId";
                string strTag = string.Empty;
                strTag = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Inventory), Convert.ToInt32(Tags.InventoryTag));
                Convert.ToInt32(m_objDB.ExecuteScalar(System.Data.CommandType.Text, strTag));
                #region  last acc or last subledge
                string com= string.Empty;
               // The party table joined as A is mCore_SubLedger when the company uses subledgers,
               // otherwise mCore_Account; its sName and sCode become AccName and AccCode.
               bool bSubLed = IsSubLedger(iCompanyId, m_objDB);
               if (bSubLed)
               {
                   com = "mCore_SubLedger";
               }
               else
               {
                   com = "mCore_Account";
               }
                #endregion
                // Inner joins drop any detail row whose product, party, currency or unit row is
                // missing, and rows marked deleted in either the header or the detail are
                // excluded. Dates come back from their integer form through dbo.IntToDate and are
                // reformatted as text below.
                String strSelectQry = String.Format(@"
                select H.sPriceBookName, H.sAbbr, 
                H.iPriceBookId, iProductId, {2}, iTagId,P.sName ProductName,A.sName AccName {6} , C.sName Currency, 
                dbo.IntToDate(iStartDate) iStartDate, dbo.IntToDate(iEndDate) iEndDate, fMinQty, fMaxQty, U.sName Unit, 
                fVal0, fVal1, fVal2, fVal3, fVal4, fVal5, fVal6, fVal7, fVal8, fVal9, fVal10, fVal11, fVal12, fVal13,D.iModifiedDate, D.iCreatedBy, D.iModifiedBy,
                p.sCode ProductCode,U.sCode UnitCode, A.sCode AccCode {7}
                from {0} H
                inner join  {1} D on D.iPriceBookId = H.iPriceBookId
                inner join mCore_Product P on P.iMasterId = D.iProductId 
                inner join {8} A on A.iMasterId = D.{2}
                {5}
                inner join mCore_Currency C on C.iCurrencyId = D.iCurrency
                inner join mCore_Units U on U.iMasterId = D.iUnit
                where D.iProductId={4} and H.bMarkDeleted=0 and D.bMarkDeleted=0", strHeader, strDetails, column, strTable, iProductId, strTagJoin, strTagNameColumn, strTagCodeColumn,com);
                IDataReader dr = m_objDB.ExecuteReader(System.Data.CommandType.Text, strSelectQry);
                // Each list holds one output column. The value at index i in every list comes from
                // the same result row, so each emitted list must get exactly one entry per row.
                List<object> startDate = new List<object>();
                List<object> endDate = new List<object>();
                List<object> proName = new List<object>();
                List<object> accName = new List<object>();
                List<object> priceBookName = new List<object>();
                List<object> tagName = new List<object>();
                List<object> tagCode = new List<object>();
                List<object> minQty = new List<object>();
                List<object> maxQty = new List<object>();
                List<object> val0 = new List<object>();
                List<object> val1 = new List<object>();
                List<object> val2 = new List<object>();
                List<object> val3 = new List<object>();
                List<object> val4 = new List<object>();
                List<object> val5 = new List<object>();
                List<object> val6 = new List<object>();
                List<object> val7 = new List<object>();
                List<object> val8 = new List<object>();
                List<object> val9 = new List<object>();
                List<object> val10 = new List<object>();
                List<object> val11 = new List<object>();
                List<object> val12 = new List<object>();
                List<object> val13 = new List<object>();
                List<object> modifiedDate = new List<object>();
                List<object> createdBy = new List<object>();
                List<object> modifiedBy = new List<object>();
                List<object> currency = new List<object>();
                List<object> unit = new List<object>();
                List<object> productCode = new List<object>();
                List<object> accCode = new List<object>();
                List<object> unitCode = new List<object>();
                while (dr.Read())
                {
                    priceBookName.Add(dr["sPriceBookName"].ToString());
                    proName.Add(dr["ProductName"].ToString());
                    accName.Add(dr["AccName"].ToString());
                    // TagName and TagCode exist in the result only when the tag join was added, so
                    // they may only be read under the same iInvTag check.
                    if (iInvTag > 0)
                        tagName.Add(dr["TagName"].ToString());
                    // Start and end dates are stored as day-first text in dd-MM-yyyy form, not as
                    // date values.
                    startDate.Add(Convert.ToDateTime(dr["iStartDate"]).ToString("dd-MM-yyyy"));
                    endDate.Add(Convert.ToDateTime(dr["iEndDate"]).ToString("dd-MM-yyyy"));
                    minQty.Add(dr["fMinQty"].ToString());
                    maxQty.Add(dr["fMaxQty"].ToString());
                    val0.Add(dr["fVal0"].ToString());
                    val1.Add(dr["fVal1"].ToString());
                    val2.Add(dr["fVal2"].ToString());
                    val3.Add(dr["fVal3"].ToString());
                    val4.Add(dr["fVal4"].ToString());
                    val5.Add(dr["fVal5"].ToString());
                    val6.Add(dr["fVal6"].ToString());
                    val7.Add(dr["fVal7"].ToString());
                    val8.Add(dr["fVal8"].ToString());
                    val9.Add(dr["fVal9"].ToString());
                    val10.Add(dr["fVal10"].ToString());
                    val11.Add(dr["fVal11"].ToString());
                    val12.Add(dr["fVal12"].ToString());
                    val13.Add(dr["fVal13"].ToString());
                    modifiedDate.Add(dr["iModifiedDate"].ToString());
                    createdBy.Add(dr["iCreatedBy"].ToString());
                    modifiedBy.Add(dr["iModifiedBy"].ToString());
                    currency.Add(dr["Currency"].ToString());
                    unit.Add(dr["Unit"].ToString());
                    productCode.Add(dr["ProductCode"].ToString());
                    accCode.Add(dr["AccCode"].ToString());
                    if (iInvTag > 0)
                        tagCode.Add(dr["TagCode"].ToString());
                    unitCode.Add(dr["UnitCode"].ToString());
                }
                dr.Close();
                // The customization request mirrors bFlag: iScreenTypeId is 0 for buying and 1 for
                // selling. GetViewPriceCustomizeFields may also write strErrorMsg, which the audit
                // update in finally reads.
                GetGridCustomizationFields objGetGridCustomizationFields = new GetGridCustomizationFields();
                objGetGridCustomizationFields.iInvTag = iInvTag;
                objGetGridCustomizationFields.bPriceBookType = bFlag;
                objGetGridCustomizationFields.iScreenTypeId = bFlag ? 0 : 1;
                // Getting Grid Customize Fields to bind fields customize captions
                PBGridCustomization[] Lst = GetViewPriceCustomizeFields(objGetGridCustomizationFields, iCompanyId, ref strErrorMsg);
                // These base columns are always emitted, in this fixed order. fVal0 always appears
                // under the name Rate, and the tag columns are present but empty when there is no
                // inventory tag.
                List<TemplateFields> objPriceBookField = new List<TemplateFields>();
                objPriceBookField.Add(new TemplateFields() { Name = "PriceBookName", Values = priceBookName.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "ProductName", Values = proName.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "ProductCode", Values = productCode.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "AccountName", Values = accName.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "AccountCode", Values = accCode.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "TagName", Values = iInvTag > 0 ? tagName.ToArray() : new object[0] });
                objPriceBookField.Add(new TemplateFields() { Name = "TagCode", Values = iInvTag > 0 ? tagCode.ToArray() : new object[0] });
                objPriceBookField.Add(new TemplateFields() { Name = "MinQty", Values = minQty.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "MaxQty", Values = maxQty.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "Rate", Values = val0.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "StartDate", Values = startDate.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "EndDate", Values = endDate.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "ModifiedBy", Values = modifiedBy.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "CurrencyCode", Values = currency.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "UnitName", Values = unit.ToArray() });
                objPriceBookField.Add(new TemplateFields() { Name = "UnitCode", Values = unitCode.ToArray() });
                int FieldId = 0;
                string val = "";
                // Extra value columns follow in the order the customization list returns them.
                // Names other than Val1 to Val13 add nothing, and a name listed twice adds its
                // column twice.
                for (int i = 0; i < Lst.Length; i++)
                {
                    switch (Lst[i].sFieldName)
                    {
                        // The field ID for ValN is 2N+6 for buying and 2N+5 for selling, which
                        // matches the parity filter on the caption query: Val5 gives 16 or 15, and
                        // Val13 gives 32 or 31.
                        case "Val1":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 8 : 7;
                            // A caption applies only when the column's field (Val1 uses 8 for
                            // buying, 7 for selling) holds non-blank text; that text is then the
                            // caption.
                            val = GetValueColumnCaption(objFields, FieldId, "Val1");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val1.ToArray() });
                            break;
                        case "Val2":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 10 : 9;
                            val = GetValueColumnCaption(objFields, FieldId, "Val2");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val2.ToArray() });
                            break;
                        case "Val3":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 12 : 11;
                            val = GetValueColumnCaption(objFields, FieldId, "Val3");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val3.ToArray() });
                            break;
                        case "Val4":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 14 : 13;
                            val = GetValueColumnCaption(objFields, FieldId, "Val4");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val4.ToArray() });
                            break;
                        case "Val5":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 16 : 15;
                            val = GetValueColumnCaption(objFields, FieldId, "Val5");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val5.ToArray() });
                            break;
                        case "Val6":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 18 : 17;
                            val = GetValueColumnCaption(objFields, FieldId, "Val6");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val6.ToArray() });
                            break;
                        case "Val7":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 20 : 19;
                            val = GetValueColumnCaption(objFields, FieldId, "Val7");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val7.ToArray() });
                            break;
                        case "Val8":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 22 : 21;
                            val = GetValueColumnCaption(objFields, FieldId, "Val8");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val8.ToArray() });
                            break;
                        case "Val9":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 24 : 23;
                            val = GetValueColumnCaption(objFields, FieldId, "Val9");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val9.ToArray() });
                            break;
                        case "Val10":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 26 : 25;
                            val = GetValueColumnCaption(objFields, FieldId, "Val10");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val10.ToArray() });
                            break;
                        case "Val11":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 28 : 27;
                            val = GetValueColumnCaption(objFields, FieldId, "Val11");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val11.ToArray() });
                            break;
                        case "Val12":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 30 : 29;
                            val = GetValueColumnCaption(objFields, FieldId, "Val12");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val12.ToArray() });
                            break;
                        case "Val13":
                            FieldId = objGetGridCustomizationFields.bPriceBookType ? 32 : 31;
                            val = GetValueColumnCaption(objFields, FieldId, "Val13");
                            objPriceBookField.Add(new TemplateFields() { Name = val, Values = val13.ToArray() });
                            break;
                    }
                }
                // All columns go into one group, so a successful call returns a list with exactly
                // one element.
                HeaderGroup table = new HeaderGroup()
                {
                    GroupName = "Product Rate Details",
                    Fields = objPriceBookField.ToArray(),
                };
                objHeaderGroup.Add(table);
                return objHeaderGroup;
            }
            catch (Exception ex)
            {
                // Any failure in the try block, SQL errors included, sets iErrorNo to -1, passes
                // back the exception text and returns the still-empty list.
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return objHeaderGroup;
            }
            finally
            {
                // The connection is closed only if it reached the open state.
                if (objConn.State == System.Data.ConnectionState.Open)
                {
                    objConn.Close();
                }
                if (bAuditLog)
                {
                    // The second log entry switches the action to Read. Result is set to -1 only
                    // when strErrorMsg is still empty, so after an exception or a message from the
                    // customization call it keeps its earlier value.
                    objSecurityLog.ActionType = AuditActionType.Read;
                    if (strErrorMsg == "")
                    {
                        objSecurityLog.Result = -1;
                    }
                    #region Update Detail Log
                    iValue = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iValue, m_objCalType);
                    #endregion
                }
            }
        }

        /// <summary>
        /// A value column's caption: the text of its preference field when that text is not
        /// blank, otherwise the column's own name, e.g. "Val1".
        /// </summary>
        private static string GetValueColumnCaption(List<IdNamePair> objFields, int FieldId, string strColumnName)
        {
            // When several entries share the field ID, the first one read from the preference
            // table is used.
            string strCaption = Convert.ToString(objFields.Where(p => p.ID == FieldId).Select(p => p.Tag).FirstOrDefault());
            // Trim is used only for the blank test. A caption with surrounding spaces is returned
            // as stored, while one made only of spaces falls back to the column name.
            return strCaption.Trim() != "" ? strCaption : strColumnName;
        }
    }
}
