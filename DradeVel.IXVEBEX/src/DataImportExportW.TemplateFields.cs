/*
 * Builds the column lists and drop-down choices that an Excel import/export template needs for
 * masters and vouchers. Field lists come from master and voucher definition tables queried through
 * objBLReg.GetData, from the VoucherWiz and MasterGeneration business classes, or from fixed rows
 * placed ahead of queried ones. Drop-down methods turn a caption or column type into a list of
 * strings, mostly "iMasterId-sName" pairs read from core views, with some fixed lists. The company
 * id always comes from the web session key "CompanyId", so these calls need a live HttpContext
 * with a session. Failures are logged to Focus8GSTWBL.log and usually yield an empty list rather
 * than an exception.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using FieldProperties = Focus.Masters.DataStructs.FieldProperties;

namespace DradeVel.IXVEBEX
{
    public partial class DataImportExportW
    {
        /// <summary>
        /// Returns the drop-down entries for one voucher column caption, each formatted
        /// "iMasterId-sName"; for example, a row with iMasterId 42 and sName "Main" becomes
        /// "42-Main". For "Code" and "BookNo", voucher type 3328 filters vmCore_Account on a
        /// different iAccountType than every other voucher type. City, state and product captions
        /// do not depend on the voucher type. The caption strings are all distinct, so at most one
        /// query runs per call. An unrecognised caption gives an empty list.
        /// </summary>
        public List<string> GetSalesTransactionDropDownlst(string sCaption, int iVoucherType)
        {
            List<string> lstdropdwn = new List<string>();
            if (iVoucherType == 3328)
            {
                // With voucher type 3328, "Code" lists accounts of iAccountType 3; the else branch
                // below uses 4 for the same caption.
                if (sCaption == "Code")
                {
                    string sSql = "select iMasterId,sName,sCode from vmCore_Account where  iMasterId != 0 and(iAccountType =3)";
                    string strError = string.Empty;
                    // The error text returned through strError is not checked here. A null DataSet
                    // simply adds nothing, while a non-null one must contain at least one table,
                    // or Tables[0] throws.
                    DataSet dset = objBLReg.GetData(sSql, ref strError);
                    if (dset != null)
                    {
                        for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                        {
                            // The ?. only guards against a null object. A DBNull name converts to
                            // an empty string, so such a row appears as "42-".
                            lstdropdwn.Add(Convert.ToString(dset.Tables[0].Rows[i]["iMasterId"]?.ToString() + "-" + dset.Tables[0].Rows[i]["sName"]?.ToString()));
                        }
                    }
                }
                // With voucher type 3328, "BookNo" lists accounts of iAccountType 5; other voucher
                // types use 6.
                if (sCaption == "BookNo")
                {
                    string sSql = "select iMasterId,sName,sCode from vmCore_Account where  iMasterId != 0 and iAccountType =5";
                    string strError = string.Empty;
                    DataSet dset = objBLReg.GetData(sSql, ref strError);
                    if (dset != null)
                    {
                        for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                        {
                            lstdropdwn.Add(Convert.ToString(dset.Tables[0].Rows[i]["iMasterId"]?.ToString() + "-" + dset.Tables[0].Rows[i]["sName"]?.ToString()));
                        }
                    }
                }
            }
            else
            {
                if (sCaption == "Code")
                {
                    string sSql = "select iMasterId,sName,sCode from vmCore_Account where  iMasterId != 0 and(iAccountType =4)";
                    string strError = string.Empty;
                    DataSet dset = objBLReg.GetData(sSql, ref strError);
                    if (dset != null)
                    {
                        for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                        {
                            lstdropdwn.Add(Convert.ToString(dset.Tables[0].Rows[i]["iMasterId"]?.ToString() + "-" + dset.Tables[0].Rows[i]["sName"]?.ToString()));
                        }
                    }
                }
                if (sCaption == "BookNo")
                {
                    string sSql = "select iMasterId,sName,sCode from vmCore_Account where  iMasterId != 0 and iAccountType=6";
                    string strError = string.Empty;
                    DataSet dset = objBLReg.GetData(sSql, ref strError);
                    if (dset != null)
                    {
                        for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                        {
                            lstdropdwn.Add(Convert.ToString(dset.Tables[0].Rows[i]["iMasterId"]?.ToString() + "-" + dset.Tables[0].Rows[i]["sName"]?.ToString()));
                        }
                    }
                }
            }

            // Two captions share the city list, so a template can offer the same choices for both
            // columns.
            if (sCaption == "City" || sCaption == "DispatchfromCity")
            {
                string sSql = "select * from vmCore_city";
                string strError = string.Empty;
                DataSet dset = objBLReg.GetData(sSql, ref strError);
                if (dset != null)
                {
                    for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                    {
                        lstdropdwn.Add(Convert.ToString(dset.Tables[0].Rows[i]["iMasterId"]?.ToString() + "-" + dset.Tables[0].Rows[i]["sName"]?.ToString()));
                    }
                }
            }
            // Four different captions all resolve to the same state list.
            if (sCaption == "StateName" || sCaption == "PlaceofSupply" || sCaption == "ShiptoState" || sCaption == "DispatchfromState")
            {
                string sSql = "select iMasterId,sName from vmCore_State";
                string strError = string.Empty;
                DataSet dset = objBLReg.GetData(sSql, ref strError);
                if (dset != null)
                {
                    for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                    {
                        lstdropdwn.Add(Convert.ToString(dset.Tables[0].Rows[i]["iMasterId"]?.ToString() + "-" + dset.Tables[0].Rows[i]["sName"]?.ToString()));
                    }
                }
            }
            if (sCaption == "Product")
            {
                // bGroup=0 keeps only non-group product rows, so group headings never appear as
                // choices.
                string sSql = "select * from vmCore_Product WHERE bGroup=0";
                string strError = string.Empty;
                DataSet dset = objBLReg.GetData(sSql, ref strError);
                if (dset != null)
                {
                    for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                    {
                        lstdropdwn.Add(Convert.ToString(dset.Tables[0].Rows[i]["iMasterId"]?.ToString() + "-" + dset.Tables[0].Rows[i]["sName"]?.ToString()));
                    }
                }
            }
            return lstdropdwn;
        }

        /// <summary>
        /// Turns a comma-separated default-value string into drop-down entries by pairing
        /// neighbouring items. Items at even positions are joined to the next odd item as
        /// "even-odd", so "A,B,C,D" yields "A-B" and "C-D". If the counts differ, as with "A,B,C"
        /// (two even, one odd), the raw split list ["A","B","C"] is returned unchanged. A null or
        /// empty input gives an empty list.
        /// </summary>
        public List<string> GetExtrafieldDropDownValues(string sDefaultValue)
        {
            List<string> lstdropdwn = new List<string>();

            if (!string.IsNullOrEmpty(sDefaultValue))
            {
                // String.Split always returns at least one element, so a non-empty input reaches
                // the pairing step. Items are not trimmed, so "A, B" keeps the leading space in "
                // B".
                lstdropdwn = sDefaultValue.Split(',').ToList();
                if (lstdropdwn.Count > 0)
                {
                    List<string> countries = lstdropdwn.Where((c, i) => i % 2 != 0).ToList();
                    List<string> states = lstdropdwn.Where((c, i) => i % 2 == 0).ToList();
                    int iCount = countries.Count();
                    int iCount1 = states.Count();
                    // Equal counts only happen when the item count is even. Odd-length lists fall
                    // through and are returned as split.
                    if (iCount == iCount1)
                    {
                        lstdropdwn = new List<string>();
                        for (int i = 0; i < iCount1; i++)
                        {
                            lstdropdwn.Add(states[i] + "-" + countries[i]);
                        }
                    }
                }
            }
            return lstdropdwn;
        }

        /// <summary>
        /// Reads the visible fields of one master type for an Excel template by joining the master
        /// definition to its tabs, tables, master fields and core fields. DISTINCT removes a field
        /// that reaches the definition through more than one path, and the rows come back ordered
        /// by iFieldId. Any exception, including a DBNull in an integer column, is logged and
        /// produces an empty list. Callers therefore cannot tell a failure apart from a master type
        /// with no visible fields.
        /// </summary>
        public List<MasterFieldsforExcel> GetMasterFieldsDataForExcelTemplate(int iMasterTypeId)
        {
            List<MasterFieldsforExcel> lstMasterFields = new List<MasterFieldsforExcel>();
            try
            {
                string strError = string.Empty;
                // iMasterTypeId is an int, so the formatted value is always a plain number.
                string sSql = string.Format(@"SELECT distinct f.iFieldId,Cmf.sFieldName,f.sCaption,f.iDataTypeId,cmf.bHidden,cmf.bMandatory FROM cCore_MasterDef md
                                  join cCore_MasterTabs mtabs on md.iMasterTypeId = mtabs.iMasterId
                                  join cCore_MasterTables mtbl on mtbl.iTabId = mtabs.iTabId
                                  join cCore_MasterFields Cmf on mtbl.iTableId = Cmf.iTableId
                                  join cCore_Fields f on f.iFieldId = cmf.iFieldId
                                  where md.iMasterTypeId ={0} and cmf.bHidden = 0 order by f.iFieldId", iMasterTypeId);

                DataSet dsMasterFields = objBLReg.GetData(sSql, ref strError);
                if (dsMasterFields != null)
                {
                    for (int i = 0; i < dsMasterFields.Tables[0].Rows.Count; i++)
                    {
                        // bMandatory is stored as an int through Convert.ToInt32, so a bit column
                        // arrives as 0 or 1.
                        lstMasterFields.Add(new MasterFieldsforExcel { iFieldId = Convert.ToInt32(dsMasterFields.Tables[0].Rows[i]["iFieldId"]), sFieldName = Convert.ToString(dsMasterFields.Tables[0].Rows[i]["sFieldName"]), sCaption = Convert.ToString(dsMasterFields.Tables[0].Rows[i]["sCaption"]), iDataTypeId = Convert.ToInt32(dsMasterFields.Tables[0].Rows[i]["iDataTypeId"]), bMandatory = Convert.ToInt32(dsMasterFields.Tables[0].Rows[i]["bMandatory"]) });
                    }
                }
                return lstMasterFields;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() +
                             " [DataImportExportW]: GetMasterFieldsDataForExcelTemplate:- " + ex.Message);
                return new List<MasterFieldsforExcel>();
            }
        }

        /// <summary>
        /// Thin wrapper over GetVoucherFields(int, ref string) that logs any error text it reports.
        /// The result is null when the underlying call failed, so callers must check for null
        /// before using it.
        /// </summary>
        public VWVoucherFields[] GetTransactionFields(int iVoucherType)
        {
            string strError = string.Empty;
            VWVoucherFields[] lstTranFields = GetVoucherFields(iVoucherType, ref strError);
            if (!string.IsNullOrEmpty(strError))
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() +
                             " [DataImportExportW] GetTransactionFields : GetVoucherFields - " + strError);
            }
            return lstTranFields;
        }

        /// <summary>
        /// Fetches the header and body field properties of a master type from MasterGeneration for
        /// the session's company. The error text is discarded, so a failure shows only through
        /// whatever the returned array holds. Convert.ToInt32 of a missing session value gives
        /// company id 0.
        /// </summary>
        public FieldProperties[] GetMasterFields(int iMasterType)
        {
            string strError = string.Empty;
            FieldProperties[] lstMasterFields = null;
            MasterGeneration objMasterGen = new MasterGeneration(Convert.ToInt32(HttpContext.Current.Session["CompanyId"]));            
            lstMasterFields = objMasterGen.GetMasterHeaderBodyFields(iMasterType, false, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]), ref strError);          
            return lstMasterFields;
        }

        /// <summary>
        /// Returns the voucher's document fields from VoucherWiz.GetDocFields for the session
        /// company. On any exception it logs the message, copies it into strError and returns null.
        /// This is the method that GetTransactionFields relies on for its error reporting.
        /// </summary>
        public VWVoucherFields[] GetVoucherFields(int iVoucherType, ref string strError)
        {
            try
            {
                VoucherWiz objVoucherWiz = new VoucherWiz();
                return objVoucherWiz.GetDocFields(iVoucherType, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]), 1, 0);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() +
                             " [DataImportExportW] GetVoucherFields : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds the ordered column list for a voucher import template in four blocks: fixed
        /// header rows, header fields from the database, fixed body rows, then body and footer
        /// fields from the database. The fixed rows for voucher type 3328 carry different captions
        /// from those of every other type, but the same ids and field names. Any failure, including
        /// a NULL in a converted integer column, discards all blocks and returns an empty list.
        /// </summary>
        public List<VoucherFields> GetVoucherFields(int iVoucherType)
        {
            List<VoucherFields> lstVouFields = new List<VoucherFields>();
            try
            {
                string strError = string.Empty;
                if (iVoucherType == 3328)
                {
                    // The fixed rows use field ids 1–4 and iFieldType 3, which sets them apart
                    // from queried header rows, whose type is 2 or 0. Their sFieldName values
                    // "Code" and "BookNo" are the same keys that GetSalesTransactionDropDownlst
                    // accepts.
                    lstVouFields = new List<VoucherFields>
                    {
                        new VoucherFields { iFieldId = 1, sCaption = "Document No", iDataTypeId = 0, iFieldType = 3 },
                        new VoucherFields { iFieldId = 2, sCaption = "Date", iDataTypeId = 4, iFieldType = 3 },
                        new VoucherFields { iFieldId = 3, sCaption = "Sales Account", sFieldName ="Code", iDataTypeId = 12, iFieldType = 3 },
                        new VoucherFields { iFieldId = 4, sCaption = "Customer Account", sFieldName ="BookNo", iDataTypeId = 12, iFieldType = 3 }
                    };
                }
                else
                {
                    lstVouFields = new List<VoucherFields>
                    {
                        new VoucherFields { iFieldId = 1, sCaption = "Document No", iDataTypeId = 0, iFieldType = 3 },
                        new VoucherFields { iFieldId = 2, sCaption = "Date", iDataTypeId = 4, iFieldType = 3 },
                        new VoucherFields { iFieldId = 3, sCaption = "Purchase Account", sFieldName ="Code", iDataTypeId = 12, iFieldType = 3 },
                        new VoucherFields { iFieldId = 4, sCaption = "Vendor Account", sFieldName ="BookNo",  iDataTypeId = 12, iFieldType = 3 }
                    };
                }

                // The {0} placeholder is always filled with 0, so the query reads
                // cCore_VoucherFields_0. bHeader = 1 maps to iFieldtype 2 and anything else to 0,
                // and rows are ordered by iFieldOrder so the columns follow the voucher layout.
                string sSql = string.Format(@"select cf.iFieldId,cf.sCaption,cf.iDataTypeId,cvf.sFieldName,case when cvf.bHeader = 1 then 2 else 0 end as iFieldtype,cvf.iMasterLink,cvf.sDefaultValue 
                                                from cCore_Fields cf join cCore_VoucherFields_{0} cvf on cf.iFieldId=cvf.iUniqueId  
                                                where cvf.ivouchertype={1} and bHidden=0 order by iFieldOrder", 0, iVoucherType);
                DataSet dsVouFields = objBLReg.GetData(sSql, ref strError);
                if (dsVouFields != null)
                {
                    for (int i = 0; i < dsVouFields.Tables[0].Rows.Count; i++)
                    {
                        // iMasterLink goes through Convert.ToInt32, so a NULL link throws and
                        // sends the whole method to the catch. sDefaultValue can be passed to
                        // GetExtrafieldDropDownValues to produce choices.
                        lstVouFields.Add(new VoucherFields { iFieldId = Convert.ToInt32(dsVouFields.Tables[0].Rows[i]["iFieldId"]), sFieldName = Convert.ToString(dsVouFields.Tables[0].Rows[i]["sFieldName"]), sCaption = Convert.ToString(dsVouFields.Tables[0].Rows[i]["sCaption"]),
                            iDataTypeId = Convert.ToInt32(dsVouFields.Tables[0].Rows[i]["iDataTypeId"]), iFieldType = Convert.ToInt32(dsVouFields.Tables[0].Rows[i]["iFieldtype"]), iMasterLinkId = Convert.ToInt32(dsVouFields.Tables[0].Rows[i]["iMasterLink"]),sDefaultValues=Convert.ToString(dsVouFields.Tables[0].Rows[i]["sDefaultValue"]) });
                    }
                }

                // The fixed body rows use ids 23, 26, 27 and 28 with iFieldType 0, and only
                // Product gets an sFieldName. That name matches the "Product" key in
                // GetSalesTransactionDropDownlst.
                List<VoucherFields> lstVouBodyFields = new List<VoucherFields>
                {
                    new VoucherFields { iFieldId = 23, sCaption = "Product", sFieldName ="Product", iDataTypeId =12, iFieldType = 0 },
                    new VoucherFields { iFieldId = 26, sCaption = "Quantity", iDataTypeId = 6, iFieldType = 0 },
                    new VoucherFields { iFieldId = 27, sCaption = "Rate", iDataTypeId = 6, iFieldType = 0 },
                    new VoucherFields { iFieldId = 28, sCaption = "Gross", iDataTypeId =6, iFieldType = 0}
                };

                // cvf.bFooter becomes iFieldtype, so body rows get 0 and footer rows 1. Ordering
                // by bFooter first puts every body field before every footer field.
                string sSql1 = string.Format(@"select cf.iFieldId,cf.sCaption,cf.iDataTypeId,cf.iModuleType,cvf.bFooter iFieldtype 
                                                from cCore_Fields cf join cCore_VoucherScreenFields_{0} cvf on cf.iFieldId=cvf.iUniqueId  
                                                where cvf.ivouchertype={1} and bHidden=0 order by cvf.bFooter,iFieldOrder", 0, iVoucherType);
                DataSet dsVouBodyFields = objBLReg.GetData(sSql1, ref strError);
                if (dsVouBodyFields != null)
                {
                    for (int i = 0; i < dsVouBodyFields.Tables[0].Rows.Count; i++)
                    {
                        // Rows from this query set no sFieldName, iMasterLinkId or sDefaultValues,
                        // so those members keep their defaults.
                        lstVouBodyFields.Add(new VoucherFields { iFieldId = Convert.ToInt32(dsVouBodyFields.Tables[0].Rows[i]["iFieldId"]), sCaption = Convert.ToString(dsVouBodyFields.Tables[0].Rows[i]["sCaption"]), iDataTypeId = Convert.ToInt32(dsVouBodyFields.Tables[0].Rows[i]["iDataTypeId"]), iFieldType = Convert.ToInt32(dsVouBodyFields.Tables[0].Rows[i]["iFieldtype"]) });
                    }
                }
                List<VoucherFields> lstAll = new List<VoucherFields>();
                // Concat keeps the order of the blocks: header rows first, then body rows.
                lstAll = lstAll.Concat(lstVouFields).Concat(lstVouBodyFields).ToList();

                return lstAll;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() +
                             " [DataImportExportW] GetVoucherFields - " + ex.Message);
                return new List<VoucherFields>();
            }
        }

        /// <summary>
        /// Works like GetVoucherFields(int) but without the account rows and without the
        /// header-field query. The result is Document No and Date, followed by the fixed Product,
        /// Quantity, Rate and Gross rows, followed by the voucher's body and footer screen fields.
        /// Any exception is logged and returns an empty list.
        /// </summary>
        public List<VoucherFields> GetExcessStockVoucherFields(int iVoucherType)
        {
            List<VoucherFields> lstVouFields = new List<VoucherFields>();
            try
            {
                string strError = string.Empty;

                lstVouFields = new List<VoucherFields>
                    {
                        new VoucherFields { iFieldId = 1, sCaption = "Document No", iDataTypeId = 0, iFieldType = 3 },
                        new VoucherFields { iFieldId = 2, sCaption = "Date", iDataTypeId = 4, iFieldType = 3 }
                    };

                List<VoucherFields> lstVouBodyFields = new List<VoucherFields>
                {
                    new VoucherFields { iFieldId = 23, sCaption = "Product", sFieldName ="Product", iDataTypeId =12, iFieldType = 0 },
                    new VoucherFields { iFieldId = 26, sCaption = "Quantity", iDataTypeId = 6, iFieldType = 0 },
                    new VoucherFields { iFieldId = 27, sCaption = "Rate", iDataTypeId = 6, iFieldType = 0 },
                    new VoucherFields { iFieldId = 28, sCaption = "Gross", iDataTypeId =6, iFieldType = 0}
                };

                // Same screen-field query as in GetVoucherFields: table suffix 0, with footer rows
                // sorted after body rows.
                string sSql1 = string.Format(@"select cf.iFieldId,cf.sCaption,cf.iDataTypeId,cf.iModuleType,cvf.bFooter iFieldtype 
                                                from cCore_Fields cf join cCore_VoucherScreenFields_{0} cvf on cf.iFieldId=cvf.iUniqueId  
                                                where cvf.ivouchertype={1} and bHidden=0 order by cvf.bFooter,iFieldOrder", 0, iVoucherType);
                DataSet dsVouBodyFields = objBLReg.GetData(sSql1, ref strError);
                if (dsVouBodyFields != null)
                {
                    for (int i = 0; i < dsVouBodyFields.Tables[0].Rows.Count; i++)
                    {
                        lstVouBodyFields.Add(new VoucherFields { iFieldId = Convert.ToInt32(dsVouBodyFields.Tables[0].Rows[i]["iFieldId"]), sCaption = Convert.ToString(dsVouBodyFields.Tables[0].Rows[i]["sCaption"]), iDataTypeId = Convert.ToInt32(dsVouBodyFields.Tables[0].Rows[i]["iDataTypeId"]), iFieldType = Convert.ToInt32(dsVouBodyFields.Tables[0].Rows[i]["iFieldtype"]) });
                    }
                }
                List<VoucherFields> lstAll = new List<VoucherFields>();
                lstAll = lstAll.Concat(lstVouFields).Concat(lstVouBodyFields).ToList();

                return lstAll;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() +
                             " [DataImportExportW] GetExcessStockVoucherFields - " + ex.Message);
                return new List<VoucherFields>();
            }
        }
        /// <summary>
        /// Looks up a voucher field by its sFieldName and reports its id and a category through the
        /// ref parameters. The first match wins. A header field gets FieldType 1, except the
        /// currency and exchange-rate fields, which get 2, and a body field also gets 2. When
        /// nothing matches, FieldType stays 0 and id keeps the caller's value.
        /// </summary>
        public void VoucherFieldIds(string FieldName, int Vtype, ref int id, ref int FieldType)
        {
            try
            {
                VoucherWiz objVoucherWiz = new VoucherWiz();
                VWVoucherFields[] lstVouFields = null;
                // FieldType is reset before the lookup so a 0 reliably means "not found", even if
                // GetDocFields throws afterwards.
                FieldType = 0;
                lstVouFields = objVoucherWiz.GetDocFields(Vtype, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]), 1, 0);
                if (lstVouFields != null)
                {
                    for (int i = 0; i < lstVouFields.Length; i++)
                    {
                        string sDocFieldName = lstVouFields[i].sFieldName;
                        // bBody is a bool, so exactly one of these two branches is tested for each
                        // field. The name comparison is exact and case-sensitive.
                        if (lstVouFields[i].bBody == false)
                        {
                            if (sDocFieldName == FieldName)
                            {
                                id = lstVouFields[i].iFieldId;
                                // Currency and exchange rate are header fields, but they are given
                                // the same category as body fields.
                                if (id == (int)VTFIELDID.VTF_CURRENCY || id == (int)VTFIELDID.VTF_EXCHANGERATE)
                                {
                                    FieldType = 2;
                                    break;
                                }
                                else
                                {
                                    FieldType = 1;
                                    break;
                                }
                            }
                        }
                        else if (lstVouFields[i].bBody == true)
                        {
                            if (sDocFieldName == FieldName)
                            {
                                id = lstVouFields[i].iFieldId;
                                FieldType = 2;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. The caller cannot tell a failure from a name that was
                // not found except by FieldType still being 0.
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() +
                              " [DataImportExportW] VoucherFieldIds - " + ex.Message);
            }
        }
        /// <summary>
        /// Maps a master column type name to its drop-down choices, with three sources. "Account"
        /// lists the names of the AccountType enum, and several types return fixed text lists.
        /// City, State, Country, Units and Product are read from the database. An unrecognised type
        /// gives an empty list.
        /// </summary>
        public List<string> ColumnType(string ColmType)
        {
            List<string> drpdown = new List<string>();
            if (ColmType == "Account")
            {
                string[] acctName = Enum.GetNames(typeof(AccountType));
                drpdown = acctName.ToList();
            }
            else if (ColmType == "City")
            {
                // City, state and country entries use the "iMasterId-sName" format, the same as in
                // GetSalesTransactionDropDownlst.
                string sSql = "select * from vmCore_city";
                string strError = string.Empty;
                DataSet dset = objBLReg.GetData(sSql, ref strError);
                if (dset != null)
                {
                    for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                    {
                        drpdown.Add(Convert.ToString(dset.Tables[0].Rows[i]["iMasterId"]?.ToString() + "-" + dset.Tables[0].Rows[i]["sName"]?.ToString()));
                    }
                }
            }
            else if (ColmType == "State")
            {
                string sSql = "select * from vmCore_State";
                string strError = string.Empty;
                DataSet dset = objBLReg.GetData(sSql, ref strError);
                if (dset != null)
                {
                    for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                    {
                        drpdown.Add(Convert.ToString(dset.Tables[0].Rows[i]["iMasterId"]?.ToString() + "-" + dset.Tables[0].Rows[i]["sName"]?.ToString()));
                    }
                }
            }
            else if (ColmType == "Country")
            {
                string sSql = "select * from vmCore_Country";
                string strError = string.Empty;
                DataSet dset = objBLReg.GetData(sSql, ref strError);
                if (dset != null)
                {
                    for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                    {
                        drpdown.Add(Convert.ToString(dset.Tables[0].Rows[i]["iMasterId"]?.ToString() + "-" + dset.Tables[0].Rows[i]["sName"]?.ToString()));
                    }
                }
            }
            else if (ColmType == "BusinessType")
            {
                drpdown.Add("B2B");
                drpdown.Add("B2C");
                drpdown.Add("EXP");
                drpdown.Add("IMP");
            }
            else if (ColmType == "Taxpayers")
            {
                drpdown.Add("Normal");
                drpdown.Add("Compound Trader");
                drpdown.Add("Casual");
                drpdown.Add("Non-Resident");
                drpdown.Add("Input Service Distributor");
                drpdown.Add("E-Commerce Operator");
                drpdown.Add("Aggregator");
                drpdown.Add("Job-Worker");
                drpdown.Add("SEZ");
                drpdown.Add("UIN Holder");
                drpdown.Add("Exporter/Importer");
                drpdown.Add("Compound MFG");
                drpdown.Add("Compound Restaurant");
                drpdown.Add("Unregistered");
            }
            else if (ColmType == "ProductType")
            {
                drpdown.Add("Goods");
                drpdown.Add("Services");

            }
            else if (ColmType == "ValuationMethod")
            {
                drpdown.Add("WeightedAvg");
                drpdown.Add("MonthlyWeightedAvg");
                drpdown.Add("FIFO");
                drpdown.Add("LIFO");
                drpdown.Add("FIFOTransactionTime");
                drpdown.Add("Standard");
                drpdown.Add("BatchRate");
            }
            else if (ColmType == "Units")
            {
                string sSql = "select * from mGST_FUnits";
                string strError = string.Empty;
                DataSet dset = objBLReg.GetData(sSql, ref strError);
                if (dset != null)
                {
                    for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                    {
                        // Units entries hold only the name, without an id prefix, unlike the city,
                        // state and country lists.
                        drpdown.Add(Convert.ToString(dset.Tables[0].Rows[i]["sName"]));
                    }
                }
            }
            else if(ColmType == "ProductCategory")
            {
                drpdown.Add("Normal");
                drpdown.Add("Capital Goods");
                drpdown.Add("Exempted");
                drpdown.Add("Non-GST");
                drpdown.Add("Reverse Charge");
                drpdown.Add("Nil");
            }
            else if(ColmType == "Product")
            {
                // Reads vmCore_Product_0 and returns bare names. GetSalesTransactionDropDownlst
                // instead reads vmCore_Product and prefixes each name with its id.
                string sSql = "select * from vmCore_Product_0 where bGroup=0";
                string strError = string.Empty;
                DataSet dset = objBLReg.GetData(sSql, ref strError);
                if (dset != null)
                {
                    for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                    {
                        drpdown.Add(Convert.ToString(dset.Tables[0].Rows[i]["sName"]));
                    }
                }
            }
            return drpdown;
        }
    }
}
