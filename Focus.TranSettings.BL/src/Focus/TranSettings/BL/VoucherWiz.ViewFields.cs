/*
 * Builds the field layout of a voucher view and resolves field ids to table-qualified column
 * names. GetExtraFieldNames calls GetExtraFieldName once per id and flattens its newline-separated
 * result. GetViewFields runs in stages: it reads the view's field rows with their rules and
 * external modules, then replaces the names of flagged fields with master field names. It then
 * merges settings from the voucher type's document fields, adds per-field filter criteria, and
 * finally applies the view's option bits. Caught database errors come back as data rather than
 * exceptions: text starting with "!." from GetExtraFieldName, and a field entry with iFieldId -1
 * from GetViewFields.
 */
#region NameSpaces

using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DatabaseFactory;
using Focus.Common;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using ExternalModules = Focus.TranSettings.DataStructs.ExternalModules;
using Focus.DataLayer;
using Focus.Pronghorn.BL;
#endregion

namespace Focus.TranSettings.BL
{
    /// <summary>
    /// This is the main business logic for Voucher Wizard.
    /// </summary>
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        #region Interface Implementation

        /// <summary>
        /// This method will get all extra fields names for a particluar voucher type
        /// </summary>
        /// <param name="arrFieldId">All Field ID for which want to get the associate extra field name</param>
        /// <param name="iComp">Company ID</param>
        /// <returns></returns>
        public string[] GetExtraFieldNames(int[] arrFieldId, int iComp)
        {
            uint i = 0, j = 0;
            string sTemp = string.Empty;
            string[] arrExtraFieldName = null;
            // Names are kept in id order, and the same name returned for two ids appears twice.
            System.Collections.Generic.List<string> lstString = new System.Collections.Generic.List<string>();
            // A null id array yields an empty array, not null.
            if (arrFieldId != null)
            {
                for (i = 0;i<arrFieldId.Length; i++)
                {
                    // The extra-field queries end every name with "\n", so splitting "A.x\nB.y\n"
                    // gives "A.x", "B.y" and a trailing empty piece, which the length check drops.
                    // An error text from GetExtraFieldName ("!." plus the message) is added like
                    // any other name.
                    arrExtraFieldName = GetExtraFieldName(arrFieldId[i], iComp).Split('\n');
                    for (j = 0; j < arrExtraFieldName.Length; j++)
                    {
                        if (arrExtraFieldName[j].Length > 0)
                        {
                            lstString.Add(arrExtraFieldName[j]);
                        }
                    }
                }
            }
            return lstString.ToArray();
        }

