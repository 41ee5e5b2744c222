/*
 * Builds and runs one SQL query that returns e-way bill header data for a single voucher type:
 * transport details, customer address, supplier (Pref) details, place of supply and tripsheet
 * fields. Field mappings stored for the voucher type and section decide which header columns feed
 * the transport fields. The GST preferences decide where the supplier and customer address data
 * come from. Each choice appends a select expression to a field builder and, when it needs another
 * table, a LEFT JOIN to a join string. Both are spliced into an inner SELECT that an outer SELECT
 * DISTINCT reads by a fixed list of aliases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using Focus.Common.DataStructs;
using Focus.CoreMasters.BL;
using Focus.DatabaseFactory;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Returns null when the mapping lookup, the query or any step fails, with strError set in
        /// the last two cases. Returns an empty table when no mappings exist or eTransType is
        /// unmapped. sTripsheetNo narrows rows to one tripsheet when it is non-empty.
        /// iExpImpPointPIN is a tag number, used only for EXP and IMP sections.
        /// </summary>
        public DataTable GetTripsheetEWayBillData(int iCompanyId, int iVoucherType, string sBType, string sTripsheetNo, GSTPreferences objPref, ref string strError, int iExpImpPointPIN = 0)
        {
            DataTable dtMain = new DataTable();
            try
            {
                string ErrorMsg = string.Empty;
                StringBuilder sbQry = new StringBuilder();
                // The year id is the suffix of every year-split table name in the query; for
                // example, a year id of 3 gives tCore_Header_3 and tCore_Data_3.
                int iYearID = GetiYearID.iYearID;
                string eWaybillQry = string.Empty;
                string valQry = string.Empty;
                string selQry = string.Empty;
                string resQry = string.Empty;
                string resQryallasather = string.Empty;
                string joinQry = string.Empty;
                string custAdd1 = string.Empty;
                string custAdd2 = string.Empty;
                string custCity = string.Empty;
                string custState = string.Empty;
                string custStateCode = string.Empty;
                string custVenState = string.Empty;
                string custVenStateCode = string.Empty;
                string selValQry = string.Empty;
                string expImpQry = string.Empty;

                // If exactly one section mapping exists for this voucher type, its section name
                // replaces the caller's sBType. With zero or several matches the caller's value
                // stays, so later EXP/IMP checks use whichever value results.
                List<VoucherMapping> listVouMapping = GetSectionsDataforEwayBill(iCompanyId, ref ErrorMsg);
                if (listVouMapping.Where(x => x.iVoucherType == iVoucherType).Count() == 1)
                {
                    sBType = listVouMapping.Where(x => x.iVoucherType == iVoucherType).ToList()[0].sSectionName;
                }

                // Mappings are fetched with the possibly replaced sBType. A null list means the
                // lookup failed, and null is passed straight back.
                List<GSTFieldsMapping> lstMapping = GetVoucherMappingDatabyVtBt(iCompanyId, iVoucherType, sBType, ref strError);
                if (lstMapping == null)
                {
                    return null;
                }
                else
                {
                    if (lstMapping.Count() > 0)
                    {
                        StringBuilder sbEwayFldQry = new StringBuilder();
                        EWayBillHeaderFNames NFName = new EWayBillHeaderFNames();
                        if (lstMapping.Count > 0)
                        {
                            // Without an eTransType mapping no query is built and the caller gets
                            // an empty table rather than null.
                            if (lstMapping.ToList().Where(x => x.sParameterName == "eTransType").ToList().Count() == 0)
                            {
                                return new DataTable();
                            }
                            // Each lookup takes the sColumn of the first row with that parameter
                            // name, which is a column name in the voucher's header table. Every
                            // name read here must have a mapping row, since indexing [0] on an
                            // empty list throws into the catch below. A row with a blank column is
                            // allowed, and the checks that follow replace it with a constant.
                            NFName.eTransType = lstMapping.ToList().Where(x => x.sParameterName == "eTransType").ToList()[0].sColumn;
                            NFName.TransMode = lstMapping.ToList().Where(x => x.sParameterName == "TransMode").ToList()[0].sColumn;
                            NFName.VehicleNo = lstMapping.ToList().Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sColumn;
                            NFName.ApproxKM = lstMapping.ToList().Where(x => x.sParameterName == "ApproxKM").ToList()[0].sColumn;
                            NFName.EWaybillNo = lstMapping.ToList().Where(x => x.sParameterName == "EWaybillNo").ToList()[0].sColumn;
                            NFName.TransName = lstMapping.ToList().Where(x => x.sParameterName == "TransName").ToList()[0].sColumn;
                            NFName.TransId = lstMapping.ToList().Where(x => x.sParameterName == "TransId").ToList()[0].sColumn;
                            NFName.TransDocNo = lstMapping.ToList().Where(x => x.sParameterName == "TransDocNo").ToList()[0].sColumn;
                            NFName.TransDate = lstMapping.ToList().Where(x => x.sParameterName == "TransDate").ToList()[0].sColumn;
                            NFName.SupplyType = lstMapping.ToList().Where(x => x.sParameterName == "SupplyType").ToList()[0].sColumn;
                            NFName.SubType = lstMapping.ToList().Where(x => x.sParameterName == "SubType").ToList()[0].sColumn;
                            NFName.DocType = lstMapping.ToList().Where(x => x.sParameterName == "DocType").ToList()[0].sColumn;
                            NFName.TransactionType = lstMapping.ToList().Where(x => x.sParameterName == "TransactionType").ToList()[0].sColumn;

                            // Only EXP reads the export type, and only when SupplyType is mapped.
                            // Otherwise the column is the constant -1.
                            if (sBType == "EXP" && !string.IsNullOrEmpty(NFName.SupplyType))
                            {
                                sbEwayFldQry.Append("ISNULL(theader.ex_tp,0) ExportType,");
                                selValQry += " ,theader.ex_tp";
                            }
                            else
                            {
                                sbEwayFldQry.Append("-1 ExportType,");
                            }
                            if (!string.IsNullOrEmpty(NFName.TransMode))
                            {
                                // The stored numeric mode is returned both raw and as text. For
                                // example, 5 gives 'Road', 6 gives 'Ship', and null or 0 gives
                                // 'NA'. A value outside 0 to 6 gives NULL text because the CASE
                                // has no ELSE.
                                sbEwayFldQry.Append("ISNULL(theader." + NFName.TransMode + ",0) TransModeCode," +
                                    "CASE WHEN (ISNULL(theader." + NFName.TransMode + ",0) = 0) THEN 'NA' " +
                                    "WHEN (ISNULL(theader." + NFName.TransMode + ",0) = 1) THEN 'Road' " +
                                    "WHEN(ISNULL(theader." + NFName.TransMode + ", 0) = 2) THEN 'Rail' " +
                                    "WHEN(ISNULL(theader." + NFName.TransMode + ", 0) = 3) THEN 'Air' " +
                                    "WHEN(ISNULL(theader." + NFName.TransMode + ", 0) = 4) THEN 'Ship' " +
                                    "WHEN (ISNULL(theader." + NFName.TransMode + ", 0) = 5) THEN 'Road' " +
                                    "WHEN (ISNULL(theader." + NFName.TransMode + ", 0) = 6) THEN 'Ship' END as TransMode, ");

                                selValQry = selValQry + " ," + "theader." + NFName.TransMode + ",theader." + NFName.TransMode;
                            }
                            else
                            {
                                // Constants keep the TransModeCode and TransMode aliases present,
                                // since the outer SELECT names them.
                                sbEwayFldQry.Append("-1 TransModeCode,'' TransMode,'' vehicleType, ");
                            }
                            if (!string.IsNullOrEmpty(NFName.ApproxKM))
                            {
                                sbEwayFldQry.Append("ISNULL(theader." + NFName.ApproxKM + ", 0) ApproxKM,");
                                selValQry = selValQry + " ," + "theader." + NFName.ApproxKM;
                            }
                            else
                            {
                                sbEwayFldQry.Append("0 ApproxKM,");
                            }
                            if (!string.IsNullOrEmpty(NFName.TransName))
                            {
                                int tranname = 0;
                                // A TransName mapping that parses as an integer is a tag number,
                                // not a column. For example, "5" reads the name from the master
                                // table linked through tntag.iTag5. Non-numeric text is read as a
                                // header column.
                                if (Int32.TryParse(NFName.TransName, out tranname))
                                {
                                    string sTranNameMaster = objBLGen.GetMasterTableName(iCompanyId, Convert.ToInt32(NFName.TransName), ref ErrorMsg);
                                    // A tag of zero or less, or a master table name that cannot be
                                    // resolved, yields a blank TransName instead of a join.
                                    if (tranname > 0 && !string.IsNullOrWhiteSpace(sTranNameMaster))
                                    {
                                        // The tag table is joined per body row under its own
                                        // alias, tntag. Other joins to the same tags table below
                                        // use expimptag and sdtag, because repeated joins to one
                                        // table need distinct aliases.
                                        joinQry = joinQry + " LEFT JOIN tCore_Data_Tags_" + iYearID + " tntag ON (tntag.iBodyId = tCore_Data_" + iYearID + ".iBodyId)";
                                        joinQry = joinQry + " LEFT JOIN " + sTranNameMaster + " tntbl ON tntbl.iMasterId = tntag.iTag" + Convert.ToInt32(NFName.TransName);
                                        sbEwayFldQry.Append("ISNULL(tntbl.sName,'') TransName,");
                                        selValQry = selValQry + " ," + "tntbl.sName";
                                    }
                                    else
                                    {
                                        sbEwayFldQry.Append("'' TransName,");
                                    }
                                }
                                else
                                {
                                    sbEwayFldQry.Append("ISNULL(theader." + NFName.TransName + ",'') TransName,");
                                    selValQry = selValQry + " ," + "theader." + NFName.TransName;
                                }
                            }
                            else
                            {
                                sbEwayFldQry.Append("'' TransName,");
                            }
                            if (!string.IsNullOrEmpty(NFName.TransId))
                            {
                                sbEwayFldQry.Append("ISNULL(theader." + NFName.TransId + ",'') TransId,");
                                selValQry = selValQry + " ," + "theader." + NFName.TransId;
                            }
                            else
                            {
                                sbEwayFldQry.Append("'' TransId,");
                            }
                            if (!string.IsNullOrEmpty(NFName.TransDocNo))
                            {
                                sbEwayFldQry.Append("ISNULL(theader." + NFName.TransDocNo + ",'') TransDocNo,");
                                selValQry = selValQry + " ," + "theader." + NFName.TransDocNo;
                            }
                            else
                            {
                                sbEwayFldQry.Append("'' TransDocNo,");
                            }
                            if (!string.IsNullOrEmpty(NFName.TransDate))
                            {
                                // The transport date is stored as an integer and turned into
                                // zero-padded dd/MM/yyyy text through dbo.fGST_IntToDate. For
                                // example, day 3 and month 7 give '03/07/' followed by the
                                // four-digit year. A null or 0 value gives ''. iTransDate keeps
                                // the raw integer.
                                sbEwayFldQry.Append("CASE WHEN (ISNULL(theader." + NFName.TransDate + ",0) > 0) THEN RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(DD, CONVERT(datetime, dbo.fGST_IntToDate(theader." + NFName.TransDate + "), 105))), 2) +'/' + RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(MM, CONVERT(datetime, dbo.fGST_IntToDate(theader." + NFName.TransDate + "), 105))), 2) + '/' + CAST(DATEPART(YEAR, CONVERT(datetime, dbo.fGST_IntToDate(theader." + NFName.TransDate + "), 105)) AS VARCHAR(4)) " +
                                "ELSE '' END as TransDate,ISNULL(theader." + NFName.TransDate + ",0) iTransDate,");
                                selValQry = selValQry + " ," + "theader." + NFName.TransDate;
                            }
                            else
                            {
                                sbEwayFldQry.Append("'' TransDate,0 iTransDate,");
                            }

                            if (!string.IsNullOrEmpty(NFName.VehicleNo))
                            {
                                sbEwayFldQry.Append("ISNULL(theader." + NFName.VehicleNo + ",'') VehicleNo,");
                                selValQry = selValQry + " ," + "theader." + NFName.VehicleNo;
                            }
                            else
                            {
                                sbEwayFldQry.Append("'' VehicleNo,");
                            }

                            if (!string.IsNullOrEmpty(NFName.EWaybillNo))
                            {
                                sbEwayFldQry.Append("ISNULL(theader." + NFName.EWaybillNo + ",'') EWayBillNo,");
                                selValQry = selValQry + " ," + "theader." + NFName.EWaybillNo;
                            }
                            else
                            {
                                sbEwayFldQry.Append("'' EWayBillNo,");
                            }
                        }

                        // For EXP and IMP sections, the customer PIN comes from the export/import
                        // point. A positive tag reads PIN from that master, and an unresolved
                        // master gives the constant 0. With no tag, a session flag may select the
                        // header's ExpImpPointPin column. If neither applies, expImpQry stays
                        // empty and the address block below supplies CustPIN.
                        if (sBType == "EXP" || sBType == "IMP")
                        {
                            if (iExpImpPointPIN > 0)
                            {
                                string sTABLEmeExpImpPointPin = objBLGen.GetMasterTableName(iCompanyId, iExpImpPointPIN, ref ErrorMsg);
                                if (!string.IsNullOrWhiteSpace(sTABLEmeExpImpPointPin))
                                {
                                    joinQry = joinQry + " LEFT JOIN tCore_Data_Tags_" + iYearID + " expimptag ON (expimptag.iBodyId = tCore_Data_" + iYearID + ".iBodyId)";
                                    joinQry = joinQry + " LEFT JOIN " + sTABLEmeExpImpPointPin + " expimptbl ON expimptbl.iMasterId = expimptag.iTag" + iExpImpPointPIN.ToString();
                                    expImpQry = "ISNULL(expimptbl.PIN,'') CustPIN,";
                                    selValQry += " ," + "expimptbl.PIN";
                                }
                                else
                                {
                                    expImpQry = "0 CustPIN,";
                                }
                            }
                            else
                            {
                                // The HTTP runtime, context and session are all checked first so
                                // the method can run outside a web request. In that case no PIN
                                // expression is chosen here.
                                if ((HttpRuntime.AppDomainAppId != null) && HttpContext.Current != null && HttpContext.Current.Session != null)
                                {
                                    if (HttpContext.Current.Session["bValreNix_Version"] != null)
                                    {
                                        bool bIsValreNix = Convert.ToBoolean(HttpContext.Current.Session["bValreNix_Version"]);
                                        if (bIsValreNix)
                                        {
                                            expImpQry = "ISNULL(theader.ExpImpPointPin,'') CustPIN,";
                                            selValQry += " ," + "theader.ExpImpPointPin";
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other section takes the PIN from the billing account joined on
                            // iBookNo.
                            expImpQry = "ISNULL(vmCore_Account.sPin,'') CustPIN,";
                            selValQry += " ," + "vmCore_Account.sPin";
                        }

                        // The Pref columns describe the supplier. A null preference object gives
                        // blanks. A tag above -1 reads them from a location master joined on the
                        // data row's iFaTag. Otherwise literal values from the preferences and
                        // integration settings are embedded in the SQL.
                        if (objPref != null)
                        {
                            GSTIntegration objInt = new GSTIntegration();
                            objInt = GetIntegrationDetails(iCompanyId, ref ErrorMsg);
                            if (objPref.iTag > -1)
                            {
                                string sLocMasterTable = objBLGen.GetMasterTableName(iCompanyId, objPref.iTag, ref ErrorMsg);
                                // If the location master table cannot be resolved, the Pref*
                                // columns are appended as blanks, because the outer SELECT names
                                // them.
                                if (!string.IsNullOrWhiteSpace(sLocMasterTable))
                                {
                                    joinQry = joinQry + " left join " + sLocMasterTable + " metag  on metag.iMasterId = tCore_Data_" + iYearID + ".iFaTag";

                                    joinQry += " LEFT JOIN vmCore_City mecity  ON mecity.iMasterId = metag.iCity ";

                                    sbEwayFldQry.Append("ISNULL(metag.GSTIN,'') PrefGSTIN,ISNULL(metag.CompanyName,'') PrefCompName,ISNULL(metag.Address,'') PrefAddress1,ISNULL(metag.Address1,'') PrefAddress2,ISNULL(metag.PIN,'') PrefPIN,");
                                    sbEwayFldQry.Append("ISNULL(mecity.sName,'') PrefCity,");
                                    // PrefStateCode is the TIN of the state referenced by the
                                    // location master. The state name is looked up through
                                    // dbo.fGST_GetPOS only when StateName is positive, and is ''
                                    // otherwise.
                                    sbEwayFldQry.Append("ISNULL((select TIN from vmCore_State where iMasterId = metag.StateName), 0) PrefStateCode,CASE WHEN (ISNULL(metag.StateName,0) > 0) THEN dbo.fGST_GetPOS((select TIN from vmCore_State where iMasterId = metag.StateName)) ELSE '' END AS PrefStateName,");
                                    selValQry += " ," + "metag.GSTIN,metag.CompanyName,metag.Address,metag.Address1,metag.PIN,metag.StateName";

                                    selValQry += " ," + "mecity.sName";
                                }
                                else
                                {
                                    // The blanks here follow a different order from the joined
                                    // branch, which is harmless because the outer SELECT picks
                                    // columns by alias.
                                    sbEwayFldQry.Append("'' PrefGSTIN,'' PrefCompName,'' PrefAddress1,'' PrefAddress2,'' PrefCity,'' PrefPIN,'' PrefStateCode,'' PrefStateName,");
                                }
                            }
                            else
                            {
                                // Text values become SQL string literals with each single quote
                                // doubled; for example, A'B is written as 'A''B'. Null values
                                // become empty literals.
                                sbEwayFldQry.Append("ISNULL('" + (objPref.sGSTIN ?? string.Empty).Replace("'", "''") + "','') PrefGSTIN,");
                                sbEwayFldQry.Append("ISNULL('" + (objPref.sCompanyName ?? string.Empty).Replace("'", "''") + "','') PrefCompName,");
                                sbEwayFldQry.Append("ISNULL('" + (objInt.sAddress ?? string.Empty).Replace("'", "''") + "','') PrefAddress1,");
                                sbEwayFldQry.Append("ISNULL('" + (objInt.sAddress1 ?? string.Empty).Replace("'", "''") + "','') PrefAddress2,");

                                int iIntCity = 0;
                                // The integration city id is joined as a constant, so every row
                                // gets the same city name. An id of 0 or less, or one that does
                                // not parse, gives a blank PrefCity.
                                if (int.TryParse(objInt.iCity.ToString(), out iIntCity))
                                {
                                    if (iIntCity > 0)
                                    {
                                        joinQry = joinQry + " LEFT JOIN vmCore_City  ON vmCore_City.iMasterId = " + iIntCity + " ";
                                        sbEwayFldQry.Append("ISNULL(vmCore_City.sName,'') PrefCity,");
                                        selValQry += " ," + "vmCore_City.sName";
                                    }
                                    else
                                    {
                                        sbEwayFldQry.Append("'' PrefCity,");
                                    }
                                }
                                else
                                {
                                    sbEwayFldQry.Append("'' PrefCity,");
                                }

                                sbEwayFldQry.Append("ISNULL('" + (objPref.sPIN ?? string.Empty).Replace("'", "''") + "','') PrefPIN,");
                                // The state code is inserted unquoted and read as a numeric
                                // expression. For example, a code of 7 produces ISNULL(7,0) and
                                // dbo.fGST_GetPOS(7).
                                sbEwayFldQry.Append("ISNULL(" + objPref.sStateCode + ",0) PrefStateCode,CASE WHEN (ISNULL(" + objPref.sStateCode + ",0) > 0) THEN dbo.fGST_GetPOS(" + objPref.sStateCode + ") ELSE '' END AS PrefStateName,");


                            }

                        }
                        else
                        {
                            // Without preferences, every Pref alias is still emitted as a blank so
                            // the outer SELECT's column list stays valid.
                            sbEwayFldQry.Append("'' PrefGSTIN,'' PrefCompName,'' PrefAddress1,'' PrefAddress2,'' PrefCity,'' PrefPIN,'' PrefStateCode,'' PrefStateName,");
                        }

                        bool isBillingAddr = false;
                        int iShippingAddress = 0;
                        int iShipAddIsASeperateMaster = -1;

                        if (objPref != null)
                        {
                            // iShippingDetails picks the customer address source. Value 1 with a
                            // positive separate-master tag uses a shipping master, and value 2
                            // uses shipping fields stored on the voucher header. Any other value,
                            // or a null preference object, uses the billing account.
                            iShippingAddress = objPref.iShippingDetails;
                            iShipAddIsASeperateMaster = objPref.iShipAddIsASeperateMaster;
                        }

                        if (iShippingAddress == 1 && iShipAddIsASeperateMaster > 0)
                        {
                            string sTABLEShippingAdd = objBLGen.GetMasterTableName(iCompanyId, iShipAddIsASeperateMaster, ref ErrorMsg);
                            // If the shipping master table cannot be resolved, the customer
                            // address falls back to the billing account with the same aliases.
                            if (!string.IsNullOrWhiteSpace(sTABLEShippingAdd))
                            {
                                joinQry = joinQry + " LEFT JOIN tCore_Data_Tags_" + iYearID + " sdtag ON (sdtag.iBodyId = tCore_Data_" + iYearID + ".iBodyId)";
                                joinQry = joinQry + " LEFT JOIN " + sTABLEShippingAdd + " sdtbl ON sdtbl.iMasterId = sdtag.iTag" + iShipAddIsASeperateMaster.ToString();

                                // A shipping-master row whose sCode is 'NA' means "use the account
                                // instead". In that case the account address is used and
                                // CustAddress2 is blank.
                                sbEwayFldQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (ISNULL(vmCore_Account.sAddress,'')) ELSE (ISNULL(sdtbl.ShippingAddress1,'')) END as CustAddress1,");
                                sbEwayFldQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN ('') ELSE (ISNULL(sdtbl.ShippingAddress2,'')) END as CustAddress2,");
                                // CustPIN is added here only when the export/import logic did not
                                // already produce it, so the alias appears exactly once.
                                if (string.IsNullOrEmpty(expImpQry))
                                {
                                    sbEwayFldQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (ISNULL(vmCore_Account.sPin,'')) ELSE (ISNULL(sdtbl.PIN,'')) END as CustPIN,");
                                    selValQry += " ," + "vmCore_Account.sPin" + "," + "sdtbl.PIN";
                                }

                                ErrorMsg = string.Empty;
                                // ErrorMsg is cleared before this lookup so that it reflects only
                                // this call. A positive result means the shipping master's City
                                // field links to another master, so the city name comes from a
                                // join. Otherwise the City column is used directly as text.
                                int i_locCity = objBLGen.GetMasterFieldMasterLink(iCompanyId, iShipAddIsASeperateMaster, "City", ref ErrorMsg);
                                if (i_locCity > 0)
                                {
                                    joinQry += " LEFT JOIN vmCore_City sdtblcity  ON sdtblcity.iMasterId = sdtbl.City ";

                                    // The city alias used in the 'NA' case is joined further down.
                                    // This works because SELECT expressions see every join in the
                                    // FROM clause, regardless of order.
                                    sbEwayFldQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (ISNULL(city.sName,'')) ELSE (ISNULL(sdtblcity.sName,'')) END as CustCity,");
                                    selValQry += " ," + "sdtblcity.sName";
                                }
                                else
                                {
                                    sbEwayFldQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (ISNULL(city.sName,'')) ELSE (ISNULL(sdtbl.City,'')) END as CustCity,");
                                    selValQry += " ," + "sdtbl.City";
                                }

                                joinQry += " LEFT JOIN vmCore_State state  ON state.iMasterId = sdtbl.StateName ";
                                joinQry += " LEFT JOIN vmCore_City city ON city.iMasterId = vmCore_Account.iCity ";
                                joinQry += " LEFT JOIN vmCore_State acctsdtblstate ON acctsdtblstate.iMasterId = vmCore_Account.GSTStateName ";

                                // The state name goes through dbo.fGST_GetPOS only for a positive
                                // TIN. An 'NA' row takes the account's GST state, and any other
                                // row takes the shipping master's state.
                                sbEwayFldQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(acctsdtblstate.TIN,0) > 0) THEN dbo.fGST_GetPOS(acctsdtblstate.TIN) ELSE '' END) " +
                                "ELSE (CASE WHEN (ISNULL(state.TIN,0) > 0) THEN dbo.fGST_GetPOS(state.TIN) ELSE '' END) END as CustState,");
                                // CustStateCode yields 0 when the TIN is null or compares equal to
                                // ''. Otherwise it yields the TIN itself, for either the account
                                // state or the shipping state.
                                sbEwayFldQry.Append("CASE WHEN (ISNULL(sdtbl.sCode,'') = 'NA') THEN (CASE WHEN (ISNULL(acctsdtblstate.TIN, 0) = '') THEN 0 ELSE ISNULL(acctsdtblstate.TIN, 0) " +
                               "END) ELSE (CASE WHEN (ISNULL(state.TIN, 0) = '') THEN 0 ELSE ISNULL(state.TIN, 0) END) END as CustStateCode,");
                                selValQry += " ," + "sdtbl.sCode" + "," + "sdtbl.ShippingAddress1" + "," + "sdtbl.ShippingAddress2" + "," + "state.TIN";
                                selValQry += " ," + "vmCore_Account.sAddress" + "," + "city.sName" + "," + "acctsdtblstate.TIN";
                            }
                            else
                            {
                                // This fallback mirrors the billing-account branch, defining the
                                // same city and state aliases that the address expressions need.
                                joinQry += " LEFT JOIN vmCore_City city  ON city.iMasterId = vmCore_Account.iCity ";
                                joinQry += " LEFT JOIN vmCore_State state  ON state.iMasterId = vmCore_Account.GSTStateName ";
                                if (string.IsNullOrEmpty(expImpQry))
                                {
                                    sbEwayFldQry.Append("ISNULL(vmCore_Account.sPin,'') CustPIN,");
                                    selValQry += " ," + "vmCore_Account.sPin";
                                }
                                sbEwayFldQry.Append("ISNULL(vmCore_Account.sAddress,'') CustAddress1,'' CustAddress2,CASE WHEN (ISNULL(city.sName,'') <> '') THEN city.sName ELSE '' END as CustCity,CASE WHEN (ISNULL(state.TIN,0) > 0) THEN dbo.fGST_GetPOS(state.TIN) ELSE '' END AS CustState, CASE WHEN (ISNULL(state.TIN, 0) = '') THEN 0 ELSE ISNULL(state.TIN, 0) END as CustStateCode,");
                                selValQry += " ," + "vmCore_Account.sAddress" + "," + "city.sName" + "," + "state.TIN";
                            }
                        }
                        else if (iShippingAddress == 2)
                        {
                            // In mode 2, the address, city, state and PIN are read from the
                            // voucher header's own shipping columns, with city and state resolved
                            // through their masters.
                            joinQry += " LEFT JOIN vmCore_City city  ON city.iMasterId = theader.City ";
                            joinQry += " LEFT JOIN vmCore_State state  ON state.iMasterId = theader.StateName ";
                            if (string.IsNullOrEmpty(expImpQry))
                            {
                                sbEwayFldQry.Append("ISNULL(theader.PIN,'') CustPIN,");
                                selValQry += " ," + "theader.PIN";
                            }
                            sbEwayFldQry.Append("ISNULL(theader.ShippingAddress1,'') CustAddress1,ISNULL(theader.ShippingAddress2,'') CustAddress2,CASE WHEN (ISNULL(city.sName,'') <> '') THEN city.sName ELSE '' END as CustCity,CASE WHEN (ISNULL(state.TIN,0) > 0) THEN dbo.fGST_GetPOS(state.TIN) ELSE '' END AS CustState, CASE WHEN (ISNULL(state.TIN, 0) = '') THEN 0 ELSE ISNULL(state.TIN, 0) END as CustStateCode,");
                            selValQry += " ," + "theader.ShippingAddress1" + "," + "theader.ShippingAddress2" + "," + "city.sName" + "," + "state.TIN";
                        }
                        else
                        {
                            // The billing-account branch runs for any shipping setting other than
                            // the two handled above, including when no preferences exist.
                            isBillingAddr = true;
                            joinQry += " LEFT JOIN vmCore_City city  ON city.iMasterId = vmCore_Account.iCity ";
                            joinQry += " LEFT JOIN vmCore_State state  ON state.iMasterId = vmCore_Account.GSTStateName ";
                            if (string.IsNullOrEmpty(expImpQry))
                            {
                                sbEwayFldQry.Append("ISNULL(vmCore_Account.sPin,'') CustPIN,");
                                selValQry += " ," + "vmCore_Account.sPin";
                            }
                            sbEwayFldQry.Append("ISNULL(vmCore_Account.sAddress,'') CustAddress1,'' CustAddress2,CASE WHEN (ISNULL(city.sName,'') <> '') THEN city.sName ELSE '' END as CustCity,CASE WHEN (ISNULL(state.TIN,0) > 0) THEN dbo.fGST_GetPOS(state.TIN) ELSE '' END AS CustState, CASE WHEN (ISNULL(state.TIN, 0) = '') THEN 0 ELSE ISNULL(state.TIN, 0) END as CustStateCode,");
                            selValQry += " ," + "vmCore_Account.sAddress" + "," + "city.sName" + "," + "state.TIN";
                        }

                        // The export/import PIN expression, if one was chosen, is appended after
                        // the address block. An empty string adds nothing.
                        sbEwayFldQry.Append(expImpQry);

                        // CustVenState always reflects the account's GST state, whatever address
                        // mode was used. It has its own alias, cvstate, so it does not clash with
                        // the state alias joined above.
                        joinQry += " LEFT JOIN vmCore_State cvstate  ON cvstate.iMasterId = vmCore_Account.GSTStateName ";
                        sbEwayFldQry.Append("CASE WHEN (ISNULL(cvstate.TIN,0) > 0) THEN dbo.fGST_GetPOS(cvstate.TIN) ELSE '' END AS CustVenState, CASE WHEN (ISNULL(cvstate.TIN, 0) = '') THEN 0 ELSE ISNULL(cvstate.TIN, 0) END as CustVenStateCode,");
                        selValQry += " ," + "cvstate.TIN";

                        // The inner query yields one row per body line of each voucher. The outer
                        // DISTINCT collapses rows that agree in every selected column. Every alias
                        // listed here must be produced by the inner SELECT in every branch, or the
                        // query fails.
                        sbQry.AppendFormat("SELECT DISTINCT sBType,ExportType,iHeaderId,iTypeOfVoucher,VName,VType,InvNo,InvDate,iInvDate,");
                        sbQry.AppendFormat("TransModeCode,TransMode,ApproxKM,TransName,TransId,TransDocNo,TransDate,iTransDate,VehicleNo,EWayBillNo,");
                        sbQry.AppendFormat("CustName,CustCode,CustGSTIN,CustAddress1,CustAddress2,CustCity,CustPIN,CustState,CustStateCode,CustVenState,CustVenStateCode,");
                        sbQry.AppendFormat("PrefGSTIN,PrefCompName,PrefAddress1,PrefAddress2,PrefCity,PrefPIN,PrefStateCode,PrefStateName,");
                        sbQry.AppendFormat("VouPlaceofSupplyCode,VouPlaceofSupplyName ");
                        sbQry.AppendFormat(",EWBReason,RemaingDistance,EWBGenDt,EWBValiduptoDt,EWBCancelDt,EWBRejectDt,TripsheetNo,TripsheetDt");
                        sbQry.Append(" FROM (");
                        // The section type is embedded as a literal with quotes doubled.
                        // iTypeOfVoucher masks the voucher type with 0xff00, keeping only the high
                        // byte, and maps listed groups to 1 through 5, or 0 otherwise. For
                        // example, 0x0D05 masks to 3328 and gives 1.
                        sbQry.AppendFormat("SELECT '{1}' sBType,tCore_Header_{0}.iHeaderId,case when tCore_Header_{0}.iVoucherType&0xff00 in (3328,7424,5632,6144,6912) then 1 when tCore_Header_{0}.iVoucherType&0xff00 in (7936,8192,2304,2560,1280,768) then 2 when tCore_Header_{0}.iVoucherType&0xff00 = 1792 then 3 when tCore_Header_{0}.iVoucherType&0xff00 = 6400 then 4 when tCore_Header_{0}.iVoucherType&0xff00 = 2048 then 5 else 0 end as iTypeOfVoucher,cCore_Vouchers_{0}.sName VName,tCore_Header_{0}.iVoucherType VType,tCore_Header_{0}.sVoucherNo InvNo, tCore_Header_{0}.iDate iInvDate,", iYearID, (sBType ?? string.Empty).Replace("'", "''"));
                        sbQry.AppendFormat("RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(DD, CONVERT(datetime, dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105))), 2) +'/' + RIGHT('0' + CONVERT(VARCHAR(2), DATEPART(MM, CONVERT(datetime, dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105))), 2) + '/' + CAST(DATEPART(YEAR, CONVERT(datetime, dbo.fGST_IntToDate(tCore_Header_{0}.iDate), 105)) AS VARCHAR(4)) InvDate,", iYearID);
                        // A customer with no GSTIN is reported as 'URP'.
                        sbQry.Append("ISNULL(vmCore_Account.sName,'') CustName,ISNULL(vmCore_Account.sCode,'') CustCode, CASE WHEN (ISNULL(vmCore_Account.GSTIN,'') <> '') THEN vmCore_Account.GSTIN ELSE 'URP' END as CustGSTIN,");
                        sbQry.Append(sbEwayFldQry.ToString());
                        // The place of supply is converted from a state master id to its TIN. Its
                        // name is looked up only when that TIN is positive, and is '' otherwise.
                        sbQry.AppendFormat("dbo.fGST_GetStateTinByMasterId(ISNULL(theader.PlaceofSupply, 0)) VouPlaceofSupplyCode, CASE WHEN(ISNULL(dbo.fGST_GetStateTinByMasterId(ISNULL(theader.PlaceofSupply, 0)), 0) > 0) THEN dbo.fGST_GetPOS(dbo.fGST_GetStateTinByMasterId(ISNULL(theader.PlaceofSupply, 0))) ELSE '' END AS VouPlaceofSupplyName,");
                        valQry += ",theader.PlaceofSupply";
                        // These header columns are read directly rather than through the mappings,
                        // so the voucher type's header table must contain all of them.
                        sbQry.AppendFormat("ISNULL(theader.EWBReason,0) as EWBReason,ISNULL(theader.RemaingDistance,0) as RemaingDistance,ISNULL(theader.EWBGenDt, '') as EWBGenDt, ISNULL(theader.EWBValiduptoDt, '') as EWBValiduptoDt, ISNULL(theader.EWBCancelDt, '') as EWBCancelDt, ISNULL(theader.EWBRejectDt, '') as EWBRejectDt, ISNULL(theader.TripsheetNo,'') as TripsheetNo,ISNULL(theader.TripsheetDt, '') as TripsheetDt");

                        sbQry.AppendFormat(" FROM tCore_Header_{0}", iYearID);
                        sbQry.AppendFormat(" JOIN tCore_Data_{0}  ON tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId", iYearID);
                        sbQry.AppendFormat("  JOIN cCore_Vouchers_{0}  ON cCore_Vouchers_{0}.iVoucherType = tCore_Header_{0}.iVoucherType", iYearID);
                        // The header and body tables are specific to the voucher type and year;
                        // for example, type 5 and year 3 give tCore_HeaderData5_3. The theader
                        // alias is what every mapped column expression refers to.
                        sbQry.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader  ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVoucherType, iYearID);
                        sbQry.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody  ON tbody.iBodyId = tCore_Data_{1}.iBodyId", iVoucherType, iYearID);
                        // The unaliased account joined on iBookNo supplies every customer column;
                        // vAcct is joined on iCode under its own alias.
                        sbQry.AppendFormat(" LEFT JOIN vmCore_Account  ON vmCore_Account.iMasterId = tCore_Data_{0}.iBookNo", iYearID);
                        sbQry.AppendFormat(" LEFT JOIN vmCore_Account vAcct  ON vAcct.iMasterId = tCore_Data_{0}.iCode", iYearID);
                        sbQry.AppendFormat(" LEFT JOIN vmCore_State  ON vmCore_State.iMasterId = theader.PlaceofSupply");
                        // The accumulated joins come after the base joins because their ON clauses
                        // refer to tCore_Data, theader and vmCore_Account.
                        sbQry.AppendFormat(" " + joinQry + " ");
                        sbQry.AppendFormat(" WHERE tCore_Header_{0}.iVoucherType = {1} ", iYearID, iVoucherType);
                        // Only rows with iAuthStatus 1, bVersion 0 and bSuspended 0 are kept.
                        sbQry.AppendFormat(" AND tCore_Data_{0}.iAuthStatus = 1 AND tCore_Header_{0}.bVersion = 0 AND tCore_Header_{0}.bSuspended = 0", iYearID);
                        // The tripsheet filter is added only for a non-empty number, with quotes
                        // doubled. Otherwise all matching vouchers of the type are returned.
                        if (!string.IsNullOrEmpty(sTripsheetNo))
                        {
                            sbQry.AppendFormat(" AND theader.TripsheetNo = '{0}' ", sTripsheetNo.Replace("'", "''"));
                        }
                        // InvDate here is the dd/MM/yyyy text built above, so the sort applies to
                        // that text.
                        sbQry.AppendFormat(" )a ORDER BY InvNo,InvDate");

                        resQry = sbQry.ToString();
                        // A null data set means the query failed. The error is logged, copied to
                        // strError and null is returned. Otherwise the first result table is
                        // returned.
                        DataSet dsMain = objBLReg.GetData(resQry, ref ErrorMsg, iCompanyId);
                        if (dsMain != null)
                        {
                            dtMain = dsMain.Tables[0];
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEWayBillExcelJSONData : " + ErrorMsg);
                            strError = ErrorMsg;
                            return null;
                        }
                    }
                }


                return dtMain;
            }
            catch (Exception ex)
            {
                // Any exception, including a missing mapping row, is logged with its message
                // copied to strError, and null is returned.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEWayBillExcelJSONData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
    }

}
