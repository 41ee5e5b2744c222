/*
 * Builds and runs per-company SQL for voucher layouts, in tables whose names carry the company
 * suffix. GetEditLayoutFAQuery reads the fields flagged bUpdateFA and groups them by voucher type.
 * It has GenerateVoucherQuery build one SELECT per type over a shared column list, then joins the
 * SELECTs that run into a UNION ALL under an outer SELECT from GetDefaultColumns.
 * RefreshAndUpdateView loads a voucher's views, merges each with the current document fields
 * through RefreshViewFields, and saves them. The remaining methods gather sender email
 * credentials, read a layout field's filter conditions from ProngHorn or a table, and delete
 * chained stock-transfer-out body rows from every table keyed on iBodyId.
 */
#region NameSpaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.DataLayer;

using System.Data.Common;
using System.Data.SqlClient; 



using Focus.DatabaseFactory;




using Microsoft.Practices.EnterpriseLibrary.Data;
using System.IO.Compression;
using Focus.TranSettings.DataStructs;
using FilterCriteria = Focus.Masters.DataStructs.FilterCriteria;

using System.Linq;
using Focus.Transactions.DataStructs;
using Focus.Common.BL;
using System.ServiceModel;
using Focus.TranSettings.BL;
using Focus.Pronghorn.BL;
#endregion

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : Focus.Common.DataStructs.FBase, IVoucherWiz
    {
        /// <summary>
        /// Static, so one list is shared by every VoucherWiz instance in the process rather than
        /// held per object.
        /// </summary>
        public static List<IdNamePair> lstMemoryDB = new List<IdNamePair>();
        /// <summary>
        /// Private and static: visible only inside VoucherWiz but shared by all its instances.
        /// </summary>
        private static List<IdNamePair> m_lstSubLedger = new List<IdNamePair>();
        public static List<IdNamePair> m_lstAllDocFlds = new List<IdNamePair>();
        public static List<IdNamePair> m_lstAllDocSettings = new List<IdNamePair>();

        /// <summary>
        /// Returns a SQL string that lists iBodyId plus one column per distinct FA field name
        /// across all voucher types, or null if any step outside the per-query test throws. The
        /// error is then written to VoucherWizard.txt. The statement is only built and partly
        /// tested here, never run as a whole. strTableName names the customization table that
        /// decides which fields take part.
        /// </summary>
        public String GetEditLayoutFAQuery(Database objDB, Int32 iCompId, String strTableName = "cCore_BRSGridCustomization")
        {

            int iRowCount = 0;
            int i = 0;
            int iVType = -1;

            string sQuery = null;
            String sColumns = null;
            String sSuffix = Focus.Common.DataStructs.FConvert.GetSuffix(iCompId);

            StringBuilder strBulder = null;
            IDataReader dr = null;
            DbCommand objCmd = null;
            List<String> lstQry = null;
            List<Focus.Common.DataStructs.IdNamePair> lstDistinctFields;
            List<VoucherFieldInfo> lstAllFields;
            List<VoucherFieldInfo> lstCurrVoucher;

            try
            {
                // Callers may pass null, and a connection for the company is then opened here.
                if (objDB == null)
                {
                    objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);
                }
                // The first branch takes fields listed in the customization table, matching its
                // iFieldId masked to the low 24 bits (& 16777215) against the voucher field's
                // iUniqueId. The second branch adds every sChequeNo field whatever that table
                // holds. Both branches skip data type ids 7 and 10. "order by 2,3" sorts by
                // voucher type, then field name, so rows of one type arrive together, which the
                // grouping loop below depends on.
                sQuery = string.Format(@"Select iDataTypeId  , vf.iVoucherType, bc.sFieldName,vf.iMasterLink, sDefaultValue, vf.bHeader
                                            from {3} bc
                                            inner join cCore_VoucherFields{0} vf on bc.iFieldId&16777215= vf.iUniqueId
                                            inner join cCore_Fields f on vf.iUniqueId= f.iFieldId
                                            inner join cCore_Vouchers{0} v on vf.iVoucherType= v.iVoucherType
                                            where bUpdateFA=1 and iDataTypeId NOT IN({1},{2})
                                            union all
                                            Select iDataTypeId  , vf.iVoucherType, vf.sFieldName,vf.iMasterLink, sDefaultValue, vf.bHeader
                                            from  cCore_VoucherFields{0} vf 
                                            inner join cCore_Fields f on vf.iUniqueId= f.iFieldId
                                            inner join cCore_Vouchers{0} v on vf.iVoucherType= v.iVoucherType
                                            where bUpdateFA=1 and iDataTypeId NOT IN(7,10) and sFieldName='sChequeNo'
                                            order by 2,3
                                            ", sSuffix, 7, 10, strTableName);

                objCmd = objDB.GetSqlStringCommand(sQuery);

                dr = objDB.ExecuteReader(objCmd);
                // One VoucherFieldInfo per row. Convert.ToInt32 and Convert.ToBoolean throw on
                // DBNull, so a null iMasterLink or bHeader sends control to the outer catch and
                // the method returns null. Null strings become empty.
                lstAllFields = new List<VoucherFieldInfo>();
                while (dr.Read())
                {
                    VoucherFieldInfo objVoucherFieldInfo = new VoucherFieldInfo();
                    objVoucherFieldInfo.DataType = Convert.ToInt32(dr["iDataTypeId"]);            //Data Type Id
                    objVoucherFieldInfo.VoucherType = Convert.ToInt32(dr["iVoucherType"]);        //voucher type

                    objVoucherFieldInfo.FieldName = Convert.ToString(dr["sFieldName"]);           //Field Name
                    objVoucherFieldInfo.MasterLinkId = Convert.ToInt32(dr["iMasterLink"]);        //Master Link
                    objVoucherFieldInfo.DefaultValue = Convert.ToString(dr["sDefaultValue"]);        //Default Value
                    objVoucherFieldInfo.IsHeaderField = Convert.ToBoolean(dr["bHeader"]);           //Is Header Field
                    lstAllFields.Add(objVoucherFieldInfo);
                }
                dr.Close();
                lstCurrVoucher = new List<VoucherFieldInfo>();
                // Distinct (field name, data type) pairs sorted by name, with the data type stored
                // in ID. Grouping here is case-sensitive, while the column builders later skip
                // repeated names case-insensitively. So if "Amount" comes with two data types,
                // only the first pair in this list becomes a column.
                lstDistinctFields = (List<Focus.Common.DataStructs.IdNamePair>)((from p in lstAllFields
                                                                                 group p by new { p.FieldName, p.DataType } into q
                                                                                 select new Focus.Common.DataStructs.IdNamePair(q.Key.DataType, q.Key.FieldName)).OrderBy(r => r.Name)).ToList<Focus.Common.DataStructs.IdNamePair>();


                lstQry = new List<string>();
                // Cuts the type-sorted rows into runs of one voucher type and emits a query when
                // the type changes. For types [3,3,5]: both 3s are collected, the 5 triggers the
                // query for type 3 and starts a new run, and the type 5 query is made after the
                // loop.
                for (int iCnt = 0; iCnt < lstAllFields.Count; iCnt++)
                {
                    if (iVType == -1 || iVType == lstAllFields[iCnt].VoucherType)
                        lstCurrVoucher.Add(lstAllFields[iCnt]);
                    else
                    {
                        GenerateVoucherQuery(lstDistinctFields, lstCurrVoucher, sSuffix, iVType, ref lstQry);
                        lstCurrVoucher.Clear();
                        lstCurrVoucher.Add(lstAllFields[iCnt]);
                    }
                    iVType = lstAllFields[iCnt].VoucherType;
                }
                // Flushes the last run. With no rows at all, this still adds one query for voucher
                // type -1 with an empty field list.
                GenerateVoucherQuery(lstDistinctFields, lstCurrVoucher, sSuffix, iVType, ref lstQry);
                strBulder = new StringBuilder();


                // Each per-type query is test-run inside COUNT(1). One the database rejects is
                // left out, and its message is kept in m_strCatchException, so one broken voucher
                // table does not spoil the whole union.
                for (i = 0; i < lstQry.Count; i++)
                {
                    try
                    {
                        sQuery = string.Format("SELECT COUNT(1) FROM({0})TempTable", lstQry[i]);
                        objCmd = objDB.GetSqlStringCommand(sQuery);
                        objDB.ExecuteScalar(objCmd);
                        // Puts " UNION ALL" before a query only when something is already
                        // appended. So if the first query failed, the text does not start with a
                        // stray UNION ALL.
                        strBulder.AppendFormat("{0}", i > 0 && strBulder.Length > 0 ? " UNION ALL" : string.Empty);
                        strBulder.Append(String.Format("{0}", lstQry[i]));
                    }
                    catch (Exception ex)
                    {
                        m_strCatchException = ex.Message;
                    }
                }

                // GetDefaultColumns uses the same sorted list and the same case-insensitive skip
                // as GenerateVoucherQuery, so the outer bracketed names line up with the aliases
                // in every unioned SELECT.
                sColumns = GetDefaultColumns(lstDistinctFields);
                sQuery = string.Format(" SELECT iBodyId, {0} FROM ({1}) TempTable", sColumns, strBulder.ToString());
            }
            catch (Exception expGen)
            {
                // The log line carries the time and the message. The null return is how callers
                // learn of the failure.
                Focus.Common.DataStructs.FConvert.LogFile("VoucherWizard.txt", string.Format("Create Query GetQuery:\t{0}\t{1}", DateTime.Now, expGen.Message));
                sQuery = null;
            }
            return sQuery;
        }
        /// <summary>
        /// Adds one SELECT for a single voucher type to lstVoucherQuery. It emits a column for
        /// every name in lstFieldName, never only the fields this voucher has, so every per-type
        /// query has the same column count and order for the UNION ALL. A field the voucher lacks
        /// is filled from GetDefaultValue for its data type and aliased with the field name.
        /// </summary>
        private void GenerateVoucherQuery(List<Focus.Common.DataStructs.IdNamePair> lstFieldName, List<VoucherFieldInfo> lstCurrentVoucher, string strSuffix, int iVocuherType, ref List<string> lstVoucherQuery)
        {
            string strLastMaster = string.Empty;
            string sVoucherType = null;
            string strCase = null;
            string[] arr;
            StringBuilder strVoucher = null;

            List<String> lstCoulmns = new List<string>();
            for (int iCnt = 0; iCnt < lstFieldName.Count; iCnt++)
            {
                // The list is sorted by name, so a repeated name (ignoring case) is always
                // adjacent and is skipped here. This keeps one column per name, matching
                // GetDefaultColumns.
                if (strLastMaster.ToLower() == lstFieldName[iCnt].Name.ToLower())
                    continue;
                // A match needs both the name (ignoring case) and the same data type id. A
                // same-named field of another type counts as absent.
                int iIndex = GetFieldIndexInVoucher(lstCurrentVoucher, lstFieldName[iCnt].Name, lstFieldName[iCnt].ID);
                if (iIndex > -1)
                {
                    // Selects the table alias the column is read from: "header" for header fields,
                    // "body" for body fields. Both aliases are defined in the FROM clause built
                    // below.
                    sVoucherType = lstCurrentVoucher[iIndex].IsHeaderField ? "header" : "body";
                    // A Bool field whose default value is longer than 4 characters is read as
                    // comma-separated value/text pairs and turned into a CASE. For "0,No,1,Yes" on
                    // body field bFlag this gives: CASE body.bFlag WHEN 0 THEN 'No' WHEN 1 THEN
                    // 'Yes' END[bFlag]. The loop condition iFCnt + 1 < arr.Length drops a trailing
                    // unpaired element.
                    if (((MasterDataType)lstCurrentVoucher[iIndex].DataType) == MasterDataType.Bool)
                    {
                        if (string.IsNullOrEmpty(lstCurrentVoucher[iIndex].DefaultValue) == false && lstCurrentVoucher[iIndex].DefaultValue.Length > 4)
                        {
                            arr = lstCurrentVoucher[iIndex].DefaultValue.Split(',');
                            strCase = string.Format("CASE {0}.{1}", sVoucherType, lstFieldName[iCnt].Name);
                            for (int iFCnt = 0; iFCnt + 1 < arr.Length; iFCnt += 2)
                            {
                                strCase += string.Format(" WHEN {0} THEN '{1}'", arr[iFCnt], arr[iFCnt + 1]);
                            }
                            strCase += String.Format(" END[{0}]", lstFieldName[iCnt].Name);
                            lstCoulmns.Add(strCase);
                        }
                        else
                        {
                            // A Bool field with a short or empty default value gets the type
                            // default literal, as if the field were missing.
                            lstCoulmns.Add(string.Format("{0}[{1}]", GetDefaultValue(lstFieldName[iCnt].ID), lstFieldName[iCnt].Name));
                        }
                    }
                    else
                    {
                        // Other types read the column directly, using this voucher's own spelling
                        // of the field name.
                        lstCoulmns.Add(String.Format("{0}.{1}", sVoucherType, lstCurrentVoucher[iIndex].FieldName));
                    }
                }
                else
                {
                    // Field not present in this voucher type: constant default under the shared
                    // column name.
                    lstCoulmns.Add(string.Format("{0}[{1}]", GetDefaultValue(lstFieldName[iCnt].ID), lstFieldName[iCnt].Name));
                }
                strLastMaster = lstFieldName[iCnt].Name;
            }
            string sVoucher = strVoucher == null ? string.Empty : strVoucher.ToString();
            // For suffix S and type T, this joins tCore_DataS to tCore_HeaderS on iHeaderId, then
            // LEFT JOINs tCore_HeaderDataTS as header and tCore_DataTS as body. A missing per-type
            // row therefore gives nulls instead of dropping the body. The last placeholder filters
            // on iVoucherType.
            lstVoucherQuery.Add(string.Format(@" SELECT tCore_Data{0}.iBodyId,{1} 
FROM tCore_Data{2}
JOIN tCore_Header{3} ON tCore_Data{4}.iHeaderId = tCore_Header{5}.iHeaderId 
LEFT JOIN tCore_HeaderData{6}{7} header ON header.iHeaderId = tCore_Header{8}.iHeaderId
LEFT JOIN tCore_Data{9}{10} body ON body.iBodyId = tCore_Data{11}.iBodyId
{12}
WHERE iVoucherType = {13}", strSuffix, string.Join(",", lstCoulmns.ToArray()), strSuffix, strSuffix, strSuffix, strSuffix, iVocuherType, strSuffix, strSuffix, iVocuherType, strSuffix, strSuffix, sVoucher, iVocuherType));
        }

        /// <summary>
        /// Builds the outer column list as bracketed names, e.g. [Amount],[sChequeNo]. It uses the
        /// same skip of case-insensitive repeats as GenerateVoucherQuery, so the two lists match
        /// position for position.
        /// </summary>
        private string GetDefaultColumns(List<Focus.Common.DataStructs.IdNamePair> lstFieldName)
        {
            string strLastMaster = string.Empty;
            List<String> lstCoulmns = new List<string>();
            for (int iCnt = 0; iCnt < lstFieldName.Count; iCnt++)
            {
                if (strLastMaster.ToLower() == lstFieldName[iCnt].Name.ToLower())
                    continue;
                lstCoulmns.Add("[" + lstFieldName[iCnt].Name + "]");
                strLastMaster = lstFieldName[iCnt].Name;
            }
            return string.Join(",", lstCoulmns.ToArray());
        }
        /// <summary>
        /// Gets the index of the field in a voucher.
        /// </summary>
        /// <param name="arrFields">The array fields.</param>
        /// <param name="sFieldName">Name of the field.</param>
        /// <returns></returns>
        private int GetFieldIndexInVoucher(List<VoucherFieldInfo> arrFields, String sFieldName, int iId)
        {
            // Linear search in which the first entry matching both the name (ignoring case) and
            // the data type id wins, and -1 means none.
            for (int iFCnt = 0; iFCnt < arrFields.Count; iFCnt++)
            {
                if (arrFields[iFCnt].FieldName.ToLower() == sFieldName.ToLower() && arrFields[iFCnt].DataType == iId)
                {
                    return iFCnt;
                }
            }
            return -1;
        }
        /// <summary>
        /// Gets the default email.
        /// </summary>
        /// <param name="iUserId">The i user id.</param>
        /// <param name="iCompId">The i comp id.</param>        
        /// <returns></returns>
        public IdNamePair[] GetDefaultEmails(Int32 iUserId, Int32 iCompId)
        {
            // The result holds up to three entries, in this order: ID 1 is the user's own email,
            // ID 2 the linked employee's email, ID 3 the email from company preferences. Name
            // holds the address and the third value holds the password. Each entry is added only
            // when found, so the array can be empty.
            string sQuery = null;
            string sSuffix = null;

            Database objDB = null;
            IDataReader objReader = null;
            IdNamePair objIdNP = null;
            List<IdNamePair> lstEmailDetails = null;

            lstEmailDetails = new List<IdNamePair>();
            objDB = DatabaseWrapper.GetDatabase(iCompId, -1, false);
            sSuffix = Focus.Common.DataStructs.FConvert.GetSuffix(iCompId);
            //Get user email

            if (iUserId > 1)
            {
                // Reached only for user ids above 1. The others skip both per-user lookups and get
                // only the preference entry. A row counts only when both email and password are
                // non-empty.
                sQuery = string.Format("SELECT sEmail, sEmailPwd FROM mSec_Users  with (ReadUncommitted) WHERE iUserId = {0} AND LEN(sEmail) > 0 AND LEN(sEmailPwd) > 0", iUserId);
                objReader = objDB.ExecuteReader(CommandType.Text, sQuery);
                if (objReader.Read())
                {
                    // The stored user password is decrypted before it is returned.
                    lstEmailDetails.Add(new IdNamePair(1, Convert.ToString(objReader["sEmail"]), Focus.Common.DataStructs.Encryption.Decrypt(Convert.ToString(objReader["sEmailPwd"]))));
                }
                objReader.Close();

                //Get user employee email if user's email is not set
                try
                {
                    // Runs whether or not entry 1 was found, so both entries can come back. It
                    // links the user to an employee through iLinkId, only for iUserType 1. The
                    // employee password is passed on as read, without decrypting. A failure here
                    // is kept in m_strCatchException and does not stop the method.
                    sQuery = string.Format(@"SELECT vmPay_Employee.sEmail, isnull(vmPay_Employee.sEmailPwd,'')[sEmailPwd]
            FROM vmPay_Employee JOIN mSec_Users  with (ReadUncommitted) on vmPay_Employee.iMasterId = mSec_Users.iLinkId and mSec_Users.iUserType = 1
            WHERE iUserId = {0} AND LEN(vmPay_Employee.sEmail) > 0 AND LEN(vmPay_Employee.sEmailPwd) > 0", iUserId);
                    objReader = objDB.ExecuteReader(CommandType.Text, sQuery);
                    if (objReader.Read())
                    {
                        lstEmailDetails.Add(new IdNamePair(2, Convert.ToString(objReader["sEmail"]), objReader["sEmailPwd"]));
                    }
                }
                catch (Exception expGen)
                {
                    m_strCatchException = expGen.Message;
                }
                finally
                {
                    objReader.Close();
                }
            }
            //Get email from preferences
            sQuery = string.Format("SELECT sValue FROM cCore_PreferenceText{0}  with (ReadUncommitted) WHERE iCategory = {1} AND iFieldId = {2}", sSuffix, (Int32)DictPrefCategory.Email, (Int32)DictPrefEmail.From);
            // The preference entry always gets ID 3. Its password is read from a second preference
            // row in the same email category.
            objIdNP = new IdNamePair();
            objIdNP.ID = 3;
            // A missing preference row makes ExecuteScalar return null, which Convert.ToString
            // turns into an empty string, so the check below leaves the entry out.
            objIdNP.Name = Convert.ToString(objDB.ExecuteScalar(CommandType.Text, sQuery));
            sQuery = String.Format("SELECT sValue FROM cCore_PreferenceText{0}  with (ReadUncommitted) WHERE iCategory = {1} AND iFieldId = {2}", sSuffix, (Int32)DictPrefCategory.Email, (Int32)DictPrefEmail.Password);
            objIdNP.Tag = (String)Convert.ToString(objDB.ExecuteScalar(CommandType.Text, sQuery));
            if (string.IsNullOrEmpty(objIdNP.Name) == false)
                lstEmailDetails.Add(objIdNP);
            return lstEmailDetails.ToArray();
        }

        #region Document Layout Updation when Conversion Fields are changed

        /// <summary>
        /// For each view stored in the voucher settings, merges the view's fields with the current
        /// document fields and saves the view. It returns the IdNamePair each save gives back. It
        /// returns an empty list when the voucher has no views. Any exception goes into sError, and
        /// the list is returned with the views saved before the failure.
        /// </summary>
        public List<IdNamePair> RefreshAndUpdateView(int iVoucherType, int iLoginId, int iLanguageId, int iCompanyId, bool bFromLyte, ref String sError)
        {
            int iCnt = 0;
            VWVoucherFields[] arrDocFields = null;
            VWVoucherFields[] arrViewFields = null;
            VWVoucherSettings objVoucherSetting = null;
            List<IdNamePair> lstViewIds = null;
            IdNamePair objIdName = null;
            VWViewData objViewData = null;

            try
            {
                sError = string.Empty;
                lstViewIds = new List<IdNamePair>();
                objVoucherSetting = LoadVoucherSettings(iVoucherType, iCompanyId, ref sError);
                if (objVoucherSetting.VoucherViews == null || objVoucherSetting.VoucherViews.Length == 0)
                    return lstViewIds;

                // Document fields are read once and reused for every view.
                arrDocFields = GetDocFields(iVoucherType, iCompanyId, iLoginId, iLanguageId);

                for (iCnt = 0; iCnt < objVoucherSetting.VoucherViews.Length; iCnt++)
                {
                    objViewData = GetViewFields(iVoucherType, objVoucherSetting.VoucherViews[iCnt].iViewId, iCompanyId, iLoginId);

                    // bFromLyte only changes how hidden cost-centre and TDS fields are carried
                    // over; see RefreshViewFields.
                    arrViewFields = RefreshViewFields(arrDocFields, objViewData.Fields, bFromLyte);
                    objVoucherSetting.VoucherViews[iCnt].ArrFields = arrViewFields;

                    // Each view is saved on its own as the loop reaches it, so a later failure
                    // does not undo earlier saves.
                    objIdName = SaveVoucherViewFields(objVoucherSetting.VoucherViews[iCnt], iVoucherType, iCompanyId);
                    lstViewIds.Add(objIdName);
                }
            }
            catch (Exception expGen)
            {
                sError = expGen.Message;
            }
            return lstViewIds;
        }

        /// <summary>
        /// Merges a saved view layout with the current document fields and returns the new layout.
        /// View fields still on the document keep their place but take the document's properties.
        /// View fields gone from the document are dropped unless they carry the add-master or
        /// convert-master flag bits and are not grids. Document fields new to the view are
        /// inserted, behaviours are recomputed, and exact duplicates are removed. If either input
        /// is null, an empty array comes back.
        /// </summary>
        public static VWVoucherFields[] RefreshViewFields(VWVoucherFields[] arrDocFields, VWVoucherFields[] arrViewFields, bool bFromLyte = false)
        {
            int iDocCnt = 0;
            int jDocCnt = 0;
            int iPosition = -1;
            VWVoucherFields objVWVF = null;
            List<VWVoucherFields> lstView = null;
            try
            {
                lstView = new List<VWVoucherFields>();
                if (arrDocFields != null && arrViewFields != null)
                {
                    for (jDocCnt = 0; jDocCnt < arrViewFields.Length; jDocCnt++)
                    {
                        //Remove if masters are deleted or AddMasters is turned off or Fields are deleted from Masters
                        for (iDocCnt = 0; iDocCnt < arrDocFields.Length; iDocCnt++)
                        {
                            // A view field matches a document field by id, by field name, or by a
                            // non-empty equal caption. The first document field that matches is
                            // used.
                            if (arrViewFields[jDocCnt].iFieldId == arrDocFields[iDocCnt].iFieldId || arrViewFields[jDocCnt].sFieldName == arrDocFields[iDocCnt].sFieldName || (!string.IsNullOrEmpty(arrViewFields[jDocCnt].sCaption) && arrViewFields[jDocCnt].sCaption == arrDocFields[iDocCnt].sCaption))
                                break;
                        }
                        // The inner loop ran to the end, so no document field matched this view
                        // field.
                        if (iDocCnt >= arrDocFields.Length)
                        {
                            //Removed test field
                            if ((arrViewFields[jDocCnt].iFieldId & Convert.ToInt32(VTFIELDFLAG.ADDMASTERMASK)) > 0 && arrViewFields[jDocCnt].iDataTypeId != (int)MasterDataType.Grid)
                            {
                                objVWVF = new VWVoucherFields(arrViewFields[jDocCnt]);
                                lstView.Add(objVWVF);
                            }
                            // Add master field which is not mapped to any column
                            else if ((arrViewFields[jDocCnt].iFieldId & Convert.ToInt32(VTFIELDFLAG.CONVERTMASTERMASK)) > 0 && arrViewFields[jDocCnt].iDataTypeId != (int)MasterDataType.Grid)
                            {
                                objVWVF = new VWVoucherFields(arrViewFields[jDocCnt]);
                                lstView.Add(objVWVF);
                            }
                            // Unmatched fields never get the document copy below: they are either
                            // kept as they were or dropped.
                            continue;
                        }
                        // The assignments below overwrite these properties from the document
                        // field. Properties not listed keep whatever the constructor took from the
                        // view entry.
                        objVWVF = new VWVoucherFields(arrViewFields[jDocCnt]);

                        objVWVF.bBody = arrDocFields[iDocCnt].bBody;
                        // Hidden is only ever forced on here. A field hidden in the view stays
                        // hidden even if the document shows it.
                        if (arrDocFields[iDocCnt].bHidden)           //If something that field is hidden even in master
                            objVWVF.bHidden = arrDocFields[iDocCnt].bHidden;
                        objVWVF.bMandatory = arrDocFields[iDocCnt].bMandatory;
                        objVWVF.bMandatoryView = arrDocFields[iDocCnt].bMandatoryView;
                        objVWVF.bReadOnly = arrDocFields[iDocCnt].bReadOnly;
                        objVWVF.bSpellCheck = arrDocFields[iDocCnt].bSpellCheck;
                        objVWVF.bWordWrap = arrDocFields[iDocCnt].bWordWrap;
                        objVWVF.iColMap = arrDocFields[iDocCnt].iColMap;
                        objVWVF.iColSpan = arrDocFields[iDocCnt].iColSpan;
                        objVWVF.iDataTypeId = arrDocFields[iDocCnt].iDataTypeId;
                        objVWVF.iFieldId = arrDocFields[iDocCnt].iFieldId;
                        objVWVF.iFieldOrder = arrDocFields[iDocCnt].iFieldOrder;
                        objVWVF.iMasterLink = arrDocFields[iDocCnt].iMasterLink;
                        objVWVF.iMasterTypeId = arrDocFields[iDocCnt].iMasterTypeId;
                        objVWVF.iMaxSize = arrDocFields[iDocCnt].iMaxSize;
                        objVWVF.iNoDecimal = arrDocFields[iDocCnt].iNoDecimal;
                        objVWVF.iPosition = arrDocFields[iDocCnt].iPosition;
                        objVWVF.iPrevDataTypeId = arrDocFields[iDocCnt].iPrevDataTypeId;
                        objVWVF.iRoundOff = arrDocFields[iDocCnt].iRoundOff;
                        objVWVF.sExternalTableName = arrDocFields[iDocCnt].sExternalTableName;
                        objVWVF.sExternalValueMember = arrDocFields[iDocCnt].sExternalValueMember;
                        objVWVF.sExternalDisplayMember = arrDocFields[iDocCnt].sExternalDisplayMember;
                        objVWVF.sMandatoryFields = arrDocFields[iDocCnt].sMandatoryFields;
                        // For ids with the cost-centre or TDS flag bit, bHidden is copied in both
                        // directions. So for these fields, unhiding in the master also unhides
                        // them in the view when bFromLyte is set.
                        if (bFromLyte)
                        {
                            //Hide cost center in lyte, check if it was hidden in master, hide it in voucher design too
                            if ((objVWVF.iFieldId & (int)VTFIELDFLAG.CCMASTERMASK) > 0 || (objVWVF.iFieldId & (int)VTFIELDFLAG.TDSMASTERMASK) > 0)
                                objVWVF.bHidden = arrDocFields[iDocCnt].bHidden;
                        }
                        lstView.Add(objVWVF);
                    }
                    //Adding the fields i.e. new added in the master
                    for (jDocCnt = 0; jDocCnt < arrDocFields.Length; jDocCnt++)
                    {
                        // Finds where this document field already sits in the merged list.
                        // iPosition keeps the index of the last match across outer iterations, so
                        // a new field is placed right after the previous matched one. For view
                        // [A,B] and document [A,X,B]: A matches at 0, X is inserted at 1, giving
                        // [A,X,B]. A new first field goes to index 0 because iPosition starts at
                        // -1.
                        for (iDocCnt = 0; iDocCnt < lstView.Count; iDocCnt++)
                        {
                            // As in the first pass, captions match here only when non-empty.
                            if (lstView[iDocCnt].iFieldId == arrDocFields[jDocCnt].iFieldId || lstView[iDocCnt].sFieldName == arrDocFields[jDocCnt].sFieldName || (!string.IsNullOrEmpty(arrDocFields[jDocCnt].sCaption) && lstView[iDocCnt].sCaption == arrDocFields[jDocCnt].sCaption))
                            {
                                iPosition = iDocCnt;
                                break;
                            }
                        }
                        if (iDocCnt >= lstView.Count)
                        {
                            objVWVF = new VWVoucherFields(arrDocFields[jDocCnt]);
                            lstView.Insert(iPosition + 1, objVWVF);
                        }
                    }
                }
                // First behaviour pass: hidden wins over read-only, which wins over normal.
                if (lstView != null)
                {
                    for (jDocCnt = 0; jDocCnt < lstView.Count; jDocCnt++)
                    {
                        //Deal with Behaviour
                        if (lstView[jDocCnt].bHidden)
                            lstView[jDocCnt].iFieldBehaviour = (Byte)VDFBEHAVIOUR.VDF_HIDDEN;
                        else if (lstView[jDocCnt].bReadOnly)
                            lstView[jDocCnt].iFieldBehaviour = (Byte)VDFBEHAVIOUR.VDF_READONLY;
                        else
                            lstView[jDocCnt].iFieldBehaviour = (Byte)VDFBEHAVIOUR.VDF_NORMAL;
                    }
                }

                // Removes later entries that repeat both the id and the field name of an earlier
                // one, keeping the first. The decrement re-checks the entry that moved into the
                // removed slot.
                if (lstView != null)    //Remove the duplicacy of the fields
                {
                    for (jDocCnt = 0; jDocCnt < lstView.Count; jDocCnt++)
                    {
                        for (iDocCnt = jDocCnt + 1; iDocCnt < lstView.Count; iDocCnt++)
                        {
                            if (lstView[jDocCnt].iFieldId == lstView[iDocCnt].iFieldId && lstView[jDocCnt].sFieldName == lstView[iDocCnt].sFieldName)
                            {
                                lstView.RemoveAt(iDocCnt);
                                iDocCnt--;
                            }
                        }
                    }
                    //Handle behaviours as per the hiding policy
                    for (jDocCnt = 0; jDocCnt < lstView.Count; jDocCnt++)
                    {
                        // After the first pass, a read-only entry already has READONLY or HIDDEN
                        // behaviour. Hidden is applied last, so it always wins.
                        if (lstView[jDocCnt].bReadOnly && lstView[jDocCnt].iFieldBehaviour != (Byte)VDFBEHAVIOUR.VDF_NORMAL)
                            lstView[jDocCnt].iFieldBehaviour = (Byte)VDFBEHAVIOUR.VDF_READONLY;
                        if (lstView[jDocCnt].bHidden)
                            lstView[jDocCnt].iFieldBehaviour = (Byte)VDFBEHAVIOUR.VDF_HIDDEN;
                    }
                }
                // Always a new array built from the merged list.
                return lstView.ToArray();
            }
            catch (Exception)
            {
                // Plain throw passes the exception up with its original stack trace.
                throw;
            }
        }

        #endregion Document Layout Updation when Conversion Fields are changed

        #region Common Code for reading FilterCondition

        /// <summary>
        /// Returns the filter conditions of one layout field as FilterCriteria objects. They come
        /// from ProngHorn when socket use and the voucher wizard flag are both on for the company,
        /// otherwise from the conditions table. The table path clears sError and puts any failure
        /// there, returning the rows read before it. The ProngHorn path leaves sError unchanged.
        /// </summary>
        public static ArrayList ReadLayoutFieldFilterCriteria(string sSuffix, int iFieldId, Database objDB, ref string sError, int iCompId)
        {
            string strQuery = string.Empty;
            FilterCriteria objFilterCriteria = null;
            IDataReader objReader = null;
            ArrayList arrFilterCriteria = null;
            if (ProngHorn.USESOCKET(iCompId) && ProngHorn.GetInitFlags(iCompId).VoucherWizardEnabled)
            {
                arrFilterCriteria = new ArrayList();
                // The ProngHorn result is read by index, and Count() is evaluated on each loop
                // pass.
                var lstVcrFldCondDetails = ProngHorn.LoadFieldFilterCondition(iFieldId, iCompId);
                if (lstVcrFldCondDetails!=null && lstVcrFldCondDetails.Count()>0)
                {
                    for (int iCnt = 0; iCnt < lstVcrFldCondDetails.Count(); iCnt++)
                    {
                        objFilterCriteria = new FilterCriteria();
                        objFilterCriteria.FilterOnColumnValue = lstVcrFldCondDetails[iCnt].FilterOnColumn;
                        objFilterCriteria.FilterOnColumn = lstVcrFldCondDetails[iCnt].FilterOnColumnName;
                        objFilterCriteria.OperatorID = (Int32)lstVcrFldCondDetails[iCnt].Operator;
                        objFilterCriteria.CompareWith = Convert.ToByte(lstVcrFldCondDetails[iCnt].CompareWith);
                        objFilterCriteria.LinkField = lstVcrFldCondDetails[iCnt].LinkField;
                        objFilterCriteria.Conjunction = (Int32)lstVcrFldCondDetails[iCnt].Conjunction;
                        // CompareWith 0 keeps FilterField as text. Any other value stores it as a
                        // numeric id in FilterFieldID.
                        if (objFilterCriteria.CompareWith == 0)
                            objFilterCriteria.FilterField = lstVcrFldCondDetails[iCnt].FilterField;
                        else
                            objFilterCriteria.FilterFieldID = Convert.ToInt32(lstVcrFldCondDetails[iCnt].FilterField);
                        arrFilterCriteria.Add(objFilterCriteria);
                    }
                }
                return arrFilterCriteria;
            }

            try
            {
                sError = string.Empty;
                arrFilterCriteria = new ArrayList();
                // Reads every condition row for the field id from the company's table without
                // waiting on locks.
                strQuery = string.Format("SELECT iFilterOnColumn, sFilterOnColumnName, iOperator, iCompareWith, iFilterField, sLinkField, iConjunction FROM cCore_VoucherFilterConditionDetails{0}  WITH(READUNCOMMITTED) WHERE iField = {1}", sSuffix, iFieldId);
                // The using block disposes the reader even when a row conversion throws.
                using (objReader = objDB.ExecuteReader(CommandType.Text, strQuery))
                {
                    while (objReader.Read())
                    {
                        objFilterCriteria = new FilterCriteria();
                        objFilterCriteria.FilterOnColumnValue = Convert.ToInt32(objReader["iFilterOnColumn"]);
                        objFilterCriteria.FilterOnColumn = Convert.ToString(objReader["sFilterOnColumnName"]);
                        objFilterCriteria.FilterOnColumn = Convert.ToString(objReader["sFilterOnColumnName"]);
                        objFilterCriteria.OperatorID = Convert.ToInt32(objReader["iOperator"]);
                        objFilterCriteria.CompareWith = Convert.ToByte(objReader["iCompareWith"]);
                        objFilterCriteria.LinkField = Convert.ToString(objReader["sLinkField"]);
                        objFilterCriteria.Conjunction = Convert.ToInt32(objReader["iConjunction"]);

                        // The same iFilterField column is read as text or as a number depending on
                        // CompareWith, as in the ProngHorn path.
                        if (objFilterCriteria.CompareWith == 0)
                            objFilterCriteria.FilterField = Convert.ToString(objReader["iFilterField"]);
                        else
                            objFilterCriteria.FilterFieldID = Convert.ToInt32(objReader["iFilterField"]);
                        arrFilterCriteria.Add(objFilterCriteria);
                    }
                    // Setting objReader to null here lets the finally block skip a reader that is
                    // already closed.
                    objReader.Close();
                    objReader = null;
                }
            }
            catch (Exception e)
            {
                sError = e.Message;
            }
            finally
            {
                if (objReader != null && !objReader.IsClosed)
                    objReader.Close();
                objReader = null;
            }

            return arrFilterCriteria;
        }

        #endregion

        #region RemoveInvalidRow
        /// <summary>
        /// Finds stock-transfer-out body rows (iType 0) whose main body is itself an iType 0 row
        /// pointing at another main body. It deletes those bodies from every table keyed on
        /// iBodyId, including each voucher type's own data table. Each DELETE is a separate
        /// command, and failures go to sError.
        /// </summary>
        public void RemoveStockTransferInvalidRow(Database objDb, int iCompanyId, ref string sError)
        {
            string strSql = string.Empty;
            string strBodyId = string.Empty;
            bool bdbflag = false;

            int iCount = 0;
            int iType = 0;

            List<int> lstBodyId = null;
            List<int> lstVoucherType = null;

            IDataReader objReader = null;

            try
            {
                sError = string.Empty;

                // With no connection passed in, one is opened for the company and bdbflag records
                // that.
                if (objDb == null)
                {
                    objDb = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                    bdbflag = true;
                }

                lstBodyId = new List<int>();
                lstVoucherType = new List<int>();
                //Getting the invalid bodies.
                strSql = string.Format(@"SELECT a.iBodyId, h.iVoucherType FROM tCore_Header{0} h 
                                        INNER JOIN tCore_Data{0} a ON h.iHeaderId = a.iHeaderId 
                                        INNER JOIN tCore_Data{0} b ON a.iMainBodyId = b.iBodyId 
                                        AND a.iType = 0 AND b.iType = 0 AND b.iMainBodyId <> 0
                                        WHERE iVoucherClass = {1}", GetSuffix(iCompanyId), (Int32)Focus.Common.DataStructs.VoucherType.STOCKTRANSFEROUT);

                objReader = objDb.ExecuteReader(CommandType.Text, strSql);
                while (objReader.Read())
                {
                    lstBodyId.Add(Convert.ToInt32(objReader["iBodyId"]));
                    iType = Convert.ToInt32(objReader["iVoucherType"]);

                    // Builds the list of distinct voucher types with a linear search, so each
                    // per-type data table is visited once.
                    for (iCount = 0; iCount < lstVoucherType.Count; iCount++)
                    {
                        if (lstVoucherType[iCount] == iType)
                            break;
                    }
                    if (iCount >= lstVoucherType.Count)
                        lstVoucherType.Add(iType);
                }
                objReader.Close();
                objReader.Dispose();
                objReader = null;

                // All found ids go into one comma-separated list used by every DELETE. When
                // nothing was found, the type list is empty and the loop below never runs.
                strBodyId = Focus.Common.DataStructs.FConvert.ArrayToCommaSeparated<int>(lstBodyId.ToArray());

                // Shared tables get the full id list on every pass, so later passes find those
                // rows already gone. Only the per-type table changes with lstVoucherType[iCount].
                for (iCount = 0; iCount < lstVoucherType.Count; iCount++)
                {
                    strSql = string.Format("DELETE FROM tCore_IndtaBodyScreenData{0} WHERE iBodyId IN({1})", GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);

                    strSql = string.Format("DELETE FROM tCore_Indta{0} WHERE iBodyId IN({1})", GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);

                    strSql = string.Format("DELETE FROM tCore_Data_Tags{0} WHERE iBodyId IN({1})", GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);

                    strSql = string.Format("DELETE FROM tCore_Data_FX{0} WHERE iBodyId IN({1})", GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);

                    // Per-type body table, named by the voucher type followed by the company
                    // suffix.
                    strSql = string.Format("DELETE FROM tCore_Data{0}{1} WHERE iBodyId IN({2})", lstVoucherType[iCount], GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);

                    strSql = string.Format("DELETE FROM tCore_DataSkid{0} WHERE iBodyId IN({1})", GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);

                    strSql = string.Format("DELETE FROM tCore_Batch{0} WHERE iBodyId IN({1})", GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);

                    strSql = string.Format("DELETE FROM tCore_Bins{0} WHERE iBodyId IN({1})", GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);

                    strSql = string.Format("DELETE FROM tCore_RFID{0} WHERE iBodyId IN({1})", GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);

                    strSql = string.Format("DELETE FROM tCore_Scheme{0} WHERE iBodyId IN({1})", GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);

                   
                    
                    strSql = string.Format("DELETE FROM tCore_Rma{0} WHERE iBodyId IN({1})", GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);

                    // tCore_Data is cleared last, after all the other tables keyed on the same
                    // iBodyId.
                    strSql = string.Format("DELETE FROM tCore_Data{0} WHERE iBodyId IN({1})", GetSuffix(iCompanyId), strBodyId);
                    objDb.ExecuteScalar(CommandType.Text, strSql);
                }

            }

            catch (Exception expCatch)
            {
                sError = expCatch.Message;
            }
            finally
            {
                // Closes and disposes a reader left open when the read loop threw.
                if (objReader != null)
                {
                    if (!objReader.IsClosed)
                        objReader.Close();
                    objReader.Dispose();
                    objReader = null;
                }
                // Clears only the local reference. The caller's object is untouched, since objDb
                // was passed by value.
                if (bdbflag == true)
                    objDb = null;
            }
        }
        #endregion
    }    
}
