/*
 * Builds the column list for a buying or selling price-book "view price" grid. It first reads the
 * custom captions stored in the year's preference table. It then runs the price-book view query
 * only to learn its column names, and turns each column into one row of a UNION-ed SQL field list.
 * That list is left-joined to the saved grid customizations for the requested screen type and read
 * back as PBGridCustomization objects. bPriceBookType picks the view, the account key column, the
 * preference field parity and the audited screen. When bAuditLog is set, an audit entry is written
 * before the queries and written again in finally with the outcome.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.BL;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreMasters.BL
{
    public partial class PriceBook : IPriceBook
    {
        #region View Price
        /// <summary>
        /// Returns one entry per column of the price-book view, in column order, each with its
        /// resolved header text and any saved width and column index. Exceptions raised inside the
        /// try block are caught: their message goes to strErrorMsg and the rows collected so far
        /// are still returned. On success strErrorMsg is set to an empty string.
        /// </summary>
        public PBGridCustomization[] GetViewPriceCustomizeFields(GetGridCustomizationFields objGridCustomizationFields, int iCompanyId, ref string strErrorMsg)
        {
            Database db = DatabaseWrapper.GetDatabase(iCompanyId);
            // The value returned by the first UpdateLog call is stored here and passed into the
            // second UpdateLog call in finally.
            int iLog = 0;

            // objUtilities and objSecurityLog are class fields created here and used again in
            // finally, which reaches them only under the same bAuditLog condition.
            if (bAuditLog)
            {
                objUtilities = new Focus.Common.BL.Utilities();

                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.View;
                objSecurityLog.ActionType = AuditActionType.Insert;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.ModuleId = MenuTypes.CoreMasters;
                objSecurityLog.RecordId = objGridCustomizationFields.iScreenTypeId;
                // A true bPriceBookType means the buying price book throughout this method; false
                // means selling.
                objSecurityLog.ScreenId = (objGridCustomizationFields.bPriceBookType == true ? (int)ScreenId.BuyingPriceBook : (int)ScreenId.SellingPriceBook);
                objSecurityLog.Source = iAuditSource;
                iLog = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLog, m_objCalType);
            }

            // The queries below run through db, not through con; con is only checked and closed in
            // finally.
            using (DbConnection con = db.CreateConnection())
            {
                String sSql = String.Empty;
                PBGridCustomization ViewPriceGridField = null;
                List<PBGridCustomization> PBGridCustomizationList = new List<PBGridCustomization>();
                IDataReader reader = null;
                IDataReader reader1 = null;
                StringBuilder sBuilder = new StringBuilder();
                List<IdNamePair> list = new List<IdNamePair>();
                string sTagColName = string.Empty;
                string sTable = string.Empty;

                // For an inventory tag, the master table name is built in SQL as 'm' + sModule +
                // '_' + sMasterName. For example, sModule "Core" and sMasterName "Item" give
                // "mCore_Item". This lookup runs before the try block, so its failures are not
                // caught below.
                if (objGridCustomizationFields.iInvTag > 0)
                {
                    sTagColName = string.Format("Select 'm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}",
                                objGridCustomizationFields.iInvTag);
                    sTable = Convert.ToString(db.ExecuteScalar(CommandType.Text, sTagColName));
                }

                // The view, the account key column and the account master table are picked here
                // and substituted into the price-book query.
                string sViewName = (objGridCustomizationFields.bPriceBookType == true ? "vCore_BuyingViewPBCustomization" : "vCore_SellingViewPBCustomization");
                string sTypeId = (objGridCustomizationFields.bPriceBookType == true ? "iVendorTagId" : "iAccountId");
                // IsSubLedger also runs outside the try block.
                string sMaster = (IsSubLedger(iCompanyId, db) == true ? "mCore_SubLedger" : "mCore_Account");

                try
                {
                    // Preference text in category 16 holds the column captions. Buying keeps the
                    // even field ids and selling the odd ones (iFieldId % 2 = 0 or 1). The table
                    // name carries the company's year id as a suffix.
                    sSql = string.Format("select iFieldId,sValue  from cCore_PreferenceText_{1}  where iCategory=16 and iFieldId % 2 = {0}",
                                        (objGridCustomizationFields.bPriceBookType == true ? 0 : 1), (int)FConvert.GetYearId(iCompanyId));

                    // Each preference row becomes an IdNamePair, with the field id in ID and the
                    // caption in Tag; the Val cases below search this list by ID.
                    IDataReader dr = db.ExecuteReader(CommandType.Text, sSql.ToString());
                    IdNamePair cust;
                    while (dr.Read())
                    {
                        cust = new IdNamePair();
                        cust.ID = Convert.ToInt32(dr["iFieldId"]);
                        cust.Tag = Convert.ToString(dr["sValue"]);
                        list.Add(cust);
                    }
                    dr.Close();

                    // With a tag, the master table found above is joined on iTagId and a TagCode
                    // column is added. Without a tag, only AccountCode is added to the view's
                    // columns.
                    if (objGridCustomizationFields.iInvTag > 0)
                    {
                        sSql = string.Format(@"Select SPB.*,MA.sCode AccountCode,MI.sCode TagCode
                                                        from {2} SPB INNER JOIN {3} MA ON MA.iMasterId = SPB.{0} 
                                                        INNER JOIN {1} MI ON MI.iMasterId = SPB.iTagId",
                                                        sTypeId, sTable, sViewName, sMaster);
                    }
                    else
                    {
                        sSql = string.Format(@"Select SPB.*,MA.sCode AccountCode from {1} SPB 
                                                        INNER JOIN {2} MA ON MA.iMasterId = SPB.{0} ",
                                                        sTypeId, sViewName, sMaster);
                    }

                    // Only this reader's column metadata (FieldCount and GetName) is used below;
                    // its rows are never read.
                    reader = db.ExecuteReader(CommandType.Text, sSql.ToString());

                    // This outer select flags each field with bExist = 1 when a saved
                    // customization row matched it (a non-empty sFieldName), and 0 otherwise.
                    sBuilder.Append(string.Format(@" Select CAST( case isnull(cCore_ViewPBCustomization.sFieldName,'') when '' then 0 else 1 end as bit) bExist,
                                                        cCore_ViewPBCustomization.iScreenTypeId,cCore_ViewPBCustomization.iWidth,cCore_ViewPBCustomization.iColumnIndex,
                                                        FieldList.sFieldName,FieldList.sHeaderText,FieldList.FieldID from ( "));

                    if (reader != null && reader.FieldCount > 0)
                    {
                        // Every column becomes one UNION branch, with its ordinal i as FieldID.
                        // The final ORDER BY FieldID therefore returns fields in the view's column
                        // order.
                        for (int i = 0; i <= reader.FieldCount - 1; i++)
                        {
                            // Caption substitution happens only when preference rows were found.
                            // With an empty list, Val columns fall through to the generic branch
                            // and use their column name as the header.
                            if (list.Count > 0)
                            {
                                // Only the thirteen columns Val1 to Val13 can take a stored
                                // caption; every other column goes to the generic branch below.
                                if (Convert.ToString(reader.GetName(i)) == "Val1" || Convert.ToString(reader.GetName(i)) == "Val2" || Convert.ToString(reader.GetName(i)) == "Val3" ||
                                    Convert.ToString(reader.GetName(i)) == "Val4" || Convert.ToString(reader.GetName(i)) == "Val5" || Convert.ToString(reader.GetName(i)) == "Val6" ||
                                    Convert.ToString(reader.GetName(i)) == "Val7" || Convert.ToString(reader.GetName(i)) == "Val8" || Convert.ToString(reader.GetName(i)) == "Val9" ||
                                    Convert.ToString(reader.GetName(i)) == "Val10" || Convert.ToString(reader.GetName(i)) == "Val11" || Convert.ToString(reader.GetName(i)) == "Val12" ||
                                    Convert.ToString(reader.GetName(i)) == "Val13")
                                {
                                    int iFieldId = 0;
                                    string sHeaderText = "";
                                    switch (Convert.ToString(reader.GetName(i)))
                                    {
                                        case "Val1":
                                            // Each ValN maps to preference field 6 + 2N for buying
                                            // or 5 + 2N for selling. Val1 gives 8 or 7, and Val13
                                            // gives 32 or 31; the cases below follow the same
                                            // rule.
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 8 : 7);
                                            // First requires that the field id be present in the
                                            // list; otherwise it throws and the catch block
                                            // reports the message. A caption that is null, empty
                                            // or only spaces falls back to the column name,
                                            // because Convert.ToString(null) yields an empty
                                            // string. The first expression trims only for the
                                            // test, so a non-blank caption is used untrimmed.
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            // Single quotes in the caption are doubled so it stays
                                            // a valid SQL string literal. Each branch ends with
                                            // "Union ", and the last one is removed after the
                                            // loop.
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val1' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val2":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 10 : 9);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val2' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val3":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 12 : 11);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val3' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val4":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 14 : 13);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val4' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val5":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 16 : 15);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val5' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val6":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 18 : 17);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val6' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val7":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 20 : 19);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val7' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val8":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 22 : 21);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val8' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val9":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 24 : 23);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val9' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val10":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 26 : 25);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val10' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val11":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 28 : 27);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val11' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val12":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 30 : 29);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val12' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                        case "Val13":
                                            iFieldId = (objGridCustomizationFields.bPriceBookType == true ? 32 : 31);
                                            sHeaderText = Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First()).Trim() == "" ? Convert.ToString(reader.GetName(i)) : Convert.ToString(list.Where(p => p.ID == iFieldId).Select(p => p.Tag).First());
                                            sBuilder.Append(string.Format(@" Select {1} as FieldID, 'Val13' as sFieldName,'{0}' as sHeaderText Union ", sHeaderText.Replace("'", "''"), i));
                                            break;
                                    }
                                    // continue skips the generic append below, so each column
                                    // contributes exactly one UNION branch.
                                    continue;
                                }
                            }

                            // Columns without a configurable caption use their own name as both
                            // sFieldName and sHeaderText.
                            sBuilder.Append(string.Format(@" Select {1} as FieldID, '{0}' as sFieldName,'{0}' as sHeaderText Union ", Convert.ToString(reader.GetName(i)), i));
                        }

                        // "Union " is six characters, so this strips the trailing UNION left by
                        // the last branch. For example, "... as sHeaderText Union " becomes "...
                        // as sHeaderText ".
                        sBuilder.Remove(sBuilder.Length - 6, 6); //TO REMOVE FRO LAST UNION
                        // The left join keeps every view column even when no customization is
                        // saved for it. Matching uses both the field name and the requested
                        // iScreenTypeId, so customizations saved for other screen types are
                        // ignored.
                        sBuilder.Append(string.Format(@" ) As FieldList
                                                            left join cCore_ViewPBCustomization on FieldList.sFieldName=cCore_ViewPBCustomization.sFieldName
                                                            and cCore_ViewPBCustomization.iScreenTypeId= {0} order by FieldList.FieldID  ",
                                                            objGridCustomizationFields.iScreenTypeId));
                    }

                    // The composed field-list query is run here; its result has one row per view
                    // column, already sorted by FieldID.
                    reader1 = db.ExecuteReader(CommandType.Text, sBuilder.ToString());

                    if (reader1 != null)
                    {
                        while (reader1.Read())
                        {
                            ViewPriceGridField = new PBGridCustomization();

                            // iScreenTypeId is copied from the request rather than read from the
                            // row, because the joined value is NULL for fields with no saved
                            // customization.
                            ViewPriceGridField.iScreenTypeId = objGridCustomizationFields.iScreenTypeId;
                            ViewPriceGridField.sFieldName = Convert.ToString(reader1["sFieldName"]);
                            ViewPriceGridField.sHeaderText = Convert.ToString(reader1["sHeaderText"]);
                            // bExist is cast to bit in SQL, so Convert.ToBoolean gets a bit value:
                            // 1 for a saved field, 0 for a new one.
                            ViewPriceGridField.Exist = Convert.ToBoolean(reader1["bExist"]);

                            // iWidth and iColumnIndex are NULL when the left join found no saved
                            // row; the object then keeps its default values for these fields.
                            if (reader1["iWidth"] != DBNull.Value)
                            {
                                ViewPriceGridField.iWidth = Convert.ToInt32(reader1["iWidth"]);
                            }
                            if (reader1["iColumnIndex"] != DBNull.Value)
                            {
                                ViewPriceGridField.iColumnIndex = Convert.ToInt32(reader1["iColumnIndex"]);
                            }
                            // Rows are added in FieldID order, so the returned array follows the
                            // view's column order.
                            PBGridCustomizationList.Add(ViewPriceGridField);
                        }
                    }

                    reader.Close();                    
                    reader1.Close();
                    reader1.Dispose();
                    // An empty strErrorMsg is what the audit step in finally reads as success.
                    strErrorMsg = "";
                }
                catch (Exception e)
                {
                    // Only the message is kept. Rows added to PBGridCustomizationList before the
                    // failure are still returned at the end.
                    strErrorMsg = e.Message;                    
                }
                finally
                {
                    // Close is called only when con reports an open state.
                    if (con.State == ConnectionState.Open)
                        con.Close();

                    // ActionType is set to Error in both outcomes, and RecordId is set to the
                    // screen type again. What tells success from failure is Result: it is set to
                    // Successfull only when strErrorMsg is empty, and otherwise keeps whatever
                    // value objSecurityLog already held.
                    if (bAuditLog == true)
                    {
                        objSecurityLog.ActionType = AuditActionType.Error;
                        objSecurityLog.RecordId = objGridCustomizationFields.iScreenTypeId;
                        if (strErrorMsg == String.Empty)
                        {
                            objSecurityLog.Result = (int)ActionStatus.Successfull;
                        }

                        // This second UpdateLog call receives the iLog value returned by the first
                        // call made before the queries.
                        iLog = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLog, m_objCalType);
                    }
                }              
                // Returns the collected list as an array. On success it has one entry per view
                // column; after a caught exception it may be partial or empty.
                return PBGridCustomizationList.ToArray();
            }
        }
        #endregion        
    }
}
