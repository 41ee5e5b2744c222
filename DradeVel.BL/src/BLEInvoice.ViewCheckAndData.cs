/*
 * Looks up E-Invoice SQL views for a company and loads their rows into typed lists.
 * IsEInvoiceViewExists queries INFORMATION_SCHEMA.VIEWS, and GetEInvoiceViewNotExistsVouchers,
 * GetEInvoiceData and GetEInvoicePreferencesData each call it before doing anything else. Voucher
 * view names are built from the voucher type and the company's year id. The two data loaders run a
 * query through _BLReg.GetData, map the first result table with _BLGen.ConvertToList, and pass the
 * list through ReturnNullHandledObject. They report the outcome through the ref iStatus and
 * strError parameters and write errors to Focus8GSTBL.log instead of throwing.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        /// <summary>
        /// This method checks whether the E-Invoice view exists or not.
        /// </summary>
        public bool IsEInvoiceViewExists(int CompanyId, string sViewName, ref string strError)
        {
            // Starts false, so a query that yields no DataSet, no table or no rows reports the
            // view as absent; the return value alone cannot tell a missing view from a failed
            // lookup.
            bool IsViewExists = false;
            try
            {
                string sSQLCommand = string.Empty;
                string strErrorText = string.Empty; ;
                DataSet _DataSet = null;
                // Single quotes in the name are doubled so the name stays inside the string
                // literal; a null name becomes an empty string and matches no view.
                sSQLCommand = "SELECT 1 FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME = '" + (sViewName ?? string.Empty).Replace("'", "''") + "'";
                // GetData's error text goes into the local strErrorText and is not copied to
                // strError, so the caller gets a message only when an exception is raised.
                _DataSet = _BLReg.GetData(sSQLCommand, ref strErrorText, CompanyId);
                if (_DataSet != null)
                {
                    if (_DataSet.Tables.Count > 0)
                    {
                        if (_DataSet.Tables[0].Rows.Count > 0)
                        {
                            IsViewExists = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] IsEInvoiceViewExists : " + ex.Message);
                strError = ex.Message;
                // The result is false here too, the same as for a view that does not exist.
                return false;
            }
            return IsViewExists;
        }


      

        /// <summary>
        /// This method Return NULL Handled E-Invoice Class Object  
        /// </summary>
        object ReturnNullHandledObject(object _ObjectName, ref string strError)
        {
            try
            {
                object _ObjectData = _ObjectName;
                // Only the public properties of the passed object's own runtime type are visited,
                // one level deep.
                foreach (var property in _ObjectData.GetType().GetProperties())
                {
                    if (property.PropertyType == typeof(string))
                    {
                        
                        // A null string property is set to an empty string in place, so the same
                        // instance is returned; properties of other types are left untouched.
                        if (property.GetValue(_ObjectData, null) == null)
                        {
                            property.SetValue(_ObjectData, "", null);
                        }
                    }
                }
                return _ObjectData;
            }
            catch (Exception ex)
            {
                // A null argument makes GetType throw and lands here; the null return, with the
                // message in strError, is the failure signal the data loaders test for.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] ReturnNullHandledObject : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }


      

        /// <summary>
        /// Returns the names of the vouchers whose per-year E-Invoice view is not found; the list
        /// is empty when every view exists.
        /// </summary>
        public List<string> GetEInvoiceViewNotExistsVouchers(int iCompanyId,List<EInvoice> _EInvoiceMapping)
        {
            List<string> _EInvViewIsNotExistsVouchers = new List<string>();
            try
            {
                string strError = string.Empty;
                // The year id is read once and reused for each voucher type; for example, voucher
                // type 3328 with year id 5 gives vGST_EInvoice3328_5.
                int _iYearId = FConvert.GetYearId(iCompanyId);
                foreach(EInvoice _EInvoice in _EInvoiceMapping)
                {
                    string _EInvViewName = "vGST_EInvoice" + _EInvoice.iVoucherType.ToString() + "_" + _iYearId.ToString(); ;
                    // A failed lookup also counts as missing, because IsEInvoiceViewExists returns
                    // false in both cases; strError is shared across iterations and never read.
                    if (!IsEInvoiceViewExists(iCompanyId, _EInvViewName, ref strError))
                    {
                        _EInvViewIsNotExistsVouchers.Add(_EInvoice.sVoucherName);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Exceptions, including a null mapping list, are swallowed, so the list may hold only
            // the names gathered before the failure.
            return _EInvViewIsNotExistsVouchers;
        }
        /// <summary>
        /// This method Get E-Invoice Required Data By Company Id.
        /// </summary>
        public List<EInvoiceData> GetEInvoiceData(int iCompanyId, int iVoucherType, string sVoucherNo,
            ref int iStatus, ref string strError)
        {
            List<EInvoiceData> _EInvoiceDataList = new List<EInvoiceData>();
            try
            {
                string strErrorText = string.Empty;
                int _iYearId = FConvert.GetYearId(iCompanyId);

                string _EInvViewName = "vGST_EInvoice" + iVoucherType.ToString() + "_" + _iYearId.ToString();
                if (!IsEInvoiceViewExists(iCompanyId, _EInvViewName, ref strErrorText))
                {
                    
                    // Status 2 marks a missing view, but execution goes on to the query; if the
                    // query then succeeds, iStatus is overwritten with 1.
                    iStatus = 2;
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] " + "E-Invoice view not exists.");
                    
                }

               
                StringBuilder _SQLComm = new StringBuilder();
                // {0} is the year id and {1} the voucher type, so the view and the FX table share
                // one year suffix; the left join keeps lines with no FX row, and ISNULL gives them
                // a rate of 1.
                _SQLComm.AppendFormat("SELECT v.*,ISNULL(fx.fExchangeRate, 1) fExchangeRate FROM vGST_EInvoice{1}_{0} v LEFT JOIN tCore_Data_FX_{0} fx ON fx.iBodyId = v.BodyId",_iYearId, iVoucherType);
                 // The voucher number has its quotes doubled the same way as the view name, and
                 // ordering by BodyId returns the lines in body order.
                 _SQLComm.AppendFormat(" WHERE VoucherType = {0} AND VoucherNo = '{1}' order by v.BodyId", iVoucherType, (sVoucherNo ?? string.Empty).Replace("'", "''"));
                 string _SQLCommText = _SQLComm.ToString();
                DataSet _DataSet = _BLReg.GetData(_SQLCommText, ref strErrorText, iCompanyId); 
                if (_DataSet != null)
                {
                    if (_DataSet.Tables.Count > 0)
                    {
                        DataTable oDataTable = _DataSet.Tables[0];
                        if (oDataTable != null)
                        {
                            // Only the first result table is mapped; with no tables, the initial
                            // empty list is returned and iStatus keeps its incoming value.
                            _EInvoiceDataList = _BLGen.ConvertToList<EInvoiceData>(oDataTable);
                            // Cleared so that any message seen after a null return comes from
                            // ReturnNullHandledObject and not from GetData.
                            strErrorText = string.Empty;
                            object oObject = ReturnNullHandledObject(_EInvoiceDataList, ref strErrorText);
                            if (oObject != null)
                            {
                                _EInvoiceDataList = (List<EInvoiceData>)oObject;
                                iStatus = 1;
                            }
                            else
                            {
                                // Both branches give an empty list with a message in strError; the
                                // second covers a null return that carries no error text.
                                if (!string.IsNullOrEmpty(strErrorText))
                                {
                                    strError = strErrorText;
                                    _EInvoiceDataList = new List<EInvoiceData>();
                                }
                                else
                                {
                                    strError = "E-Invoice table data not exists.";
                                    _EInvoiceDataList = new List<EInvoiceData>();
                                }
                                
                            }
                        }
                    }

                }
                else
                {
                    // A null DataSet gives a null return with GetData's message, unlike the
                    // preferences loader, which returns an empty list in this case.
                    strError = strErrorText;
                    return null;
                    
                }
                
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceData : " + ex.Message);
                strError = ex.Message;
                // Exceptions also give null, so callers must check for null before using the list.
                return null;
            }
            return _EInvoiceDataList;
        }

        /// <summary>
        /// This method Get E-Invoice Preferences Data By Company Id.
        /// </summary>
        public List<EInvoicePreferencesData> GetEInvoicePreferencesData(int iCompanyId,
            ref int iStatus, ref string strError)
        {
            List<EInvoicePreferencesData> _EInvoicePreferencesDataList = new List<EInvoicePreferencesData>();
            try
            {
                string strErrorText = string.Empty;

                // This name has no voucher type or year suffix, so one view is read regardless of
                // year.
                string _EInvViewName = "vGST_EInvoicePreferences";
                if (!IsEInvoiceViewExists(iCompanyId, _EInvViewName, ref strErrorText))
                {
                    
                    // As in GetEInvoiceData, status 2 is set but the query still runs and can set
                    // status 1.
                    iStatus = 2;
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] " + "E-Invoice Preferences view not exists.");

                }

                StringBuilder _SQLComm = new StringBuilder();
                // The whole view is read without a filter, and each row becomes one
                // EInvoicePreferencesData item.
                _SQLComm.AppendFormat("SELECT * FROM vGST_EInvoicePreferences");
                string _SQLCommText = _SQLComm.ToString();
                DataSet _DataSet = _BLReg.GetData(_SQLCommText, ref strErrorText, iCompanyId);
                if (_DataSet != null)
                {
                    if (_DataSet.Tables.Count > 0)
                    {
                        DataTable oDataTable = _DataSet.Tables[0];
                        if (oDataTable != null)
                        {
                            _EInvoicePreferencesDataList = _BLGen.ConvertToList<EInvoicePreferencesData>(oDataTable);
                            strErrorText = string.Empty;
                            object oObject = ReturnNullHandledObject(_EInvoicePreferencesDataList, ref strErrorText);
                            if (oObject != null)
                            {
                                _EInvoicePreferencesDataList = (List<EInvoicePreferencesData>)oObject;
                                iStatus = 1;
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(strErrorText))
                                {
                                    strError = strErrorText;
                                    _EInvoicePreferencesDataList = new List<EInvoicePreferencesData>();
                                }
                                else
                                {
                                    strError = "E-Invoice table data not exists.";
                                    _EInvoicePreferencesDataList = new List<EInvoicePreferencesData>();
                                }
                            }
                        }
                    }

                }
                else
                {
                    // Every failure path in this method, a null DataSet here or an exception
                    // below, ends with an empty list and not null, so callers must use strError
                    // and iStatus to detect failure.
                    strError = strErrorText;
                    _EInvoicePreferencesDataList = new List<EInvoicePreferencesData>();

                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoicePreferencesData : " + ex.Message);
                strError = ex.Message;
                _EInvoicePreferencesDataList = new List<EInvoicePreferencesData>();
            }
            return _EInvoicePreferencesDataList;
        }
    }
}
