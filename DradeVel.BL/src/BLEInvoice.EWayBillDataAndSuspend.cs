/*
 * Reads the e-way-bill transport details of a voucher, suspends a voucher through an HTTP call to
 * the transactions API, and lists the GST sections set up for e-invoicing. The e-way-bill read
 * picks the GST section of the voucher type that has e-way billing on and loads that section's
 * field mapping. It then turns each mapped parameter into a SELECT expression over the voucher's
 * header-data table, using constant defaults where a parameter has no column. SQL runs through
 * _BLReg.GetData, and table names carry the year id from GetiYearID. Errors are logged and
 * reported as a null return with an error string, or as 0 for the suspend call.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {
        /// <summary>
        /// Returns one row per body line of the voucher matched by type and number, each row
        /// carrying the same e-way-bill header fields. It returns null on a query failure, an
        /// exception or a null mapping list. It returns an empty table when the chosen mapping is
        /// empty or lacks eTransType. Otherwise it returns the first table of the result set.
        /// </summary>
        public DataTable GetEInvoiceEWayBillData(int iCompid, int iVoucherType, string sVoucherNo, ref string strError)
        {
            DataTable dt = new DataTable();
            try
            {
                // _BLGen is a class field; it is re-created on every call here, and
                // SuspendCancelVoucher reads it without creating it.
                _BLGen = new BL_General();
                int iYearId = GetiYearID.iYearID;
                string strSName = string.Empty;
                StringBuilder requiredQuery = new StringBuilder();
                string strsql = string.Empty;
                string strSectionName = string.Empty;
                string strEwayBillColumns = string.Empty;
                bool bEway = false;
                BLPreferences objBLPref = new BLPreferences();
                List<GSTFieldsMapping> lstPrefVoucherMapping = new List<GSTFieldsMapping>();
                // strSName is passed by ref to each data helper and carries their error text,
                // which is later copied into strError.
                List<VoucherMapping> lstEInvoiceMapping = objBLPref.GetSectionsDataforEwayBill(iCompid, ref strSName);
                // With exactly one e-way-bill section for this voucher type, that section is used
                // directly without checking its mapping for eTransType.
                if (lstEInvoiceMapping.Where(x => x.iVoucherType == iVoucherType && x.bEWaybill == true).Count() == 1)
                {
                    strSectionName = lstEInvoiceMapping.Where(x => x.iVoucherType == iVoucherType && x.bEWaybill == true).ToList()[0].sSectionName;
                    lstPrefVoucherMapping = objBLPref.GetVoucherMappingDatabyRnVtBt(iCompid, iVoucherType, strSectionName, ref strError);
                }
                else
                {
                    // With several sections, the first one whose mapping contains eTransType wins;
                    // for example, if B2B lacks it and EXP has it, EXP is used. With no sections,
                    // the loop never runs, the mapping list stays empty and no columns are added.
                    List<VoucherMapping> ev = lstEInvoiceMapping.Where(x => x.iVoucherType == iVoucherType && x.bEWaybill == true).ToList();
                    foreach (VoucherMapping evm in ev)
                    {
                        lstPrefVoucherMapping = objBLPref.GetVoucherMappingDatabyRnVtBt(iCompid, iVoucherType, evm.sSectionName, ref strError);
                        // A null list ends the method with null and an empty list ends it with an
                        // empty table, so the search stops at that section even if a later one
                        // would have matched.
                        if (lstPrefVoucherMapping != null)
                        {
                            if (lstPrefVoucherMapping.Count > 0)
                            {
                                if (lstPrefVoucherMapping.ToList().Where(x => x.sParameterName == "eTransType").ToList().Count() > 0)
                                {
                                    strSectionName = evm.sSectionName;
                                    break;
                                }
                            }
                            else
                                return dt;
                        }
                        else
                            return null;
                    }
                }
                string ctblinner = string.Empty;
                string ctbllinner = string.Empty;
                string rOrderbyInner = string.Empty;
                StringBuilder scolslinner = new StringBuilder();

                // objEway holds, for each e-way-bill parameter, the name of the voucher column
                // (sColumn) that stores it; an empty name means "not mapped".
                EWayBillHeaderFNames objEway = new EWayBillHeaderFNames();
                if (lstPrefVoucherMapping.Count > 0)
                {
                    if (lstPrefVoucherMapping.ToList().Where(x => x.sParameterName == "eTransType").ToList().Count() > 0)
                    {
                        // Once eTransType is present, every parameter read here must also have a
                        // mapping row, because ToList()[0] throws on an empty match and the outer
                        // catch then returns null.
                        objEway.eTransType = lstPrefVoucherMapping.Where(x => x.sParameterName == "eTransType").ToList()[0].sColumn;
                        objEway.TransMode = lstPrefVoucherMapping.Where(x => x.sParameterName == "TransMode").ToList()[0].sColumn;
                        objEway.VehicleNo = lstPrefVoucherMapping.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sColumn;
                        objEway.ApproxKM = lstPrefVoucherMapping.Where(x => x.sParameterName == "ApproxKM").ToList()[0].sColumn;
                        objEway.EWaybillNo = lstPrefVoucherMapping.Where(x => x.sParameterName == "EWaybillNo").ToList()[0].sColumn;
                        objEway.TransName = lstPrefVoucherMapping.Where(x => x.sParameterName == "TransName").ToList()[0].sColumn;
                        objEway.TransId = lstPrefVoucherMapping.Where(x => x.sParameterName == "TransId").ToList()[0].sColumn;
                        objEway.TransDocNo = lstPrefVoucherMapping.Where(x => x.sParameterName == "TransDocNo").ToList()[0].sColumn;
                        objEway.TransDate = lstPrefVoucherMapping.Where(x => x.sParameterName == "TransDate").ToList()[0].sColumn;
                        objEway.SupplyType = lstPrefVoucherMapping.Where(x => x.sParameterName == "SupplyType").ToList()[0].sColumn;
                        objEway.SubType = lstPrefVoucherMapping.Where(x => x.sParameterName == "SubType").ToList()[0].sColumn;
                        objEway.DocType = lstPrefVoucherMapping.Where(x => x.sParameterName == "DocType").ToList()[0].sColumn;
                        objEway.TransactionType = lstPrefVoucherMapping.Where(x => x.sParameterName == "TransactionType").ToList()[0].sColumn;
                        // For EXP, ExportType comes from theader.ex_tp (NULL becomes 0) only when
                        // SupplyType is mapped; an EXP section without SupplyType adds no
                        // ExportType column at all. Any other section gets the constant -1.
                        if (strSectionName == "EXP")
                        {
                            if (!string.IsNullOrEmpty(objEway.SupplyType))
                            {
                                strEwayBillColumns += ("ISNULL(theader.ex_tp,0) ExportType,");
                                rOrderbyInner += " ,theader.ex_tp";
                            }
                        }
                        else
                        {
                            strEwayBillColumns += ("-1 ExportType,");
                        }
                        if (!string.IsNullOrEmpty(objEway.TransMode))
                        {
                            // Emits the raw code and its name: 0 gives NA, 1 and 5 give Road, 2
                            // Rail, 3 Air, 4 Ship. For example, a stored 3 yields TransModeCode 3
                            // and TransMode 'Air'. A code outside 0 to 5 gives a NULL name because
                            // the CASE has no ELSE.
                            strEwayBillColumns += ("ISNULL(theader." + objEway.TransMode + ",0) TransModeCode,CASE WHEN (ISNULL(theader." + objEway.TransMode + ",0) = 0) THEN 'NA' WHEN (ISNULL(theader." + objEway.TransMode + ",0) = 1) THEN 'Road' WHEN(ISNULL(theader." + objEway.TransMode + ", 0) = 2) THEN 'Rail' WHEN(ISNULL(theader." + objEway.TransMode + ", 0) = 3) THEN 'Air' WHEN(ISNULL(theader." + objEway.TransMode + ", 0) = 4) THEN 'Ship' WHEN (ISNULL(theader." + objEway.TransMode + ", 0) = 5) THEN 'Road' END as TransMode, ");
                            // rOrderbyInner is filled here and below, but the query assembled at
                            // the end does not use it.
                            rOrderbyInner = rOrderbyInner + " ,theader." + objEway.TransMode + ",theader." + objEway.TransMode;
                        }
                        else
                        {
                            // This branch also emits a blank vehicleType column, which the mapped
                            // branch above does not produce.
                            strEwayBillColumns += ("-1 TransModeCode,'' TransMode,'' vehicleType, ");
                        }
                        if (!string.IsNullOrEmpty(objEway.ApproxKM))
                        {
                            // An unset distance reads as 0 both here and when the column is
                            // unmapped.
                            strEwayBillColumns += ("ISNULL(theader." + objEway.ApproxKM + ", 0) ApproxKM,");
                            rOrderbyInner = rOrderbyInner + " ,theader." + objEway.ApproxKM;
                        }
                        else
                        {
                            strEwayBillColumns += ("0 ApproxKM,");
                        }
                        if (!string.IsNullOrEmpty(objEway.TransName))
                        {
                            // A numeric TransName is a tag index: a value of 3 joins the master
                            // table on tntag.iTag3 and selects that master's sName. The index must
                            // be positive and GetMasterTableName must return a table name;
                            // otherwise TransName is blank.
                            if (int.TryParse(objEway.TransName, out int l))
                            {
                                string sMasterTable = _BLGen.GetMasterTableName(iCompid, Convert.ToInt32(objEway.TransName), ref strSName);
                                if (l > 0 && !string.IsNullOrWhiteSpace(sMasterTable))
                                {
                                    // These joins go into ctblinner, which is appended to the
                                    // query's FROM clause so tntbl.sName can be selected.
                                    ctblinner = ctblinner + " LEFT JOIN tCore_Data_Tags_" + iYearId.ToString() + " tntag ON (tntag.iBodyId = data.iBodyId)";
                                    ctblinner = ctblinner + " LEFT JOIN " + sMasterTable + " tntbl ON tntbl.iMasterId = tntag.iTag" + Convert.ToInt32(objEway.TransName).ToString();
                                    strEwayBillColumns += ("ISNULL(tntbl.sName,'') TransName,");
                                    rOrderbyInner = rOrderbyInner + " ,tntbl.sName";
                                }
                                else
                                    strEwayBillColumns += ("'' TransName,");
                            }
                            else
                            {
                                // A non-numeric TransName is taken as a column of the header-data
                                // table.
                                strEwayBillColumns += ("ISNULL(theader." + objEway.TransName + ",'') TransName,");
                                rOrderbyInner = rOrderbyInner + " ,theader." + objEway.TransName;
                            }
                        }
                        else
                        {
                            strEwayBillColumns += ("'' TransName,");
                        }
                        if (!string.IsNullOrEmpty(objEway.TransId))
                        {
                            strEwayBillColumns += ("ISNULL(theader." + objEway.TransId + ",'') TransId,");
                            rOrderbyInner = rOrderbyInner + " ,theader." + objEway.TransId;
                        }
                        else
                        {
                            strEwayBillColumns += ("'' TransId,");
                        }
                        if (!string.IsNullOrEmpty(objEway.TransDocNo))
                        {
                            strEwayBillColumns += ("ISNULL(theader." + objEway.TransDocNo + ",'') TransDocNo,");
                            rOrderbyInner = rOrderbyInner + " ,theader." + objEway.TransDocNo;
                        }
                        else
                        {
                            strEwayBillColumns += ("'' TransDocNo,");
                        }
                        if (!string.IsNullOrEmpty(objEway.TransDate))
                        {
                            // Turns the stored integer into text via dbo.fGST_IntToDate as
                            // dd/MM/yyyy. Day and month are zero-padded with RIGHT('0' + value,
                            // 2), so a day of 5 becomes 05. A value of 0 or NULL gives ''. The raw
                            // integer is also returned as iTransDate.
                            strEwayBillColumns += ("CASE WHEN (ISNULL(theader." + objEway.TransDate + ",0) > 0) THEN RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(DD, CONVERT(datetime, dbo.fGST_IntToDate(theader." + objEway.TransDate + "), 105))), 2) +'/' + RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(MM, CONVERT(datetime, dbo.fGST_IntToDate(theader." + objEway.TransDate + "), 105))), 2) + '/' + CAST(DATEPART(YEAR, CONVERT(datetime, dbo.fGST_IntToDate(theader." + objEway.TransDate + "), 105)) AS VARCHAR(4)) ELSE '' END as TransDate,ISNULL(theader." + objEway.TransDate + ",0) iTransDate,");
                            rOrderbyInner = rOrderbyInner + " ,theader." + objEway.TransDate;
                        }
                        else
                        {
                            strEwayBillColumns += ("'' TransDate,0 iTransDate,");
                        }
                        if (!string.IsNullOrEmpty(objEway.VehicleNo))
                        {
                            strEwayBillColumns += ("ISNULL(theader." + objEway.VehicleNo + ",'') VehicleNo,");
                            rOrderbyInner = rOrderbyInner + " ,theader." + objEway.VehicleNo;
                        }
                        else
                        {
                            strEwayBillColumns += ("'' VehicleNo,");
                        }
                        if (!string.IsNullOrEmpty(objEway.EWaybillNo))
                        {
                            strEwayBillColumns += ("ISNULL(theader." + objEway.EWaybillNo + ",'') EWayBillNo,");
                            rOrderbyInner = rOrderbyInner + " ,theader." + objEway.EWaybillNo;
                        }
                        else
                        {
                            strEwayBillColumns += ("'' EWayBillNo,");
                        }
                    }
                    else
                        return new DataTable();
                }
                requiredQuery.Append("SELECT ");
                string sSelectCols = strEwayBillColumns;
                // Every column fragment ends with a comma, so the last one is trimmed before FROM
                // is added.
                if (sSelectCols.EndsWith(","))
                {
                    sSelectCols = sSelectCols.Substring(0, sSelectCols.Length - 1);
                }
                requiredQuery.Append(sSelectCols);
                // Joining tCore_Data gives one output row per body line of the voucher. The
                // voucher-type header-data table is LEFT JOINed, so header fields come back as
                // their ISNULL defaults when no row exists.
                requiredQuery.AppendFormat(" FROM tCore_Header_{0} header ", iYearId);
                requiredQuery.AppendFormat(" JOIN tCore_Data_{0} data ON data.iHeaderId = header.iHeaderId", iYearId);
                requiredQuery.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = header.iHeaderId", iVoucherType, iYearId);
                // ctblinner is empty unless the tag-based TransName joins were built above.
                requiredQuery.Append(ctblinner);
                // The voucher number is quoted with single quotes doubled, and a null number
                // matches ''.
                requiredQuery.Append(" WHERE header.iVoucherType = " + iVoucherType + " AND header.sVoucherNo = '" + (sVoucherNo ?? string.Empty).Replace("'", "''") + "'");
                strsql = requiredQuery.ToString();
                DataSet ds = _BLReg.GetData(strsql, ref strSName, iCompid);
                // A non-null DataSet with no tables leaves dt as the empty table created at the
                // start.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                        dt = ds.Tables[0];
                }
                else
                {
                    // A null DataSet means GetData failed; its error text in strSName is passed
                    // back to the caller.
                    strError = strSName;
                    return null;
                }
            }
            catch (Exception Ex)
            {
                // Exceptions, including a missing mapping row above, are logged with the method
                // name and returned as null with the message in strError.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceEWayBillData : " + Ex.Message + Environment.NewLine);
                strError = Ex.Message;
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Posts a "Suspended" flag for the voucher's header and all its transactions to the API
        /// server. It returns 1 whenever no exception escapes, even if the voucher name is unknown,
        /// no transactions are found, or the API rejects the call. It returns 0 only when an
        /// exception reaches the outer catch.
        /// </summary>
        public int SuspendCancelVoucher(int iCompId, string s8APIServerIP, string sFSessionId, int iVoucherType, string sVoucherNo, TransVoucherW objTrVoucherW = null)
        {
            try
            {
                // Uses the shared _BLGen field, which this method does not create, so the field
                // must be assigned before the call; GetEInvoiceEWayBillData is one method that
                // assigns it.
                string sVoucherName = _BLGen.GetVoucherNamebyVoucherType(iCompId, iVoucherType);
                if (!string.IsNullOrWhiteSpace(sVoucherName))
                {
                    // Each entry's ID is the header id and its Tag is a transaction id; the header
                    // id is taken from the first entry.
                    List<IdNameTag> HeaderIdTransactionIds = GetHeaderIdTransactionIds(iCompId, iVoucherType, sVoucherNo);
                    if (HeaderIdTransactionIds.Count > 0)
                    {
                        BLPreferences.HashData hashData = new BLPreferences.HashData();
                        Hashtable jsonobj = new Hashtable();
                        Hashtable headerobj = new Hashtable();
                        Hashtable Flagsobj = new Hashtable();
                        List<Hashtable> lstJE = new List<Hashtable>();

                        List<Hashtable> Datalist = new List<Hashtable>();


                        // Only the Suspended flag is sent, set to true; the header object pairs it
                        // with the header id.
                        Flagsobj.Add("Suspended", true);
                        headerobj.Add("HeaderId", HeaderIdTransactionIds[0].ID);
                        headerobj.Add("Flags", Flagsobj);

                        // The body gets one object per transaction id, so the API receives every
                        // line of the voucher.
                        foreach (IdNameTag transidobj in HeaderIdTransactionIds)
                        {
                            Hashtable bodyobj = new Hashtable();
                            bodyobj.Add("TransactionId", transidobj.Tag);
                            lstJE.Add(bodyobj);
                        }

                        jsonobj = new Hashtable();
                        jsonobj.Add("Header", headerobj);
                        jsonobj.Add("Body", lstJE);

                        Datalist = new List<Hashtable>();
                        Datalist.Add(jsonobj);
                        hashData.data = Datalist;

                        // Serialises the HashData wrapper, whose data list holds one item with the
                        // Header and Body built above.
                        string jsonofgexceldata = JsonConvert.SerializeObject(hashData);
                        if (!string.IsNullOrEmpty(jsonofgexceldata))
                        {
                            // The session id goes in the fSessionId header so the API call runs
                            // under the caller's session.
                            using (WebClient client = new WebClient())
                            {
                                client.Headers.Add("Content-Type", "application/json");
                                client.Headers.Add("fSessionId", sFSessionId);
                                string sResponse = string.Empty;
                                try
                                {
                                    // UploadString with no method argument sends a POST to the
                                    // voucher-name route, and the request is logged only after the
                                    // call returns without error.
                                    string sURL = s8APIServerIP + "/Transactions/Vouchers/" + sVoucherName;
                                    sResponse = client.UploadString(sURL, jsonofgexceldata);
                                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] SuspendCancelVoucher API : " + sURL + " - JSON :" + jsonofgexceldata);
                                }
                                catch (WebException wex)
                                {
                                    // Only a 404 is logged, as a sign that the API application is
                                    // not deployed; other web errors are passed over here, and
                                    // sResponse stays empty.
                                    if (((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.NotFound)
                                    {
                                        FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] SuspendCancelVoucher : Almeno8API folder is not available in Inetpub as mentioned in NorvaRa web.config.");
                                    }
                                }

                                // The reply uses the same HashData shape; a result of zero or less
                                // means the API refused the request, and its message is logged.
                                BLPreferences.HashData hashdataobj = JsonConvert.DeserializeObject<BLPreferences.HashData>(sResponse);
                                if (hashdataobj != null)
                                {
                                    if (hashdataobj.result <= 0)
                                    {
                                        FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] SuspendCancelVoucher API : " + hashdataobj.message);
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached on success, on API rejection and when the voucher name or transactions
                // are missing alike.
                return 1;
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] SuspendCancelVoucher : " + Ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Lists the GST sections of the current year that can hold e-invoices. It returns null
        /// with strError set when the query fails or throws.
        /// </summary>
        public List<VoucherMapping> GetBulkEInvoiceSectionsData(int iCompid, ref string strError)
        {
            List<VoucherMapping> lstEInvoiceMapping = new List<VoucherMapping>();
            try
            {
                string strSName = string.Empty;
                VoucherMapping objEInvoiceMapping = new VoucherMapping();
                int iYearId = GetiYearID.iYearID;

                // Limits rows to B2B, B2C and EXP sections with iNatureOfDocument = 1; ISNULL
                // makes sSectionName an empty string instead of DBNull.
                string strSectionName = "select iSId,iVoucherType,ISNULL(sSectionName,'') sSectionName,bBTypeselection from cGST_Sections_" + iYearId.ToString() + " where sSectionName IN ('B2B','B2C','EXP') and (iNatureOfDocument = 1)";
                DataSet ds = _BLReg.GetData(strSectionName, ref strSName, iCompid);
                if (ds != null)
                {
                    // Reads only the first table, and each row becomes its own VoucherMapping, so
                    // a voucher type linked to several sections appears several times.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        objEInvoiceMapping = new VoucherMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        objEInvoiceMapping.iSId = Convert.ToInt32(dr["iSId"]);
                        objEInvoiceMapping.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        objEInvoiceMapping.sSectionName = Convert.ToString(dr["sSectionName"]);
                        // A NULL bBTypeselection makes Convert.ToBoolean throw, which sends the
                        // method to the catch and returns null.
                        objEInvoiceMapping.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        lstEInvoiceMapping.Add(objEInvoiceMapping);
                    }
                }
                else
                {
                    // The GetData error text in strSName is logged and passed back to the caller
                    // as strError.
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetBulkEInvoiceSectionsData : GetData - " + strSName);
                    strError = strSName;
                    return null;
                }
            }
            catch (Exception Ex)
            {
                // The log entry is labelled GetSectionsData, so search the log under that label
                // for failures from this method.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetSectionsData : " + Ex.Message);
                strError = Ex.Message;
                return null;
            }
            return lstEInvoiceMapping;
        }
    }
}
