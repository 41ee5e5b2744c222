/*
 * Lists post-dated cheque (PDC) document types and the document types they convert into, as
 * conversion rows for the caller. It reads two account preferences from the company's
 * year-specific preference table, then runs one batch that returns two result sets. The first set
 * gives the configured PDC-to-voucher mappings. The second adds every Receipt or Debit Note
 * voucher type that has no mapping yet. When auditing is enabled, a View entry is written before
 * the work and a ViewSuccess entry after it, both linked by the same log record id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.BL;

namespace Focus.CoreTransaction.BL
{
    public partial class PDCToVoucherConversion : IPDCToVoucherConversion
    {
        /// <summary>
        /// Calendar type passed to both audit log calls.
        /// </summary>
        public CalendarType m_objCalType;
        private Database m_objDB;
        private System.Data.Common.DbConnection m_Connection;
        public bool bInfPresent;
        private Int32 iVoucherDate;
        public ActionSource iAuditSource;
        public Int32 iLogId;
        /// <summary>
        /// When true, both audit entries are written. When false, objUtilities and objSecurityLog
        /// are never created.
        /// </summary>
        public Boolean bAuditLog;
        private Utilities objUtilities;
        private SecurityLog objSecurityLog;
        #region GetDocNames
        /// <summary>
        /// Results, error number and message all come back through the ref parameters. iErrorNo and
        /// strErrorMsg are left untouched on success, so callers should initialise them.
        /// </summary>
        public void GetPDCDocNames(Int32 iCompanyId,Int32 iLanguageId, ref PDCConversionDetails[] arrPDCConversionDet, ref Int32 iErrorNo, ref String strErrorMsg)
        {
            try
            {
                // The id returned by the first log call is fed into the second, so the success
                // entry is recorded against the same record.
                Int32 iLogRecordId = 0;
                if (bAuditLog == true)
                {
                    objUtilities = new Utilities();
                    objSecurityLog = new SecurityLog();
                    objSecurityLog.ActionId = LogActions.PDCToVoucherConversion;
                    objSecurityLog.ActionType = AuditActionType.View;
                    objSecurityLog.LogId = iLogId;
                    objSecurityLog.ModuleId = MenuTypes.Accounts;
                    objSecurityLog.RecordId = 0;
                    objSecurityLog.ScreenId = 0;
                    iLogRecordId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogRecordId, m_objCalType);
                }

                //Open database connection
                m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // This connection is closed in the finally block whether the method succeeds or
                // fails.
                m_Connection = m_objDB.CreateConnection();
                m_Connection.Open();

                //get preferences value
                string sQuery = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", FConvert.GetYearId(iCompanyId), (int)PreferenceTypes.Accounts_Settings, (int)Accounts_SettingsPreferences.AccPDCbands);
                // ExecuteScalar returns null when no preference row exists, and Convert.ToInt32
                // turns that into 0.
                int iAccPDCbands = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sQuery));

                // This value and iAccPDCbands fill the two NOT IN placeholders of the batch below,
                // so those two voucher types are left out of both result sets.
                sQuery = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", FConvert.GetYearId(iCompanyId), (int)PreferenceTypes.Accounts_Settings, (int)Accounts_SettingsPreferences.AccPDCReceive);
                int iAccPDCReceive = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sQuery));

                String sVoucherQuery = String.Empty;
                  // Placeholder {3} is the voucher type mask, and {8} picks the language row.
                  // NULLIF makes an empty translated name fall back to the base voucher name. In
                  // the second query, a type whose masked value equals the short Receipt code gets
                  // DocType Credit, and every other type gets DocType Receipt.
                  sVoucherQuery = string.Format(@"SELECT  iPDCVoucherType,iPDCVoucherType&{3} DocType, PM.iVoucherType, ISNULL(NULLIF(VCLanguage.sVoucherName, ''), VC.sName) AS PDCDocName, 
                                            ISNULL(NULLIF(VCLanguage1.sVoucherName, ''), VC1.sName) as ConvertedDocName, sPrefix, 
                                            VC1.sAbbr as ConvertedDocAbbr FROM cCore_PDCMappingDetails_{0} PM 
                                            inner join cCore_Vouchers_0 VC on PM.iPDCVoucherType=VC.iVoucherType
                                            inner join cCore_Vouchers_0 VC1 on PM.iVoucherType=VC1.iVoucherType
                                            left join cCore_VouchersLanguage_0 VCLanguage on VCLanguage.iVoucherId=VC.iVoucherType AND VCLanguage.iLanguageId = {8}
							                left join cCore_VouchersLanguage_0 VCLanguage1 on VCLanguage1.iVoucherId=VC1.iVoucherType AND VCLanguage1.iLanguageId = {8}
                                            WHERE VC.iVoucherType NOT IN ({6},{7})
                                            SELECT iVoucherType,case iVoucherType&{3} when {1} then {5} else {4} end DocType, ISNULL(NULLIF(VCLanguage.sVoucherName, ''), CV.sName) as sName FROM cCore_Vouchers_{0} CV
                                            left join cCore_VouchersLanguage_0 VCLanguage on VCLanguage.iVoucherId=CV.iVoucherType AND VCLanguage.iLanguageId = {8}
                                            WHERE CV.iVoucherType&{3} IN ({1},{2}) and CV.iVoucherType NOT IN ({6},{7}) order by CV.iVoucherType&{3};
                                ", FConvert.GetYearId(iCompanyId), (int)VoucherValuesTypeShort.Receipt, (int)VoucherValuesTypeShort.DebitNote, (int)VoucherValues.VchTypeMask, (int)VoucherTypes.Receipt, (int)VoucherTypes.Credit, iAccPDCbands, iAccPDCReceive, iLanguageId);

                IDataReader dr = m_objDB.ExecuteReader(CommandType.Text, sVoucherQuery);
                List<PDCConversionDetails> objDoc = new List<PDCConversionDetails>();
                // The first result set holds mapped pairs. chkVoucherNo is false for these rows.
                while (dr.Read())
                {
                    objDoc.Add(new PDCConversionDetails()
                    {
                        PDCDocNo = Convert.ToInt32(dr["iPDCVoucherType"]),
                        PDCDocName = Convert.ToString(dr["PDCDocName"]),
                        ConvertedDocNo = Convert.ToInt32(dr["iVoucherType"]),
                        ConvertedDocName = Convert.ToString(dr["ConvertedDocName"]), //Converted Document Name
                        Prefix = Convert.ToString(dr["sPrefix"]),
                        sAbbr = Convert.ToString(dr["ConvertedDocAbbr"]),
                        chkVoucherNo=false,
                    });
                }
                PDCConversionDetails objDocNos=new PDCConversionDetails();
                // The second result set holds candidate Receipt and Debit Note types, ordered by
                // their masked type.
                if (dr.NextResult())
                {
                    while(dr.Read())
                    {
                        // A type already listed as a mapped PDC document is skipped, so each
                        // PDCDocNo appears at most once.
                        if (objDoc.Where(p => p.PDCDocNo == Convert.ToInt32(dr["iVoucherType"])).Count() <= 0)
                        { objDocNos = new PDCConversionDetails();
                            objDocNos.PDCDocNo = Convert.ToInt32(dr["iVoucherType"]);
                            objDocNos.PDCDocName = Convert.ToString(dr["sName"]);
                            // For these rows ConvertedDocNo holds the derived DocType (Credit or
                            // Receipt), not a target voucher type. chkVoucherNo set to true marks
                            // them as such.
                            objDocNos.ConvertedDocNo = Convert.ToInt32(dr["DocType"]);
                            objDocNos.chkVoucherNo = true;
                            objDoc.Add(objDocNos);
                        }
                    }
                }
                // The reader is closed before the success entry is logged.
                dr.Close();
                dr.Dispose();
                if (bAuditLog == true)
                {
                    objSecurityLog = new SecurityLog();
                    objSecurityLog.ActionId = LogActions.PDCToVoucherConversion;
                    objSecurityLog.ActionType = AuditActionType.ViewSuccess;
                    objSecurityLog.LogId = iLogId;
                    objSecurityLog.ModuleId = MenuTypes.Accounts;
                    objSecurityLog.RecordId = 0;
                    objSecurityLog.ScreenId = 0;
                    objSecurityLog.Source = iAuditSource;
                    iLogRecordId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogRecordId, m_objCalType);
                }
                // The output array is assigned only after every step succeeds. Any exception
                // leaves it null.
                arrPDCConversionDet = objDoc.ToArray();
            }
            catch (Exception objException)
            {
                // Any failure, including a failure while logging, reports -1 with the exception
                // message.
                iErrorNo = -1;
                strErrorMsg = objException.Message;
                arrPDCConversionDet = null;
            }
            finally
            {
                if (m_Connection != null)
                {
                    m_Connection.Close();
                }
                // Clearing the database reference makes the next call fetch a fresh one for its
                // company.
                m_objDB = null;
            }
        }
        #endregion
    }
}