        ///<summary>
        ///This method will get all extra field name for a field
        /// </summary>
        /// <param name="FieldId">Field ID for which want to get the associate extra field name</param>
        /// <param name="iComp">Company ID</param>
        public string GetExtraFieldName(int FieldId, int iComp)
        {
            Database fDB = null;
            DbCommand cmd = null;
            IDataReader fDataReader = null;
            string sCmdText = string.Empty;
            string sResult = string.Empty;
            try
            {
                // The database is chosen per company, and table names in the queries carry that
                // company's suffix from GetSuffix.
                fDB = DatabaseWrapper.GetDatabase(iComp);
                // Ids below 5000 are resolved by VoucherFields.GetTableName; if that returns
                // empty, the extra-field lookup below still runs.
                if (FieldId < 5000)
                {
                    // for pre defined fields
                    sResult = new VoucherFields().GetTableName(FieldId, iComp);
                }
                else if (FieldId > 5000 || (FieldId & 268435456) > 0 || (FieldId & 536870912) > 0)
                {
                    // for user defined fields
                    sCmdText = string.Format(@"SELECT cCore_MasterTables.sTableName+'.'+cCore_MasterFields.sFieldName 
                        FROM cCore_MasterFields JOIN cCore_MasterTables ON cCore_MasterTables.iTableId = cCore_MasterFields.iTableId
                        JOIN cCore_MasterTabs ON cCore_MasterTabs.iTabId = cCore_MasterTables.iTabId
                        JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = cCore_MasterTabs.iMasterId
                        WHERE iFieldId = {0}", FieldId);
                    // Only the first row is used; its value is the table name, a dot and the field
                    // name.
                    cmd = fDB.GetSqlStringCommand(sCmdText);
                    fDataReader = fDB.ExecuteReader(cmd);
                    if (fDataReader.Read())
                    {
                        sResult = Convert.ToString(fDataReader[0]);
                    }
                    fDataReader.Close();
                }
                // Reached when neither lookup above produced text, including when the master query
                // returned no row.
                if (string.IsNullOrEmpty(sResult))
                {
                    // for extra fields
                    if ((FieldId & 16777216) > 0 || (FieldId & 67108864) > 0)
                    {
                        // Either of these two bits selects the voucher field table, and the low 24
                        // bits (FieldId & 16777215) give iUniqueId, so 16777216 + 12 looks up 12.
                        // The name is the header or body data table chosen by bHeader, then the
                        // voucher type, the suffix, a dot and the field name.
                        sCmdText = string.Format(@"SELECT distinct case when bHeader = 0 then 'tCore_Data' else 'tCore_HeaderData' end + CAST(iVoucherType as 
                            varchar(5))+'{0}'+'.'+sFieldName FROM cCore_VoucherFields{0} WHERE iUniqueId={1}", GetSuffix(iComp), (FieldId & 16777215));
                    }
                    else
                    {
                        // Otherwise the screen field table is read and the column is mVal followed
                        // by iColMap, in the footer or body screen table chosen by bFooter;
                        // iColMap 3 in a body row ends in ".mVal3".
                        sCmdText = string.Format(@"SELECT distinct case when bFooter = 0 then 'tCore_IndtaBodyScreenData' else 'tCore_IndtaFooterScreenData' 
                        end + '{0}'+'.'+'mVal'+CAST(iColMap as varchar(5)) FROM cCore_VoucherScreenFields{0} WHERE iUniqueId={1}", GetSuffix(iComp), (FieldId & 16777215));
                    }
                    cmd = fDB.GetSqlStringCommand(sCmdText);
                    fDataReader = fDB.ExecuteReader(cmd);
                    // DISTINCT can still return several rows, for example one per voucher type, so
                    // each is appended with a trailing newline for GetExtraFieldNames to split.
                    while (fDataReader.Read())
                    {
                        sResult += Convert.ToString(fDataReader[0]);
                        sResult += "\n";
                    }
                    fDataReader.Close();
                }
            }
            catch (Exception e)
            {
                // A failure is returned as text starting with "!." instead of being thrown, and
                // any partial result is discarded.
                sResult = "!." + e.Message;
            }
            return sResult;
        }

        /// <Summary>
        /// This function will give the column names of tables which will be used in a particular view
        /// </Summary>
        /// <param name="iVoucherType">iVoucherType</param>
        /// <param name="iViewId"> ID of the voucher view</param>
        /// <param name="iCompId"> Company Id</param>
        /// <param name="iLoginId"> Login Id </param>
        /// <returns> VWViewData: Array containing view data </returns>
        public VWViewData GetViewFields(int iVoucherType, int iViewId, int iCompId, int iLoginId)
        {
            #region Variable Declarations

            VWVoucherFields objField;
            string sCmd = string.Empty;
            // Option bits of the view, read in the last section.
            int iVWOption = 0;
            objField = null;
            Database fDB = null;
            IDataReader dr = null;
            IDataReader ds = null;
            DbConnection cnn = null;

            // Fields in iFieldOrder order; later sections edit, remove and insert entries in
            // place.
            System.Collections.Generic.List<VWVoucherFields> lstFields = new System.Collections.Generic.List<VWVoucherFields>();
            // Buffer for one field's external modules, reused for each field.
            System.Collections.Generic.List<ExternalModules> lst = new System.Collections.Generic.List<ExternalModules>();
            string sCmdText = null;
            #endregion

            #region Get general field information of view fields with doc fields information

            // Every query in this method uses this company database.
            fDB = DatabaseWrapper.GetDatabase(iCompId);
            StringBuilder sbFields = new StringBuilder();
            MasterCustomization cMasCust = new MasterCustomization();
            string sWhere = string.Empty;
            // sbFields collects master field ids as "(id1,id2," for one IN query later; a lone "("
            // means none were collected.
            sbFields.Append("(");
            StringBuilder sbExtraFields = new StringBuilder("(");
            // Rules are loaded once for the whole view and then handed out to each field by
            // iViewFieldId.
            Rules[] RuleRecords = LoadMasterRules(Convert.ToInt32(RowTypeId.Main), iViewId, iCompId);

            using (cnn = fDB.CreateConnection())
            {
                try
                {
                    cnn.Open();
                    // Reads the view's own field settings; ISNULL supplies 0 for the flags and 120
                    // for the column width when those columns are NULL.
                    sCmdText = string.Format(@"select iFieldId, iViewFieldId, sCaption, iFieldBehaviour, iDataTypeId, iMaxSize, sDefaultValue, iDisplayControlType,
                                    iCalenderType, iNoDecimal, bDefault, dMinimumValue, dMaximumValue, iMasterTypeId, sPreload, sRestrictFormula,
                                    iRoundOff, sRestrictMessage, iApportion, sGroupName, sEntryValidation, sValidationMessage, sToolTip, sBannerText,
                                    sRegularExpression, sErrorMessage, iColSpan, iRowSpan, iCharacterCasing, iTextAlign, biFont, iBackColor,
                                    bExternalModuleAttached, bRuleAttached, IsNull(bMandatory,0) bMandatory, IsNull(iColumnWidth,120) iColumnWidth, ISNULL(bClearDate,0) bClearDate, ISNULL(bHideNet,0) bHideNet from cCore_VoucherViewFields{0} where iViewId = {1}
                                    order by iFieldOrder", GetSuffix(iCompId), iViewId);
                    using (dr = fDB.ExecuteReader(CommandType.Text, sCmdText))
                    {
                        while (dr.Read())
                        {
                            objField = new VWVoucherFields();
                            objField.iFieldId = Convert.ToInt32(dr["iFieldId"]);
                            objField.iViewFieldId = Convert.ToInt32(dr["iViewFieldId"]);
                            // The caption also seeds sFieldName, which is overwritten later by the
                            // master field name or the matched document field name when one
                            // exists.
                            objField.sCaption = objField.sFieldName = Convert.ToString(dr["sCaption"]);
                            objField.iFieldBehaviour = Convert.ToByte(dr["iFieldBehaviour"]);
                            // iFieldBehaviour 2 hides the field, 1 or 3 makes it read-only, and 4
                            // makes it mandatory through bMandatory below.
                            objField.bHidden = (objField.iFieldBehaviour == 2);
                            objField.bReadOnly = (objField.iFieldBehaviour == 1 || objField.iFieldBehaviour == 3);

                            objField.iDataTypeId = Convert.ToByte(dr["iDataTypeId"]);
                            objField.iMaxSize = Convert.ToInt32(dr["iMaxSize"]);
                            objField.sDefaultValue = Convert.ToString(dr["sDefaultValue"]);
                            objField.iDisplayControlType = Convert.ToByte(dr["iDisplayControlType"]);
                            objField.iCalenderType = Convert.ToByte(dr["iCalenderType"]);
                            objField.iNoDecimal = Convert.ToByte(dr["iNoDecimal"]);
                            objField.bDefault = Convert.ToBoolean(dr["bDefault"]);
                            objField.dMinimumValue = Convert.ToDouble(dr["dMinimumValue"]);
                            objField.dMaximumValue = Convert.ToDouble(dr["dMaximumValue"]);
                            objField.iMasterTypeId = Convert.ToInt32(dr["iMasterTypeId"]);
                            objField.sPreload = Convert.ToString(dr["sPreload"]);
                            objField.sRestrictFormula = Convert.ToString(dr["sRestrictFormula"]);
                            objField.iRoundOff = Convert.ToByte(dr["iRoundOff"]);
                            objField.sRestrictMessage = Convert.ToString(dr["sRestrictMessage"]);
                            objField.iApportion = Convert.ToInt32(dr["iApportion"]);
                            objField.sGroupName = Convert.ToString(dr["sGroupName"]);
                            objField.sEntryValidation = Convert.ToString(dr["sEntryValidation"]);
                            objField.sValidationMessage = Convert.ToString(dr["sValidationMessage"]);
                            objField.sToolTip = Convert.ToString(dr["sToolTip"]);
                            objField.sBannerText = Convert.ToString(dr["sBannerText"]);
                            objField.sRegularExpression = Convert.ToString(dr["sRegularExpression"]);
                            objField.sErrorMessage = Convert.ToString(dr["sErrorMessage"]);
                            objField.iColSpan = Convert.ToByte(dr["iColSpan"]);
                            objField.iRowSpan = Convert.ToByte(dr["iRowSpan"]);
                            objField.iCharacterCasing = Convert.ToByte(dr["iCharacterCasing"]);
                            objField.iTextAlign = Convert.ToByte(dr["iTextAlign"]);
                            objField.iBackColor = Convert.ToInt32(dr["iBackColor"]);
                            objField.bExternalModuleAttached = Convert.ToBoolean(dr["bExternalModuleAttached"]);
                            objField.bRuleAttached = Convert.ToBoolean(dr["bRuleAttached"]);
                            // Either the stored flag or behaviour 4 makes the field mandatory; the
                            // document merge can only add to this, never clear it.
                            objField.bMandatory = (Convert.ToBoolean(dr["bMandatory"]) || objField.iFieldBehaviour == 4);
                            objField.iColumnWidth = Convert.ToInt32(dr["iColumnWidth"]);
                            objField.bClearDate = Convert.ToBoolean(dr["bClearDate"]);
                            objField.bHideNetFromSummary = Convert.ToBoolean(dr["bHideNet"]);
                            // biFont has no ISNULL wrapper in this query, so a NULL font column
                            // is mapped to an empty byte array here.
                            objField.biFont = dr["biFont"] == DBNull.Value ? new byte[0] : (byte[])dr["biFont"];
                            // Rules are attached only when the first rule's first body has a
                            // condition; otherwise ArrRules stays unset for every field.
                            if (!(RuleRecords == null || RuleRecords.Length == 0) && RuleRecords[0].RuleBody[0].RuleCondition.Length != 0)
                                objField.ArrRules = RuleRecords.Where(p => p.FieldId == objField.iViewFieldId).ToArray();
                            // Without this clear, the previous field's modules would carry over
                            // into this one.
                            lst.Clear();
                            // Modules come from ProngHorn when sockets are in use and its voucher
                            // wizard flag is on; otherwise they are read directly with link type 8
                            // and this view field id.
                            if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetInitFlags(iCompId).VoucherWizardEnabled)
                            {

                                ExternalModulesRec[] records = ProngHorn.LoadExternalModule(8,
                                                                                            objField.iViewFieldId, iCompId);
                                if (records != null)
                                {
                                    for (int i = 0; i < records.Length; i++)
                                    {
                                        lst.Add(new ExternalModules(records[i]));
                                    }
                                }
                            }
                            else
                            {
                                // FDataLayer.SQL_ISNULL supplies 0 when iAvailableIn is NULL.
                                sCmdText = string.Format(@"SELECT iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder," + FDataLayer.SQL_ISNULL("iAvailableIn", "0") + @"iAvailableIn FROM cCore_ExternalModule WHERE (iLinkType=8 AND iLinkTypeId={0})",
                                                        objField.iViewFieldId);
                                using (ds = fDB.ExecuteReader(CommandType.Text, sCmdText))
                                {
                                    while (ds.Read())
                                    {
                                        lst.Add(new ExternalModules
                                        {
                                            OnEvent = Convert.ToInt32(ds["iOnEvent"]),
                                            ButtonCaption = Convert.ToString(ds["sButton"]),
                                            ModuleType = Convert.ToInt32(ds["iModuleType"]),
                                            ModuleName = Convert.ToString(ds["sModuleName"]),
                                            ClassName = Convert.ToString(ds["sClassName"]),
                                            FunctionName = Convert.ToString(ds["sFunctionName"]),
                                            CallingOrder = Convert.ToInt32(ds["iCallingOrder"]),
                                            AvailableIn = Convert.ToInt32(ds["iAvailableIn"])
                                        });
                                    }
                                }
                                ds.Close();
                            }
                            // ToArray copies the buffer, so clearing it for the next field leaves
                            // this array intact; with no modules the property is left unset.
                            if (lst.Count > 0) objField.ArrExternalModules = lst.ToArray();
                            lstFields.Add(objField);
                            // Fields with either of these two bits get master field names in the
                            // next section, but only when their low 24 bits are 5000 or more;
                            // 268435456 + 5005 adds "5005,".
                            if (((objField.iFieldId & 536870912) > 0 || (objField.iFieldId & 268435456) > 0))
                            {
                                if ((objField.iFieldId & 16777215) >= 5000)
                                {
                                    sbFields.Append((objField.iFieldId & 16777215) + ",");
                                }
                            }
                            else if ((objField.iFieldId & 16777216) > 0 || (objField.iFieldId & 67108864) > 0) // For extra fields !
                            {
                                // Ids with the other two bits are collected in the same "id," form
                                // in the extra-field list.
                                sbExtraFields.Append((objField.iFieldId & 16777215) + ",");
                            }
                        }
                        dr.Close();
                    }
                }
                catch (Exception ex)
                {
                    // On failure a marker object is created with iFieldId -1 and the message, and
                    // it is added to lstFields after the fields read before the error.
                    objField = new VWVoucherFields();
                    objField.iFieldId = -1;
                    objField.sFieldName = ex.Message;
                    lstFields.Add(objField);
                }
                finally
                {
                    if (cnn != null && cnn.State == ConnectionState.Open)
                    {
                        cnn.Close();
                    }
                }
            }
            #endregion

            #region Get the field name of user defined and extra field

            // Skipped when no qualifying id was collected.
            if (sbFields.ToString() != "(")
            {
                try
                {
                    // Drops the trailing comma and closes the list, so "(5005,5010," becomes
                    // "(5005,5010)".
                    sbFields.Remove(sbFields.ToString().Length - 1, 1);
                    sbFields.Append(")");
                    // Data types 9, 12 and 14 get "Name" appended to the master field name.
                    sCmdText = string.Format(@"select a.iFieldId, sFieldName+ case when iDataTypeId = 9 or iDataTypeId = 12 or iDataTypeId = 14 then 'Name' else '' end, 
                                                iMasterId from cCore_MasterFields a join cCore_MasterTables b on a.iTableId = b.iTableId join cCore_MasterTabs c on b.iTabId = c.iTabId
                                                join cCore_Fields d on a.iFieldId = d.iFieldId
                                                where a.iFieldId in {0}", sbFields);
                    using (dr = fDB.ExecuteReader(CommandType.Text, sCmdText))
                    {
                        string sTemp = string.Empty;
                        System.Collections.Generic.List<IdNamePair> lstIdNamePair = new System.Collections.Generic.List<IdNamePair>();
                        while (dr.Read())
                        {
                            lstIdNamePair.Add(new IdNamePair(Convert.ToInt32(dr[0]), dr[1].ToString(), dr[2].ToString()));
                        }

                        // Matching uses the low 24 bits, so one master id updates every view entry
                        // that shares it, and the name becomes both sFieldName and sFormula.
                        for (int i = 0; i < lstIdNamePair.Count; i++)
                        {
                            for (int j = 0; j < lstFields.Count; j++)
                            {
                                if ((lstFields[j].iFieldId & 16777215) == lstIdNamePair[i].ID)
                                {
                                    lstFields[j].sFieldName = lstFields[j].sFormula = sTemp = lstIdNamePair[i].Name;
                                }
                            }
                        }
                    }
                    dr.Close();
                }
                catch (Exception ex)
                {
                    // A failure here overwrites the first field entry with iFieldId -1 and the
                    // message, instead of adding a new marker.
                    lstFields[0].iFieldId = -1;
                    lstFields[0].sFieldName = ex.Message;
                }
                finally
                {
                    if (cnn != null && cnn.State == ConnectionState.Open)
                    {
                        cnn.Close();
                    }
                }
            }
            #endregion

            #region Merge Document field into view fields

            // Document fields of the voucher type carry the posting, formula, link and account
            // settings that the view rows lack.
            VWVoucherFields[] arrDocFlds = GetDocFields(iVoucherType, iCompId, iLoginId,0);
            int iClCo = 0;
            for (int i = 0; i < lstFields.Count; i++)
            {
                VWVoucherFields[] objDocField;
                // View field 35 is matched to the document field whose id is
                // FixedFields.ClosingBalance3; every other field is matched by equal id.
                if (lstFields[i].iFieldId == 35)
                {
                    objDocField = arrDocFlds.Where(p => p.iFieldId == (int)FixedFields.ClosingBalance3).ToArray();
                }
                else
                {
                    objDocField = arrDocFlds.Where(p => p.iFieldId == lstFields[i].iFieldId).ToArray();
                }
                // Only the first matching document field is used.
                if (objDocField.Length != 0)
                {
                    lstFields[i].sFieldName = objDocField[0].sFieldName;
                    lstFields[i].sFilterCondition = objDocField[0].sFilterCondition;
                    lstFields[i].AccTypes = objDocField[0].AccTypes;
                    // Filter criteria are copied here only for ids with any of these four bits;
                    // the others get theirs in the filter section below.
                    if ((lstFields[i].iFieldId & 16777216) > 0 || (lstFields[i].iFieldId & 67108864) > 0 || (lstFields[i].iFieldId & 33554432) > 0 || (lstFields[i].iFieldId & 134217728) > 0)
                    {
                        lstFields[i].ArrFilterCriteria = objDocField[0].ArrFilterCriteria;
                    }
                    
                    // Mandatory is an OR of view and document: a document flag can set it but
                    // cannot clear a view flag.
                    if (!lstFields[i].bMandatory)
                    {
                        lstFields[i].bMandatory = objDocField[0].bMandatory;
                    }
                    // The view's default wins, and the document default only fills an empty one.
                    if (string.IsNullOrEmpty(lstFields[i].sDefaultValue) && !string.IsNullOrEmpty(objDocField[0].sDefaultValue))
                    {
                        lstFields[i].sDefaultValue = objDocField[0].sDefaultValue;
                    }

                    // These settings always come from the document field, replacing view values,
                    // including the sFormula set from the master name and the iRoundOff read from
                    // the view.
                    lstFields[i].iColMap = objDocField[0].iColMap;
                    lstFields[i].FormulaBehaviour = objDocField[0].FormulaBehaviour;
                    lstFields[i].iAddToNet = objDocField[0].iAddToNet;
                    lstFields[i].iAddToStock = objDocField[0].iAddToStock;
                    lstFields[i].sFormula = objDocField[0].sFormula;
                    lstFields[i].iFieldOrder = objDocField[0].iFieldOrder;
                    lstFields[i].bPostToAccount = objDocField[0].bPostToAccount;
                    lstFields[i].bAllowDebitAccount = objDocField[0].bAllowDebitAccount;
                    lstFields[i].bAllowCreditAccount = objDocField[0].bAllowCreditAccount;
                    lstFields[i].iDebitAccount = objDocField[0].iDebitAccount;
                    lstFields[i].iDebitAccountType = objDocField[0].iDebitAccountType;
                    lstFields[i].iCreditAccount = objDocField[0].iCreditAccount;
                    lstFields[i].iCreditAccountType = objDocField[0].iCreditAccountType;
                    lstFields[i].sDrAccVariable = objDocField[0].sDrAccVariable;
                    lstFields[i].sCrAccVariable = objDocField[0].sCrAccVariable;
                    lstFields[i].iPosition = objDocField[0].iPosition;
                    lstFields[i].iBehaviour = objDocField[0].iBehaviour;
                    lstFields[i].fRoundOffTo = objDocField[0].fRoundOffTo;
                    lstFields[i].iRoundOff = objDocField[0].iRoundOff;
                    lstFields[i].bValueInBaseCurrency = objDocField[0].bValueInBaseCurrency;
                    lstFields[i].bDisplayInBaseCurrency = objDocField[0].bDisplayInBaseCurrency;
                    // A view restrict formula is joined with the document one unless the two are
                    // equal ignoring spaces and case. Document "a>1" and view "b<2" give
                    // "a>1;b<2", with the messages joined the same way, while "x>0" against "X >
                    // 0" keeps the view's alone.
                    if (!String.IsNullOrEmpty(lstFields[i].sRestrictFormula))
                    {
                        if (!string.IsNullOrEmpty(objDocField[0].sRestrictFormula) && lstFields[i].sRestrictFormula.Replace(" ","").ToLower() != objDocField[0].sRestrictFormula.Replace(" ", "").ToLower())
                        {
                            lstFields[i].sRestrictFormula = objDocField[0].sRestrictFormula+";"+ lstFields[i].sRestrictFormula;
                            lstFields[i].sRestrictMessage = string.Format("{0};{1}",
                                    objDocField[0].sRestrictMessage, lstFields[i].sRestrictMessage);
                        }
                    }
                    else
                    {
                        // With no view formula, the document formula and message are taken as they
                        // are.
                        lstFields[i].sRestrictFormula = objDocField[0].sRestrictFormula;
                        lstFields[i].sRestrictMessage = objDocField[0].sRestrictMessage;
                    }
                    // Tag is copied only for fields linked to a master.
                    if (lstFields[i].iMasterTypeId > 0)
                    {
                        lstFields[i].Tag = objDocField[0].Tag;
                    }
                    // Ids 26 and 27 and ids with either of these two bits always take the document
                    // preload; other fields take it only when their own preload is blank.
                    if (lstFields[i].iFieldId == 26 || lstFields[i].iFieldId == 27 || (lstFields[i].iFieldId & 33554432) > 0 || (lstFields[i].iFieldId & 134217728) > 0)
                    {
                        lstFields[i].sPreload = objDocField[0].sPreload;
                    }
                    else if (lstFields[i].sPreload.Trim() == string.Empty && !string.IsNullOrEmpty(objDocField[0].sPreload))
                    {
                        lstFields[i].sPreload = objDocField[0].sPreload;
                    }
                    // The external table and its display and value members are copied together
                    // whenever the document names a table.
                    if (!string.IsNullOrEmpty(objDocField[0].sExternalTableName))
                    {
                        lstFields[i].sExternalTableName = objDocField[0].sExternalTableName;
                        lstFields[i].sExternalDisplayMember = objDocField[0].sExternalDisplayMember;
                        lstFields[i].sExternalValueMember = objDocField[0].sExternalValueMember;
                    }
                    // Document modules replace any modules read for the view field.
                    if (objDocField[0].ArrExternalModules != null)
                    {
                        lstFields[i].ArrExternalModules = objDocField[0].ArrExternalModules;
                    }
                }
                // Each view entry for field 35 is paired with one document field 35, first by
                // LinkId equal to iMasterTypeId, otherwise by position.
                if (lstFields[i].iFieldId == 35)
                {
                    // iClCo counts the field-35 entries seen so far in the view, so the n-th one
                    // can fall back to the n-th document field 35.
                    iClCo++;
                    
                    int tmpInt = 0;
                    int j = 0;
                    for (; j < arrDocFlds.Length; j++)
                    {
                        if (arrDocFlds[j].iFieldId == 35)
                        {
                            // The name is taken from every document field 35 visited, so it ends
                            // as the name of the one where the loop stops.
                            lstFields[i].sFieldName = arrDocFlds[j].sFieldName;
                            tmpInt++;
                            // Tag is cast to LinkDefinition; a matching LinkId makes the field
                            // read-only and brings in the document's link and filter settings.
                            if ((arrDocFlds[j].Tag as LinkDefinition).LinkId == lstFields[i].iMasterTypeId)
                            {
                                lstFields[i].bReadOnly = true;
                                lstFields[i].Tag = arrDocFlds[j].Tag;
                                
                                lstFields[i].iMasterLink = arrDocFlds[j].iMasterLink;
                                lstFields[i].ArrFilterCriteria = arrDocFlds[j].ArrFilterCriteria;
                                
                                break;
                            }
                            else
                            {
                                // Positional fallback: with no master type set, the n-th view
                                // entry takes the n-th document field 35. The second view entry
                                // pairs with the second document entry if that one's link did not
                                // match, and takes its LinkId as iMasterTypeId.
                                if (lstFields[i].iMasterTypeId == 0 && iClCo == tmpInt)
                                {
                                    lstFields[i].bReadOnly = true;
                                    lstFields[i].Tag = arrDocFlds[j].Tag;
                                    
                                    lstFields[i].iMasterLink = arrDocFlds[j].iMasterLink;
                                    lstFields[i].ArrFilterCriteria = arrDocFlds[j].ArrFilterCriteria;
                                    
                                    lstFields[i].iMasterTypeId = (arrDocFlds[j].Tag as LinkDefinition).LinkId;
                                    break;
                                }
                            }
                        }
                    }
                    // The loop ended without a pairing, so the entry is removed, and i is
                    // decremented so the element moving into this slot is still processed.
                    if(j == arrDocFlds.Length)
                    {
                        lstFields.RemoveAt(i--);
                    }
                }
                else if(lstFields[i].iFieldId == 80)
                {
                    // Field 80 is always hidden.
                    lstFields[i].bHidden = true;
                }
                else if(lstFields[i].iFieldId == 24)
                {
                    // Field 24 always gets master type 11.
                    lstFields[i].iMasterTypeId = 11;
                }

            }
            
            // When the document has field-35 entries but the view has none, all of them are
            // inserted right after field 26.
            VWVoucherFields[] arrClsFields = arrDocFlds.Where(p => p.iFieldId == 35).ToArray();
            if (arrClsFields.Length != 0)
            {
                if (lstFields.FindIndex(p => p.iFieldId == 35) == -1)
                {
                    int iTemp = lstFields.FindIndex(p => p.iFieldId == 26);
                    // Insertion needs field 26 present and not first, since FindIndex returns -1
                    // when it is absent and the test requires a positive index.
                    if (iTemp > 0)
                    {
                        lstFields.InsertRange(iTemp + 1, arrClsFields);
                    }
                }
            }

            #endregion

            #region Get filter criteria and associated information of tables

            System.Collections.ArrayList selectedFields = new System.Collections.ArrayList();
            for (int i = 0; i < lstFields.Count; i++)
            {
                // Only fields with none of the four bits read criteria stored for their view
                // field; flagged fields keep the ones copied from the document.
                if ((lstFields[i].iFieldId & 16777216) <= 0 && (lstFields[i].iFieldId & 67108864) <= 0 && (lstFields[i].iFieldId & 33554432) <= 0 && (lstFields[i].iFieldId & 134217728) <= 0)
                {
                    selectedFields.Clear();
                    // The call returns a new list that replaces the cleared one; sCmd is passed by
                    // reference and is reassigned before its next use.
                    selectedFields = ReadLayoutFieldFilterCriteria(GetSuffix(iCompId), (int)lstFields[i].iViewFieldId, fDB, ref sCmd,iCompId);
                    // An empty result keeps any criteria already set, such as those from the
                    // field-35 pairing.
                    if (selectedFields.Count > 0)
                    {
                        lstFields[i].ArrFilterCriteria = (FilterCriteria[])selectedFields.ToArray(typeof(FilterCriteria));
                    }
                }
            }
            #endregion

            #region Get voucher view Info

            VWViewData objViewRecords = new VWViewData();
            // The array holds the same field objects as the list, so the read-only pass below
            // changes them through Fields.
            objViewRecords.Fields = lstFields.ToArray();

            sCmd = string.Format("select iOption from cCore_VoucherViews{0} where iViewId = {1}", GetSuffix(iCompId), iViewId);
            // ExecuteScalar yields null when the view row is missing, and Convert.ToInt32 turns
            // that into 0, leaving all three flags false.
            iVWOption = Convert.ToInt32(fDB.ExecuteScalar(CommandType.Text, sCmd));
            // Bit 2 is BodyReadOnly, bit 1 AuthorizeOnly and bit 4 HideNet; iOption 5 sets
            // AuthorizeOnly and HideNet, and BodyReadOnly is then forced on below.
            objViewRecords.BodyReadOnly = (((iVWOption & 2) > 0) ? (1) : 0) != 0;
            objViewRecords.AuthorizeOnly = (((iVWOption & 1) > 0) ? (1) : 0) != 0;
            objViewRecords.HideNet = (((iVWOption & 4) > 0) ? (1) : 0) != 0;
            // An authorize-only view makes the body and every field except field 1 read-only.
            if (objViewRecords.AuthorizeOnly)
            {
                objViewRecords.BodyReadOnly = true;
                for (int i = 0; i < objViewRecords.Fields.Length; i++)
                {
                    if (objViewRecords.Fields[i].iFieldId != 1)
                    {
                        objViewRecords.Fields[i].bReadOnly = true;
                    }
                }
            }
            return objViewRecords;
            #endregion
        }

        #endregion
    }
}
