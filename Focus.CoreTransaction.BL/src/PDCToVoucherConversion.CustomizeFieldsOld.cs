/*
 * Builds the list of columns a PDC grid screen can show by merging three sources: a fixed set of
 * SQL column expressions, document fields read through VoucherWiz, and the widths and positions
 * saved in cCore_PDCGridCustomization for the requested screen type. GetPDCCustomizeFields_old
 * first reads the fixed fields left-joined to their saved settings. It then appends header, body
 * and master fields whose names are not yet listed. Finally a parameterised query pulls saved
 * settings for every entry still marked as not existing. Entries are matched by sFieldName
 * throughout, so the first entry added under a name wins; errors go to strErrorMsg instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.RD.BL;
using Focus.RD.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.BL;
using Focus.CoreMasters.BL;
using Focus.Masters.BL;

using miscDS = Focus.CoreTransaction.DataStructs;
using franchiseDS = Focus.TranSettings.DataStructs;
using transDS = Focus.Transactions.DataStructs;
using coreMastersDS = Focus.CoreMasters.DataStructs;
using Focus.TranSettings.BL;
using Focus.Masters.DataStructs;

namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// Summary description for PDC2Vouchers.
    /// </summary>
    public partial class PDCToVoucherConversion : IPDCToVoucherConversion
    {
        /// <summary>
        /// Getting PDC Customize Fields 
        /// </summary>
        public miscDS.PDCGridCustomization[] GetPDCCustomizeFields_old(miscDS.GetGridCustomizationFields objGridCustomizationFields, Int32 iCompanyId, ref String strErrorMsg, int iLanguageId)
        {
            Database DatabaseInstance = DatabaseWrapper.GetDatabase(iCompanyId);
            // Declared outside the try so that the catch path can still return whatever entries
            // were collected before a failure.
            List<miscDS.PDCGridCustomization> lstPDCGridCustomize = new List<miscDS.PDCGridCustomization>();

            using (DbConnection objCnn = DatabaseInstance.CreateConnection())
            {
                miscDS.PDCGridCustomization objPDCGridCustomization = null;
                try
                {
                    DbCommand oDbCommand = null;
                    oDbCommand = DatabaseInstance.DbProviderFactory.CreateCommand();
                    oDbCommand.CommandType = CommandType.Text;
                    String strQuery = "";

                    VoucherWiz objWiz = new VoucherWiz();

                    // Fetches the field definitions for document 5888 into header, and keeps in
                    // header1 the fields with iMasterTypeId above 2 and iVoucherFieldType 0.
                    Focus.TranSettings.DataStructs.VWVoucherFields[] header = objWiz.GetDocFields(5888, iCompanyId, 0,iLanguageId);
                    Focus.TranSettings.DataStructs.VWVoucherFields[] header1 = header.Where(p => p.iMasterTypeId > 2 && p.iVoucherFieldType == 0)
                        .ToArray();
                    // Narrows header to fields whose iFieldId has at least one of the bits
                    // 0x1000000, 0x2000000, 0x4000000 or 0x8000000 set, and drops iDataTypeId 12.
                    // For example, iFieldId 0x2000005 passes and 0x0000005 does not. header1 was
                    // taken before this narrowing, so a field can sit in both arrays; whichever
                    // loop reaches it first adds it.
                    header =
                        header.Where(
                            p => ((p.iFieldId & 0x1000000) > 0 || (p.iFieldId & 0x2000000) > 0 || (p.iFieldId & 0x4000000) > 0 || (p.iFieldId & 0x8000000) > 0)
                                 && p.iDataTypeId != 12)
                                 .ToArray();

                    // The same two filters are applied to document 7168, giving body and body1;
                    // body1 again sees every field because it is taken before body is narrowed.
                    Focus.TranSettings.DataStructs.VWVoucherFields[] body = objWiz.GetDocFields(7168, iCompanyId, 0,iLanguageId);
                    Focus.TranSettings.DataStructs.VWVoucherFields[] body1 = body.Where(p => p.iMasterTypeId > 2 && p.iVoucherFieldType == 0).ToArray();
                    body = body.Where(p => ((p.iFieldId & 0x1000000) > 0 || (p.iFieldId & 0x2000000) > 0 || (p.iFieldId & 0x4000000) > 0 || (p.iFieldId & 0x8000000) > 0) && p.iDataTypeId != 12).ToArray();

                    // FieldList holds twelve fixed rows plus one iFaTag row for each matching
                    // preference row, which may be none or several. {1} is the year id from
                    // FConvert.GetYearId, so table names point at that year's tables. Each row is
                    // left-joined to saved settings for the screen type in {0}. bExist is 1 only
                    // when a saved row matched, because an unmatched join leaves sFieldName NULL
                    // and isnull turns it into ''. UNION removes only exact duplicate rows, so
                    // CrAccount and CustomerAccount both stay although they share
                    // mCore_Account.sName.
                    strQuery = string.Format(@" Select CAST( case isnull(cCore_PDCGridCustomization.sFieldName,'') 
                                                    when '' then 0 else 1 end as bit) bExist ,* from (
                                                                      Select 1 iFieldId, 'tCore_Data_{1}.iBodyId' as sInternalFieldName,'iBodyId' as sFieldName,'iBodyId' sHeaderText
                                                    union 
                                                    Select 2,'tCore_Header_{1}.sVoucherNo','sVoucherNo','Number'                                                   
                                                    union 
                                                    Select 3,'tCore_Header_{1}.iDueDate','iDueDate', 'Maturity Date'
                                                    union 
                                                    Select 4,'CASE WHEN mAmount1 < 0 THEN tCore_Data_{1}.iBookNo ELSE tCore_Data_{1}.iCode END ','CreditAccount','Credit Account'
                                                    union 
                                                    select 5,'mCore_Account.sName','CrAccount','CrAccount'
                                                    
                                                    union
                                                    Select 6,'case when mAmount1>0 then mAmount1 else 0 end','CreditAmt','Amount'
                                                    union 
                                                    Select 7,'ReassignedVNo','ReassignedVNo','ReassignedVNo'
                                                    union
                                                    Select 8,'case when mAmount1<0 then -(mAmount1) else 0 end ','DebitAmt','Debit Amount'
                                                    union 
                                                    Select 9,'CASE WHEN mAmount1 > 0 THEN tCore_Data_{1}.iBookNo ELSE tCore_Data_{1}.iCode END ','DebitAccount','Debit Account'
                                                    union
                                                    Select 10,'tCore_Data_{1}.iTransactionId ','iTransactionId','iTransactionId'
                                                    union
                                                    Select 11,'tCore_Data_{1}.bUpdateFA','UpdateFA','Update FA'   
                                                    union
                                                    select 12,'mCore_Account.sName','CustomerAccount','Customer Account'                                                   
                                                union 
                                                    Select 13,'tCore_Data_{1}.iFaTag ','iFaTag',sMasterName  
                                                    from cCore_PreferenceVal_{1}
                                                    inner join cCore_MasterDef on cCore_PreferenceVal_{1}.iValue= cCore_MasterDef.iMasterTypeId
                                                    where iCategory=0 and iFieldId=0
                                                    ) As FieldList
                                                    left join cCore_PDCGridCustomization on FieldList.sFieldName=cCore_PDCGridCustomization.sFieldName
                                                   and cCore_PDCGridCustomization.iScreenTypeId= {0} order by cCore_PDCGridCustomization.iColumnIndex
                                                                                 ", objGridCustomizationFields.iScreenTypeId, FConvert.GetYearId(iCompanyId));
                    // Replaces the command created earlier; only this one is executed.
                    oDbCommand = DatabaseInstance.GetSqlStringCommand(strQuery);

                    using (IDataReader sqlReader = DatabaseInstance.ExecuteReader(oDbCommand))
                    {
                        if (sqlReader != null)
                        {
                            while (sqlReader.Read())
                            {
                                objPDCGridCustomization = new miscDS.PDCGridCustomization();

                                objPDCGridCustomization.iScreenTypeId = objGridCustomizationFields.iScreenTypeId;
                                objPDCGridCustomization.sFieldName = Convert.ToString(sqlReader["sFieldName"]);
                                objPDCGridCustomization.sHeaderText = Convert.ToString(sqlReader["sHeaderText"]);
                                objPDCGridCustomization.InternalFieldName = Convert.ToString(sqlReader["sInternalFieldName"]);
                                // bExist is cast to bit in the SQL, so it converts straight to a
                                // bool.
                                objPDCGridCustomization.Exist = Convert.ToBoolean(sqlReader["bExist"]);

                                // Width and column index are copied only when the join found a
                                // saved row; otherwise they keep the PDCGridCustomization
                                // defaults.
                                if (sqlReader["iWidth"] != System.DBNull.Value)
                                {
                                    objPDCGridCustomization.iWidth = Convert.ToInt32(sqlReader["iWidth"]);
                                }
                                if (sqlReader["iColumnIndex"] != System.DBNull.Value)
                                {
                                    objPDCGridCustomization.iColumnIndex = Convert.ToInt32(sqlReader["iColumnIndex"]);
                                }
                                lstPDCGridCustomize.Add(objPDCGridCustomization);
                            }
                        }
                        sqlReader.Close();
                        oDbCommand.Connection.Close();
                    }
                    // Holds the prefix placed in front of each added field's name and is
                    // reassigned before every use.
                    String schema = String.Empty;
                    foreach (var objVF in header)
                    {

                        // Skips names already listed, so a fixed field overrides a document field
                        // with the same sFieldName, and header entries override body ones.
                        if (lstPDCGridCustomize.Where(p => p.sFieldName == objVF.sFieldName).Count() <= 0)
                        {
                            // Both branches build the same vCore_TranData_{year}. prefix, so bBody
                            // does not change the result; for example, year id 3 and field F give
                            // vCore_TranData_3.F.
                            if (objVF.bBody)
                            {
                                schema = String.Format("vCore_TranData_{0}.", FConvert.GetYearId(iCompanyId));
                            }
                            else
                            {
                                schema = String.Format("vCore_TranData_{0}.", FConvert.GetYearId(iCompanyId));
                            }
                            // Added fields get column index 0, so after the final sort they come
                            // ahead of fields with a saved positive index unless the second query
                            // below supplies one.
                            var iColumnIndex = 0;
                            lstPDCGridCustomize.Add(new miscDS.PDCGridCustomization() { Exist = false, iFieldId = objVF.iFieldId, InternalFieldName = schema + objVF.sFieldName, sFieldName = objVF.sFieldName, sHeaderText = objVF.sCaption, DataType = (int)objVF.iDataTypeId, iColumnIndex = iColumnIndex });
                        }
                    }
                    foreach (var objVF in body)
                    {

                        // Body fields are merged the same way, and only under names that no fixed
                        // or header field has taken.
                        if (lstPDCGridCustomize.Where(p => p.sFieldName == objVF.sFieldName).Count() <= 0)
                        {
                            if (objVF.bBody)
                            {
                                schema = String.Format("vCore_TranData_{0}.", FConvert.GetYearId(iCompanyId));

                            }
                            else
                            {
                                schema = String.Format("vCore_TranData_{0}.", FConvert.GetYearId(iCompanyId));
                            }
                            var iColumnIndex = 0;
                            lstPDCGridCustomize.Add(new miscDS.PDCGridCustomization() { Exist = false, iFieldId = objVF.iFieldId, InternalFieldName = schema + objVF.sFieldName, sFieldName = objVF.sFieldName, sHeaderText = objVF.sCaption, DataType = (int)objVF.iDataTypeId, iColumnIndex = iColumnIndex }); ;
                        }
                    }

                    foreach (var objVF in header1)
                    {
                        // Master fields use the master's name column aliased by the field
                        // name, so for master X and field F the internal name is "X.sName F".
                        if (lstPDCGridCustomize.Where(p => p.sFieldName == objVF.sFieldName).Count() <= 0)
                        {
                            // The error text this lookup may write into strErrorMsg is overwritten
                            // with an empty string once the try block completes.
                            string sInternalFieldName = new MasterCommon().GetMasterNameByMasterTypeId(objVF.iMasterTypeId, iCompanyId, ref strErrorMsg);
                            schema = String.Format("{0}.sName", sInternalFieldName);
                            var iColumnIndex = 0;
                            lstPDCGridCustomize.Add(new miscDS.PDCGridCustomization() { Exist = false, iFieldId = objVF.iFieldId, InternalFieldName = schema + " " + objVF.sFieldName, sFieldName = objVF.sFieldName, sHeaderText = objVF.sCaption, DataType = (int)objVF.iDataTypeId, iColumnIndex = iColumnIndex });
                        }
                    }
                    foreach (var objVF in body1)
                    {
                        // Body master fields follow the same rule as header1 and add only names
                        // still absent.
                        if (lstPDCGridCustomize.Where(p => p.sFieldName == objVF.sFieldName).Count() <= 0)
                        {
                            string sInternalFieldName = new MasterCommon().GetMasterNameByMasterTypeId(objVF.iMasterTypeId, iCompanyId, ref strErrorMsg);
                            schema = String.Format("{0}.sName", sInternalFieldName);
                            var iColumnIndex = 0;
                            lstPDCGridCustomize.Add(new miscDS.PDCGridCustomization() { Exist = false, iFieldId = objVF.iFieldId, InternalFieldName = schema + " " + objVF.sFieldName, sFieldName = objVF.sFieldName, sHeaderText = objVF.sCaption, DataType = (int)objVF.iDataTypeId, iColumnIndex = iColumnIndex });
                        }
                    }
                    // Skips the second lookup when no entries were collected.
                    if (lstPDCGridCustomize != null && lstPDCGridCustomize.Count > 0)
                    {
                        IDataReader sqlReaderExtraFileds = null;
                        StringBuilder sbInternalFieldNames = new StringBuilder();
                        sbInternalFieldNames.Append(string.Format(@"SELECT  iScreenTypeId, sFieldName, sHeaderText, iWidth, iColumnIndex 
                                                        FROM cCore_PDCGridCustomization where iScreenTypeId={0} and sFieldName in (", objGridCustomizationFields.iScreenTypeId));
                        bool bIsFirstColumn = true;
                        List<string> lstFieldNameValues = new List<string>();
                        // Every entry still marked as not existing adds one parameter named by its
                        // position; for example, three names give IN
                        // (@sFieldName0,@sFieldName1,@sFieldName2). This includes fixed fields
                        // that had no saved row in the first query.
                        foreach (string strColumnName in lstPDCGridCustomize.Where(p => p.Exist == false).Select(p => p.sFieldName).ToArray())
                        {
                            string strParamName = "@sFieldName" + lstFieldNameValues.Count;
                            if (bIsFirstColumn)
                            {
                                sbInternalFieldNames.Append(strParamName);
                            }
                            else
                            {
                                sbInternalFieldNames.Append("," + strParamName);
                            }
                            lstFieldNameValues.Add(strColumnName);
                            bIsFirstColumn = false;
                        }

                        // If every entry already exists, the list holds only NULL, so the query
                        // runs and returns no rows.
                        if (bIsFirstColumn)
                        {
                            sbInternalFieldNames.Append("NULL");
                        }
                        sbInternalFieldNames.Append(")");

                        DbCommand oExtraFieldsCommand = DatabaseInstance.GetSqlStringCommand(sbInternalFieldNames.ToString());
                        // Parameter names are rebuilt from the same index, so each one matches the
                        // placeholder already written into the query text.
                        for (int iParamIndex = 0; iParamIndex < lstFieldNameValues.Count; iParamIndex++)
                        {
                            DatabaseInstance.AddInParameter(oExtraFieldsCommand, "@sFieldName" + iParamIndex, DbType.String, lstFieldNameValues[iParamIndex]);
                        }

                        sqlReaderExtraFileds = DatabaseInstance.ExecuteReader(oExtraFieldsCommand);

                        // For each saved row, the first entry with that sFieldName is removed and
                        // appended again with Exist set and the saved width and column index. This
                        // moves the entry to the end of the list, which decides its place among
                        // equal indexes after the final sort. The FindAll check keeps First from
                        // throwing when no entry matches. A NULL width or index makes
                        // Convert.ToInt32 throw, and the catch below turns that into strErrorMsg.
                        while (sqlReaderExtraFileds.Read())
                        {
                            if (lstPDCGridCustomize.FindAll(delegate(miscDS.PDCGridCustomization objRef) { return objRef.sFieldName == Convert.ToString(sqlReaderExtraFileds["sFieldName"]); }).Count >= 1)
                            {
                                miscDS.PDCGridCustomization objPDCGridCustExist = lstPDCGridCustomize.Where(p => p.sFieldName == Convert.ToString(sqlReaderExtraFileds["sFieldName"])).First();

                                lstPDCGridCustomize.Remove(lstPDCGridCustomize.Where(p => p.sFieldName == Convert.ToString(sqlReaderExtraFileds["sFieldName"])).First());
                                objPDCGridCustExist.Exist = true;
                                objPDCGridCustExist.iWidth = Convert.ToInt32(sqlReaderExtraFileds["iWidth"]);
                                objPDCGridCustExist.iColumnIndex = Convert.ToInt32(sqlReaderExtraFileds["iColumnIndex"]);
                                lstPDCGridCustomize.Add(objPDCGridCustExist);
                            }
                        }
                        sqlReaderExtraFileds.Close();
                        sqlReaderExtraFileds.Dispose();
                    }

                    // Cleared only when the whole try block succeeds, so a caller can treat a
                    // non-empty message as failure.
                    strErrorMsg = "";
                }
                catch (Exception e)
                {
                    // The list collected so far is still returned below, so a caller may receive a
                    // partial list together with the message.
                    strErrorMsg = e.Message;
                }
                finally
                {
                    if (objCnn.State == ConnectionState.Open)
                        objCnn.Close();
                }
                // OrderBy is a stable sort, so entries sharing an iColumnIndex keep their list
                // order. For example, new fields at 0 stay ahead of saved fields at 1 and 2, in
                // the order they were added.
                return lstPDCGridCustomize.OrderBy(p => p.iColumnIndex).ToArray();
            }
        }
    }
}
