/*
 * Builds the field definitions for one voucher type and rebuilds a per-company screen-data view.
 * GetExtraFields reads the cCore_VoucherFields rows into VWVoucherFields objects. For each row it
 * calls LoadFieldIncrementalSeries and ReadLayoutFieldFilterCriteria with the plain field id, then
 * ORs a GridRecType value into the id. It attaches external modules, fetched through ProngHorn
 * when its socket and the voucher-wizard flag are on, and otherwise queried from
 * cCore_ExternalModule. When FConvert.IsItSales holds, it appends screen fields from
 * cCore_VoucherScreenFields in the same way. Every table name carries the GetSuffix(company id)
 * suffix, so all queries and the view stay within one company's tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using ExternalModules = Focus.TranSettings.DataStructs.ExternalModules;

using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.DataLayer;
using Focus.Masters.BL;
using System.Collections;
using System.Security.Cryptography;
using System.Security;
using System.Xml.Serialization;
using Focus.Masters.DataStructs;
using Focus.Common.BL;
using System.Data.SqlClient;
using Focus.Pronghorn.BL;

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {
        /// <summary>
        /// Returns the cCore_VoucherFields rows for iVoucherType in iFieldOrder, followed by any
        /// screen fields for sales voucher types. DocFldType changes two things: Report reads the
        /// id from b.iFieldId instead of a.iFieldId, and Layout adds a "Voucher"-prefixed copy
        /// after some body fields. iLanguageId picks the cCore_FieldsLanguage row whose non-empty
        /// sAlias replaces the caption.
        /// </summary>
        private VWVoucherFields[] GetExtraFields(int iVoucherType, Database objDB, int iCompId, DocFieldsType DocFldType, int iLanguageId = 0)
        {

            string strSql = string.Empty;
            string strError = string.Empty;
            // Holds only the series of the row being processed and is reassigned on every
            // iteration.
            List<VWVoucherSeries> objIncrSeries = null;


            // The placeholders are {0} company suffix, {1} voucher type, {2} the table alias whose
            // iFieldId is read, and {3} language id; by the join, b.iFieldId equals a.iUniqueId.
            // The account types come from left-joined mCore_Account rows and fall back to 0 when
            // no account matches. bPostToAccount is 1 when either account id is above 0; for
            // example debit 0 with credit 12 gives 1, while both at 0 or below give 0. The font is
            // wrapped in SQL_ISNULL so the later (byte[]) cast receives a value.
            strSql = String.Format(@"SELECT {2}.iFieldId, bHeader, sFieldName, sCaption, iDataTypeId, iMaxSize, sDefaultValue, 
                                            iDisplayControlType, iCalenderType, iNoDecimal, bDefault, 
                                            dMinimumValue, dMaximumValue, iMasterLink, sGroupName, sEntryValidation, 
                                            sValidationMessage, iDebitAccount, " + FDataLayer.SQL_ISNULL("c.iAccountType", "0") + @"iDrAccountType, iCreditAccount, " + FDataLayer.SQL_ISNULL("d.iAccountType", "0") + @"iCrAccountType, sToolTip, sBannerText, sRegularExpression, sErrorMessage, 
                                            sExternalTableName, sExternalValueMember, sExternalDisplayMember, sFilterCondition, 
                                            sMandatoryFields, sVariableName, iFieldOrder, bHidden, bReadOnly, bMandatory,
                                            bInformationField, bSpellCheck, iBehaviour, bWordWrap, iScrollBar, iColSpan, 
                                            iRowSpan, iCharacterCasing, iTextAlign, " + FDataLayer.SQL_ISNULL("biFont", "0x") + @"biFont, iBackColor, 
                                            bExternalModuleAttached, bRuleAttached, case when iDebitAccount <= 0 and iCreditAccount <= 0 then 0 else 1 end bPostToAccount, ISNULL(sAlias, '') sAlias, ISNULL(bClearDate, 0) bClearDate
                                            FROM cCore_VoucherFields{0} a  with (ReadUncommitted) JOIN cCore_Fields b ON a.iUniqueId=b.iFieldId 
                                            LEFT join mCore_Account c on iDebitAccount = c.iMasterId
                                            LEFT join mCore_Account d on iCreditAccount = d.iMasterId
                                            LEFT JOIN cCore_FieldsLanguage{0} e with (ReadUncommitted)  on a.iUniqueId = e.iFieldId and iLanguageId = {3}
                                            WHERE iVoucherType = {1} order by iFieldOrder", GetSuffix(iCompId), iVoucherType, DocFldType == DocFieldsType.Report ? "b" : "a", iLanguageId);
            IDataReader objRd = null;
            DbCommand objCmd = null;
            List<VWVoucherFields> arrFields = new List<VWVoucherFields>();

            objCmd = objDB.GetSqlStringCommand(strSql);
            // This reader stays open for the whole loop, while further queries for series, filter
            // criteria and external modules run against objDB for each row.
            objRd = objDB.ExecuteReader(objCmd);

            string strAlias = string.Empty;
            while (objRd.Read())
            {
                // The query turns a missing alias into '', so a field with no row for the language
                // keeps its sCaption.
                strAlias = Convert.ToString(objRd["sAlias"]);
                arrFields.Add(new VWVoucherFields
                {
                    bBody = !Convert.ToBoolean(objRd["bHeader"]),
                    iFieldId = Convert.ToInt32(objRd["iFieldId"]),
                    sFieldName = Convert.ToString(objRd["sFieldName"]),
                    sCaption = string.IsNullOrEmpty(strAlias) ? Convert.ToString(objRd["sCaption"]) : strAlias,
                    iDataTypeId = Convert.ToByte(objRd["iDataTypeId"]),
                    iMaxSize = Convert.ToInt32(objRd["iMaxSize"]),
                    sDefaultValue = Convert.ToString(objRd["sDefaultValue"]),
                    iDisplayControlType = Convert.ToByte(objRd["iDisplayControlType"]),
                    iCalenderType = Convert.ToByte(objRd["iCalenderType"]),
                    iNoDecimal = Convert.ToByte(objRd["iNoDecimal"]),
                    bDefault = Convert.ToBoolean(objRd["bDefault"]),
                    dMinimumValue = Convert.ToDouble(objRd["dMinimumValue"]),
                    dMaximumValue = Convert.ToDouble(objRd["dMaximumValue"]),
                    iMasterLink = Convert.ToInt32(objRd["iMasterLink"]),
                    sGroupName = Convert.ToString(objRd["sGroupName"]),
                    sEntryValidation = Convert.ToString(objRd["sEntryValidation"]),
                    sValidationMessage = Convert.ToString(objRd["sValidationMessage"]),
                    iDebitAccount = Convert.ToInt32(objRd["iDebitAccount"]),
                    iDebitAccountType = Convert.ToByte(objRd["iDrAccountType"]),
                    iCreditAccount = Convert.ToInt32(objRd["iCreditAccount"]),
                    iCreditAccountType = Convert.ToByte(objRd["iCrAccountType"]),
                    sToolTip = Convert.ToString(objRd["sToolTip"]),
                    sBannerText = Convert.ToString(objRd["sBannerText"]),
                    sRegularExpression = Convert.ToString(objRd["sRegularExpression"]),
                    sErrorMessage = Convert.ToString(objRd["sErrorMessage"]),
                    sExternalTableName = Convert.ToString(objRd["sExternalTableName"]),
                    sExternalValueMember = Convert.ToString(objRd["sExternalValueMember"]),
                    sExternalDisplayMember = Convert.ToString(objRd["sExternalDisplayMember"]),
                    sFilterCondition = Convert.ToString(objRd["sFilterCondition"]),
                    sMandatoryFields = Convert.ToString(objRd["sMandatoryFields"]),
                    sVariableName = Convert.ToString(objRd["sVariableName"]),
                    iFieldOrder = Convert.ToInt16(objRd["iFieldOrder"]),
                    bHidden = Convert.ToBoolean(objRd["bHidden"]),
                    bReadOnly = Convert.ToBoolean(objRd["bReadOnly"]),
                    bMandatory = Convert.ToBoolean(objRd["bMandatory"]),
                    bInformationField = Convert.ToBoolean(objRd["bInformationField"]),
                    bSpellCheck = Convert.ToBoolean(objRd["bSpellCheck"]),
                    iBehaviour = Convert.ToByte(objRd["iBehaviour"]),
                    bWordWrap = Convert.ToBoolean(objRd["bWordWrap"]),
                    iScrollBar = Convert.ToByte(objRd["iScrollBar"]),
                    iColSpan = Convert.ToByte(objRd["iColSpan"]),
                    iRowSpan = Convert.ToByte(objRd["iRowSpan"]),
                    iCharacterCasing = Convert.ToByte(objRd["iCharacterCasing"]),
                    iTextAlign = Convert.ToByte(objRd["iTextAlign"]),
                    biFont = (byte[])objRd["biFont"],
                    iBackColor = Convert.ToInt32(objRd["iBackColor"]),
                    bExternalModuleAttached = Convert.ToBoolean(objRd["bExternalModuleAttached"]),
                    bRuleAttached = Convert.ToBoolean(objRd["bRuleAttached"]),
                    bPostToAccount = Convert.ToBoolean(objRd["bPostToAccount"]),
                    iVoucherFieldType = (byte)VFieldType.Extra,
                    bClearDate = Convert.ToBoolean(objRd["bClearDate"])
                });


                // From here on, arrFields[arrFields.Count - 1] is the row just added, until a copy
                // is appended further down; iMasterTypeId simply mirrors iMasterLink.
                arrFields[arrFields.Count - 1].iMasterTypeId = arrFields[arrFields.Count - 1].iMasterLink;

                // Runs before the id is tagged, so it receives the plain id. Errors come back in
                // strError rather than as exceptions, and the list is attached only when it holds
                // at least one entry.
                objIncrSeries = LoadFieldIncrementalSeries(arrFields[arrFields.Count - 1].iFieldId, iCompId, objDB, ref strError);
                if (objIncrSeries.Count > 0)
                {
                    arrFields[arrFields.Count - 1].IncrementalSeries = objIncrSeries.ToArray();
                }

                // Also uses the plain id. ArrayList.ToArray(typeof(FilterCriteria)) throws
                // InvalidCastException if any element is not a FilterCriteria.
                ArrayList arrfilcri = ReadLayoutFieldFilterCriteria(GetSuffix(iCompId), arrFields[arrFields.Count - 1].iFieldId, objDB, ref strError, iCompId);
                if (arrfilcri.Count > 0)
                {
                    arrFields[arrFields.Count - 1].ArrFilterCriteria = (FilterCriteria[])arrfilcri.ToArray(typeof(FilterCriteria));
                }
                // Tags the id with GridRecType.Body for body rows and GridRecType.Header for
                // header rows. Because of this, every later lookup by id masks it with
                // Constants.IDMASK.
                arrFields[arrFields.Count - 1].iFieldId = arrFields[arrFields.Count - 1].iFieldId | (arrFields[arrFields.Count - 1].bBody ? (int)GridRecType.Body : (int)GridRecType.Header);

                // The extra copy is made only for layout requests, and only for body fields.
                if (DocFldType == DocFieldsType.Layout && arrFields[arrFields.Count - 1].bBody)
                {
                    // Only Currency, DateTime and Time body fields are duplicated; other types get
                    // a single entry.
                    if (arrFields[arrFields.Count - 1].iDataTypeId == (byte)TblDef.DataType.Currency ||
                        arrFields[arrFields.Count - 1].iDataTypeId == (byte)TblDef.DataType.DateTime ||
                        arrFields[arrFields.Count - 1].iDataTypeId == (byte)TblDef.DataType.Time)
                    {
                        // Appends a copy built from the original entry. From this point,
                        // arrFields[arrFields.Count - 1] is the copy, so the column-width check
                        // and the external modules below are applied to it and not to the
                        // original.
                        arrFields.Add(new VWVoucherFields(arrFields[arrFields.Count - 1]));

                        // sFieldName is set first because it reads the unchanged caption. A
                        // caption of "Rate" gives "Voucher Rate" for both values; swapping these
                        // two lines would produce "Voucher Voucher Rate".
                        arrFields[arrFields.Count - 1].sFieldName = "Voucher " + arrFields[arrFields.Count - 1].sCaption;
                        arrFields[arrFields.Count - 1].sCaption = "Voucher " + arrFields[arrFields.Count - 1].sCaption;
                        // ORs GridRecType.VoucherDate on top of the Body value already in the
                        // copied id, so the copy's id differs from the original's.
                        arrFields[arrFields.Count - 1].iFieldId = arrFields[arrFields.Count - 1].iFieldId | (int)GridRecType.VoucherDate;
                    }
                }

                // ShortText fields get a fixed column width of 180; every other type keeps the
                // width VWVoucherFields starts with.
                if (arrFields[arrFields.Count - 1].iDataTypeId == (byte)TblDef.DataType.ShortText)
                {
                    arrFields[arrFields.Count - 1].iColumnWidth = 180;
                }


                //external modules
                List<ExternalModules> arrExtMod = new List<ExternalModules>();

                // Uses ProngHorn only when both the socket check and VoucherWizardEnabled are
                // true; otherwise it queries the table directly. Both paths use link type 7 and
                // the masked id.
                if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetInitFlags(iCompId).VoucherWizardEnabled)
                {
                    // A null result adds nothing and is treated the same as no modules.
                    var arrExtModRecords = ProngHorn.LoadExternalModule(7, arrFields[arrFields.Count - 1].iFieldId & Constants.IDMASK, iCompId);
                    if (arrExtModRecords != null)
                    {
                        for (int i = 0; i < arrExtModRecords.Length; i++)
                        {
                            arrExtMod.Add(new ExternalModules(arrExtModRecords[i]));
                        }
                    }
                }
                else
                {
                    // A null iAvailableIn is read as 0 so that the Convert.ToInt32 below does not
                    // fail on DBNull.
                    strSql = string.Format(@"SELECT iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder, " + FDataLayer.SQL_ISNULL("iAvailableIn", "0") + @"iAvailableIn FROM cCore_ExternalModule  with (ReadUncommitted) WHERE (iLinkType=7 AND iLinkTypeId={0})",
                        arrFields[arrFields.Count - 1].iFieldId & Constants.IDMASK);

                    IDataReader objDataReader = null;
                    objDataReader = objDB.ExecuteReader(CommandType.Text, strSql);
                    while (objDataReader.Read())
                    {
                        arrExtMod.Add(new ExternalModules
                        {
                            OnEvent = Convert.ToInt32(objDataReader["iOnEvent"]),
                            ButtonCaption = Convert.ToString(objDataReader["sButton"]),
                            ModuleType = Convert.ToInt32(objDataReader["iModuleType"]),
                            ModuleName = Convert.ToString(objDataReader["sModuleName"]),
                            ClassName = Convert.ToString(objDataReader["sClassName"]),
                            FunctionName = Convert.ToString(objDataReader["sFunctionName"]),
                            CallingOrder = Convert.ToInt32(objDataReader["iCallingOrder"]),
                            AvailableIn = Convert.ToInt32(objDataReader["iAvailableIn"])
                        });
                    }
                    // Each row opens its own module reader, so it is closed before the next field
                    // is read.
                    objDataReader.Close();
                }

                // ArrExternalModules is set only when at least one module was found.
                if (arrExtMod.Count > 0)
                {
                    arrFields[arrFields.Count - 1].ArrExternalModules = arrExtMod.ToArray();
                }
            }
            // Closed only after every field row has been processed; the same variable is then
            // reused for the screen-field query.
            objRd.Close();


            // Screen fields are appended only for voucher types that FConvert.IsItSales accepts.
            if (FConvert.IsItSales(iVoucherType))
            {
                string strCaption = string.Empty;
                bool Body = false;
                // Unlike the first query, this one uses inner joins to mCore_Account with -1 read
                // as 0, so a screen field appears only when both its debit and credit ids match an
                // account row. The caption is the alias when one exists, iColMap falls back to -1,
                // and several flags fall back to 0.
                strSql = string.Format(@"SELECT {2}.iFieldId, bFooter, " + FDataLayer.SQL_ISNULL("iColMap", "-1") + @"iColMap, isnull(sAlias, sCaption) sCaption, fDefaultValue, iNoDecimal, bDefault,
                                            dMinimumValue, dMaximumValue, sFormula, sPreload, sRestrictFormula,
                                            iRoundOff, sRestrictMessage, iAddToNet, iAddToStock, iApportion, iPosition, bPostToAccount, bAllowDebitAccount,
                                            bAllowCreditAccount, iDebitAccount, " + FDataLayer.SQL_ISNULL("c.iAccountType", "0") + @"iDrAccountType, iCreditAccount, " + FDataLayer.SQL_ISNULL("d.iAccountType", "0") + @"iCrAccountType, sToolTip, sBannerText, sRegularExpression,
                                            sErrorMessage, sVariableName, iFieldOrder, bHidden, bReadOnly, bMandatory, bInformationField,
                                            " + FDataLayer.SQL_ISNULL("biFont", "0x") + @"biFont, iBackColor, bExternalModuleAttached, bRuleAttached ,iFormulaBehaviour, iNoDecimal, 
                                            bValueInBaseCurrency, ISNULL(bDisplayInBaseCurrency, 0) bDisplayInBaseCurrency, ISNULL(fRoundOffTo, 0) fRoundOffTo, 
                                            ISNULL(bHideNet, 0) bHideNet, ISNULL(sDrAccVariable, '') sDrAccVariable, ISNULL(sCrAccVariable, '') sCrAccVariable
                                            FROM cCore_VoucherScreenFields{0} a  with (ReadUncommitted) JOIN cCore_Fields b ON a.iUniqueId=b.iFieldId
                                            join mCore_Account c  on case iDebitAccount when -1 then 0 else iDebitAccount end = c.iMasterId
                                            join mCore_Account d on case iCreditAccount when -1 then 0 else iCreditAccount end = d.iMasterId
                                            LEFT JOIN cCore_FieldsLanguage{0} e with (ReadUncommitted)  on a.iUniqueId = e.iFieldId and iLanguageId = {3}
                                            WHERE iVoucherType={1} order by iFieldOrder", GetSuffix(iCompId),
                    iVoucherType, DocFldType == DocFieldsType.Report ? "b" : "a", iLanguageId);

                objCmd = objDB.GetSqlStringCommand(strSql);
                objRd = objDB.ExecuteReader(objCmd);

                while (objRd.Read())
                {
                    // A row with bFooter = 0 counts as body.
                    Body = !Convert.ToBoolean(objRd["bFooter"]);
                    strCaption = Convert.ToString(objRd["sCaption"]);
                    // A screen field is skipped when any entry already in the list has the same
                    // caption, including extra fields, "Voucher" copies and earlier screen rows.
                    // For example, an extra field captioned "Discount" hides the screen field
                    // "Discount".
                    if (arrFields.Where(x => x.sCaption == strCaption).ToArray().Length == 0)
                    {
                        // Screen fields are always typed Currency and marked VFieldType.System,
                        // and their numeric fDefaultValue is stored as a string.
                        arrFields.Add(new VWVoucherFields
                        {
                            iFieldId = Convert.ToInt32(objRd["iFieldId"]),
                            bBody = Body,
                            iColMap = Convert.ToInt32(objRd["iColMap"]),
                            sCaption = strCaption,
                            sDefaultValue = Convert.ToString(objRd["fDefaultValue"]),
                            iNoDecimal = Convert.ToByte(objRd["iNoDecimal"]),
                            bDefault = Convert.ToBoolean(objRd["bDefault"]),
                            dMinimumValue = Convert.ToDouble(objRd["dMinimumValue"]),
                            dMaximumValue = Convert.ToDouble(objRd["dMaximumValue"]),
                            sFormula = Convert.ToString(objRd["sFormula"]),
                            sPreload = Convert.ToString(objRd["sPreload"]),
                            sRestrictFormula = Convert.ToString(objRd["sRestrictFormula"]),
                            iRoundOff = Convert.ToByte(objRd["iRoundOff"]),
                            sRestrictMessage = Convert.ToString(objRd["sRestrictMessage"]),
                            iAddToNet = Convert.ToByte(objRd["iAddToNet"]),
                            iAddToStock = Convert.ToByte(objRd["iAddToStock"]),
                            iApportion = Convert.ToInt32(objRd["iApportion"]),
                            iPosition = Convert.ToByte(objRd["iPosition"]),
                            bPostToAccount = Convert.ToBoolean(objRd["bPostToAccount"]),
                            bAllowDebitAccount = Convert.ToBoolean(objRd["bAllowDebitAccount"]),
                            bAllowCreditAccount = Convert.ToBoolean(objRd["bAllowCreditAccount"]),
                            iDebitAccount = Convert.ToInt32(objRd["iDebitAccount"]),
                            iDebitAccountType = Convert.ToByte(objRd["iDrAccountType"]),
                            iCreditAccount = Convert.ToInt32(objRd["iCreditAccount"]),
                            iCreditAccountType = Convert.ToByte(objRd["iCrAccountType"]),
                            sToolTip = Convert.ToString(objRd["sToolTip"]),
                            sBannerText = Convert.ToString(objRd["sBannerText"]),
                            sRegularExpression = Convert.ToString(objRd["sRegularExpression"]),
                            sErrorMessage = Convert.ToString(objRd["sErrorMessage"]),
                            sVariableName = Convert.ToString(objRd["sVariableName"]),
                            iFieldOrder = Convert.ToInt16(objRd["iFieldOrder"]),
                            bHidden = Convert.ToBoolean(objRd["bHidden"]),
                            bReadOnly = Convert.ToBoolean(objRd["bReadOnly"]),
                            bMandatory = Convert.ToBoolean(objRd["bMandatory"]),
                            bInformationField = Convert.ToBoolean(objRd["bInformationField"]),
                            biFont = (byte[])objRd["biFont"],
                            iBackColor = Convert.ToInt32(objRd["iBackColor"]),
                            bExternalModuleAttached = Convert.ToBoolean(objRd["bExternalModuleAttached"]),
                            bRuleAttached = Convert.ToBoolean(objRd["bRuleAttached"]),
                            iVoucherFieldType = (byte)VFieldType.System,
                            iDataTypeId = (byte)TblDef.DataType.Currency,
                            FormulaBehaviour = objRd["iFormulaBehaviour"] == DBNull.Value ? 0 : Convert.ToInt32(objRd["iFormulaBehaviour"]),
                            bValueInBaseCurrency = objRd["bValueInBaseCurrency"] != DBNull.Value && Convert.ToBoolean(objRd["bValueInBaseCurrency"]),
                            bDisplayInBaseCurrency = objRd["bDisplayInBaseCurrency"] != DBNull.Value && Convert.ToBoolean(objRd["bDisplayInBaseCurrency"]),
                            fRoundOffTo = Convert.ToDecimal(objRd["fRoundOffTo"]),
                            bHideNetFromSummary = Convert.ToBoolean(objRd["bHideNet"]),
                            sDrAccVariable = Convert.ToString(objRd["sDrAccVariable"]),
                            sCrAccVariable = Convert.ToString(objRd["sCrAccVariable"]),
                        });

                        // Screen fields have no separate field name in the query, so the caption
                        // is used as the name.
                        arrFields[arrFields.Count - 1].sFieldName = arrFields[arrFields.Count - 1].sCaption;

                        // Body rows (bFooter = 0) are tagged GridRecType.Footer and bFooter = 1
                        // rows GridRecType.SysFooter. Masking with Constants.IDMASK is then needed
                        // for the module lookup below.
                        arrFields[arrFields.Count - 1].iFieldId = arrFields[arrFields.Count - 1].iFieldId | (arrFields[arrFields.Count - 1].bBody ? (int)GridRecType.Footer : (int)GridRecType.SysFooter);

                        // Every body screen field gets a copy for layouts, with no data-type
                        // filter, since all of them were typed Currency above.
                        if (DocFldType == DocFieldsType.Layout && arrFields[arrFields.Count - 1].bBody)
                        {
                            arrFields.Add(new VWVoucherFields(arrFields[arrFields.Count - 1]));

                            // Prefixes the caption of the copy with "Voucher ".
                            arrFields[arrFields.Count - 1].sCaption = "Voucher " + arrFields[arrFields.Count - 1].sCaption;
                            arrFields[arrFields.Count - 1].sFieldName = "Voucher" + arrFields[arrFields.Count - 1].sCaption;
                            // ORs VoucherDate into an id that already carries the Footer value.
                            arrFields[arrFields.Count - 1].iFieldId = arrFields[arrFields.Count - 1].iFieldId | (int)GridRecType.VoucherDate;
                        }

                        //external modules
                        List<ExternalModules> arrExtMod = new List<ExternalModules>();

                        // Same choice as for the extra fields but with link type 6. When a copy
                        // was just added, the modules are attached to the copy.
                        if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetInitFlags(iCompId).VoucherWizardEnabled)
                        {
                            // A null result from ProngHorn leaves the module list empty.
                            var arrExtModRecords = ProngHorn.LoadExternalModule(6, arrFields[arrFields.Count - 1].iFieldId & Constants.IDMASK, iCompId);
                            if (arrExtModRecords != null)
                            {
                                for (int i = 0; i < arrExtModRecords.Length; i++)
                                {
                                    arrExtMod.Add(new ExternalModules(arrExtModRecords[i]));
                                }
                            }
                        }
                        else
                        {
                            // A null iAvailableIn is read as 0 so the conversion below does not
                            // fail.
                            strSql = string.Format(@"SELECT iOnEvent,sButton,iModuleType,sModuleName,sClassName,sFunctionName,iCallingOrder, " + FDataLayer.SQL_ISNULL("iAvailableIn", "0") + @"iAvailableIn FROM cCore_ExternalModule  with (ReadUncommitted) WHERE (iLinkType=6 AND iLinkTypeId={0})",
                                arrFields[arrFields.Count - 1].iFieldId & Constants.IDMASK);

                            IDataReader objDataReader = null;
                            objDataReader = objDB.ExecuteReader(CommandType.Text, strSql);
                            while (objDataReader.Read())
                            {
                                arrExtMod.Add(new ExternalModules
                                {
                                    OnEvent = Convert.ToInt32(objDataReader["iOnEvent"]),
                                    ButtonCaption = Convert.ToString(objDataReader["sButton"]),
                                    ModuleType = Convert.ToInt32(objDataReader["iModuleType"]),
                                    ModuleName = Convert.ToString(objDataReader["sModuleName"]),
                                    ClassName = Convert.ToString(objDataReader["sClassName"]),
                                    FunctionName = Convert.ToString(objDataReader["sFunctionName"]),
                                    CallingOrder = Convert.ToInt32(objDataReader["iCallingOrder"]),
                                    AvailableIn = Convert.ToInt32(objDataReader["iAvailableIn"])
                                });
                            }
                            objDataReader.Close();
                        }

                        // Leaves ArrExternalModules unset when no module was found.
                        if (arrExtMod.Count > 0)
                        {
                            arrFields[arrFields.Count - 1].ArrExternalModules = arrExtMod.ToArray();
                        }
                    }
                }

                // Guards against closing the screen-field reader twice.
                if (objRd != null && !objRd.IsClosed)
                {
                    objRd.Close();
                }
            }

            // The result holds the extra fields in iFieldOrder, each followed by its "Voucher"
            // copy if one was made, and then the screen fields in their own iFieldOrder.
            return arrFields.ToArray();
        }

        /// <summary>
        /// Reads the cCore_VoucherFieldIncrement rows for one field. Exceptions inside the try are
        /// caught, and their message goes into sError. The caller always gets a list back, which
        /// may be empty or hold only the rows read before a failure.
        /// </summary>
        private List<VWVoucherSeries> LoadFieldIncrementalSeries(int iFieldId, int iCompanyId, Database objDB, ref string sError)
        {
            string strSql = string.Empty;
            IDataReader objRd = null;
            DbCommand objCmd = null;
            List<VWVoucherSeries> arrSeries = null;
            try
            {
                // Cleared at the start because callers reuse the same error string across calls;
                // without this, an earlier message would remain after a successful read.
                sError = string.Empty;
                // Created before any query runs, so a failure still returns an empty list instead
                // of null, and the caller's Count check stays valid.
                arrSeries = new List<VWVoucherSeries>();
                // The query has no ORDER BY, so rows come back in whatever order the database
                // returns; iSeq is kept in Sequence.
                strSql = String.Format("SELECT iSeq,iType,sField,iStartPos,iNumChars FROM cCore_VoucherFieldIncrement{0}  with (ReadUncommitted) WHERE iFieldId={1}", GetSuffix(iCompanyId), iFieldId & Constants.IDMASK);

                objCmd = objDB.GetSqlStringCommand(strSql);
                objRd = objDB.ExecuteReader(objCmd);

                while (objRd.Read())
                {
                    arrSeries.Add(new VWVoucherSeries
                    {
                        Sequence = Convert.ToByte(objRd["iSeq"]),
                        Type = Convert.ToInt16(objRd["iType"]),
                        FieldValue = objRd["sField"].ToString(),
                        NumberOfChars = Convert.ToInt16(objRd["iNumChars"]),
                        StartPosition = Convert.ToInt16(objRd["iStartPos"])
                    });
                }
                objRd.Close();
            }
            catch (Exception ex)
            {
                sError = ex.Message;
            }
            finally
            {
                // Runs on both the success and the failure path, closing the reader if it is still
                // open and disposing the reader and the command.
                if (objRd != null)
                {
                    if (!objRd.IsClosed)
                    {
                        objRd.Close();
                    }
                    objRd.Dispose();
                    objRd = null;
                }
                if (objCmd != null)
                {
                    objCmd.Dispose();
                    objCmd = null;
                }
            }
            return arrSeries;
        }

        /// <summary>
        /// Drops and recreates vCore_ScreenData for the company, with one pair of columns for each
        /// distinct (iColMap, sCaption) pair among non-footer screen fields.
        /// </summary>
        private void CreateScreenDataView(Database objDB, int iCompId)
        {
            // DISTINCT runs over the column-and-caption pair, so one iColMap with two captions
            // yields two column pairs.
            string strSql = string.Format(@"select distinct iColMap, sCaption from 
                                cCore_VoucherScreenFields{0} a  with (ReadUncommitted) join cCore_Fields b  with (ReadUncommitted) 
                                on a.iUniqueId = b.iFieldId 
                                where bFooter = 0", GetSuffix(iCompId));
            IDataReader objRd = null;
            DbCommand objCmd = null;

            objCmd = objDB.GetSqlStringCommand(strSql);
            objRd = objDB.ExecuteReader(objCmd);
            int ColMap = 0;
            string Caption = string.Empty;
            List<IdNamePair> idName = new List<IdNamePair>();
            while (objRd.Read())
            {
                ColMap = Convert.ToInt32(objRd["iColMap"]);
                Caption = objRd["sCaption"].ToString();
                idName.Add(new IdNamePair(ColMap, Caption));

            }
            objRd.Close();

            StringBuilder sBuild = new StringBuilder("");
            for (int i = 0; i < idName.Count; i++)
            {
                // Doubles every "]" so the caption can sit inside a bracketed identifier; a null
                // caption becomes an empty name.
                string strColName = (idName[i].Name ?? string.Empty).Replace("]", "]]");
                // Each fragment starts with a comma so it follows b.iBodyId. For ID 3 and caption
                // "Disc" it appends ", " then SQL_ISNULL(mInput3, 0) named [Disc] and
                // SQL_ISNULL(mVal3, 0) named [DiscVal].
                sBuild.Append(string.Format(", " + FDataLayer.SQL_ISNULL("mInput{0}", "0") + "[{1}], " + FDataLayer.SQL_ISNULL("mVal{0}", "0") + "[{1}Val]", idName[i].ID, strColName));
            }

            // The right join keeps every tCore_Data row, and rows without screen data show 0
            // through the null fallbacks. With no screen fields the view selects only iBodyId.
            strSql = string.Format(@"create view vCore_ScreenData{1} as 
                                    select b.iBodyId {0} 
                                    from tCore_IndtaBodyScreenData{1} a  with (ReadUncommitted) right join tCore_Data{1} b 
                                    on a.iBodyId = b.iBodyId", sBuild.ToString(), GetSuffix(iCompId));

            // The existing view must be dropped first, because CREATE VIEW fails when a view of
            // that name already exists. Only the view with this company's suffix is touched.
            objDB.ExecuteNonQuery(CommandType.Text, string.Format("IF  EXISTS (SELECT * FROM sys.views WHERE object_id = OBJECT_ID(N'vCore_ScreenData{0}') ) DROP VIEW vCore_ScreenData{0}", GetSuffix(iCompId)));
            objDB.ExecuteNonQuery(CommandType.Text, strSql);
        }
    }
}
