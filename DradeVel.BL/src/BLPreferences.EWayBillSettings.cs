/*
 * Loads GST section mappings, voucher field ids and e-way bill settings for a company, supplies
 * the fixed option lists that e-way bill screens pick from, and saves those settings back. Each
 * reading method builds a SQL string against tables whose names end in a year id, runs it through
 * objBLReg.GetData and maps every row of the first result table into a data object. A null DataSet
 * counts as failure: the data layer's message is copied into the ref error string and the method
 * returns null, 0 or an empty settings object, while a query with no rows gives an empty result.
 * SaveEWayBill always clears the settings table before inserting, and clears the credential table
 * only when new credentials are supplied. GetVoucherFieldID is also used by InsertTrigger to find
 * the field ids that field-level hooks attach to.
 */
using System;
using SetLog = TelsaRix.Schema.SetLog;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using FControls;




namespace DradeVel.BL
{
    public partial class BLPreferences
    {

        /// <summary>
        /// Returns the field mappings for one voucher type and section name in the current year.
        /// Each section is joined to its detail rows, so one GSTFieldsMapping is produced per
        /// detail row. The year comes from GetiYearID.iYearID, while
        /// GetCloseDBVoucherMappingDatabyRnVtBt takes it as a parameter and otherwise runs the same
        /// query and mapping. Sections whose iNatureOfDocument is 2 are left out. Returns null with
        /// strError set when the query gives no DataSet or when a row fails to convert.
        /// </summary>
        public List<GSTFieldsMapping> GetVoucherMappingDatabyRnVtBt(int iCompId, int iVType, string sBType, ref string strError)
        {
            string sError = string.Empty;
            string sQuery = string.Empty;
            List<GSTFieldsMapping> lstgstSections = new List<GSTFieldsMapping>();
            GSTFieldsMapping objgstSections = new GSTFieldsMapping();
            int iYearID = GetiYearID.iYearID;
            try
            {

                // sBType passes through EscapeSql before it is placed inside quotes, while iVType
                // and iYearID are integers appended directly. Example: iYearID 3 and iVType 1280
                // query cGST_Sections_3 joined to cGST_Sectiondetails_3 with s.iVoucherType=1280.
                sQuery = "SELECT * FROM cGST_Sections_" + iYearID + " s join  cGST_Sectiondetails_" + iYearID + " sd on s.iSId=sd.iSId WHERE s.iVoucherType=" + iVType + " and s.sSectionName='" + EscapeSql(sBType) + "' and (s.iNatureOfDocument <> 2) ";

                DataSet dsgstSections = objBLReg.GetData(sQuery, ref sError, iCompId);
                if (dsgstSections != null)
                {
                    // Only Tables[0] is read. A DataSet with no tables would make the indexer
                    // throw, and the catch below would return null.
                    for (int i = 0; i < dsgstSections.Tables[0].Rows.Count; i++)
                    {
                        // A new object is created for each row. Reusing one instance would leave
                        // every list entry pointing at the last row's values.
                        objgstSections = new GSTFieldsMapping();
                        DataRow drgstSections = dsgstSections.Tables[0].Rows[i];
                        objgstSections.iSDId = Convert.ToInt32(drgstSections["iSDId"]);
                        objgstSections.iSId = Convert.ToInt32(drgstSections["iSId"]);
                        objgstSections.sParameterName = Convert.ToString(drgstSections["sParameterName"]);
                        objgstSections.sFocusFieldName = Convert.ToString(drgstSections["sFocusFieldName"]);
                        objgstSections.sColumn = Convert.ToString(drgstSections["sColumn"]);
                        objgstSections.sTableName = Convert.ToString(drgstSections["sTableName"]);
                        objgstSections.sTablePkey = Convert.ToString(drgstSections["sTablePkey"]);
                        objgstSections.sJoinTableName = Convert.ToString(drgstSections["sJoinTableName"]);
                        objgstSections.sJoinPKey = Convert.ToString(drgstSections["sJoinPKey"]);
                        // Convert.ToString turns a DBNull column into an empty string. A NULL
                        // iHBSFM therefore becomes 0 and a NULL bCustField becomes false, so
                        // neither numeric nor boolean conversion throws.
                        objgstSections.iHBSFM = Convert.ToString(drgstSections["iHBSFM"]) == "" ? 0 : Convert.ToInt32(drgstSections["iHBSFM"]);
                        objgstSections.bCustField = Convert.ToString(drgstSections["bCustField"]) == "" ? false : Convert.ToBoolean(drgstSections["bCustField"]);
                        lstgstSections.Add(objgstSections);
                    }
                }
                else
                {
                    // Only this path copies the data layer's message. A query that returns an
                    // empty table falls through and gives an empty list, not null.
                    strError = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingDatabyRnVtBt : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstgstSections;
        }
        /// <summary>
        /// Lists the sections of one voucher type in the given year that belong to the five named
        /// section groups, leaving out iNatureOfDocument 2. The join to cCore_Vouchers_ on voucher
        /// type keeps only sections whose voucher type exists in that year's voucher table, and
        /// each matching voucher row produces its own result row. No detail rows are joined, so
        /// each VoucherMapping describes a section, not a field.
        /// </summary>
        public List<VoucherMapping> GetCloseDBSectionsDataforPostReturnValues(int iCompId, int iYearID, int iVoucherType, ref string strError)
        {
            string sError = "";
            string sQuery;
            sQuery = "";
            List<VoucherMapping> lstgstSections = new List<VoucherMapping>();
            try
            {
                VoucherMapping objgstSections = new VoucherMapping();
                // The IN list is compared exactly against sSectionName, so a section stored under
                // any other spelling is not returned. Example: iYearID 2 and iVoucherType 769 read
                // cGST_Sections_2 joined to cCore_Vouchers_2.
                sQuery = "select s.iSId,s.sRetrunName,s.sSectionName,s.iNatureOfDocument,s.iVoucherType,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,s.bEWaybill  from cGST_Sections_" + iYearID + " s JOIN cCore_Vouchers_" + iYearID + " v ON v.iVoucherType= s.iVoucherType where s.sSectionName IN ('B2B', 'B2C', 'EXP', 'IMP', 'Reverse Charge (UR Dealer)') and(iNatureOfDocument <> 2) and s.iVoucherType =" + iVoucherType + " ";
                DataSet dsgstSections = objBLReg.GetData(sQuery, ref sError, iCompId);
                if (dsgstSections != null)
                {
                    for (int i = 0; i < dsgstSections.Tables[0].Rows.Count; i++)
                    {
                        objgstSections = new VoucherMapping();
                        DataRow drgstSections = dsgstSections.Tables[0].Rows[i];
                        objgstSections.iSId = Convert.ToInt32(drgstSections["iSId"]);
                        objgstSections.sRetrunName = Convert.ToString(drgstSections["sRetrunName"]);
                        objgstSections.sSectionName = Convert.ToString(drgstSections["sSectionName"]);
                        objgstSections.iVoucherType = Convert.ToInt32(drgstSections["iVoucherType"]);
                        // A NULL iNatureOfDocument becomes 0 through the empty-string test. The
                        // three bit columns below have no such guard, so a NULL in any of them
                        // makes Convert.ToBoolean throw, and the whole call returns null through
                        // the catch.
                        objgstSections.iNatureOfDocument = Convert.ToInt32(string.IsNullOrEmpty(Convert.ToString(drgstSections["iNatureOfDocument"])) ? 0 : drgstSections["iNatureOfDocument"]);
                        objgstSections.bBTypeselection = Convert.ToBoolean(drgstSections["bBTypeselection"]);
                        objgstSections.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(drgstSections["bCreateExtrafieldsIndiffTab"]);
                        objgstSections.bEWaybill = Convert.ToBoolean(drgstSections["bEWaybill"]);
                        lstgstSections.Add(objgstSections);
                    }
                }
                else
                {
                    strError = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged here, through SetLog rather than FConvert.LogFile,
                // and the caller receives a null list.
                SetLog.Log("Focus8GSTBL.log", DateTime.Now.ToString() + " GetSectionsDataByRetrunName : " + ex.Message.ToString());

                return null;
            }
            return lstgstSections;
        }
        /// <summary>
        /// Runs the same query and row mapping as GetVoucherMappingDatabyRnVtBt, but the caller
        /// supplies the year id, so a year other than the current one can be read. Example: iYearID
        /// 2 reads cGST_Sections_2 and cGST_Sectiondetails_2.
        /// </summary>
        public List<GSTFieldsMapping> GetCloseDBVoucherMappingDatabyRnVtBt(int iCompId, int iYearID, int iVType, string sBType, ref string strError)
        {
            string sError = string.Empty;
            string sQuery = string.Empty;
            List<GSTFieldsMapping> lstgstSections = new List<GSTFieldsMapping>();
            GSTFieldsMapping objgstSections = new GSTFieldsMapping();
            try
            {
                sQuery = "SELECT * FROM cGST_Sections_" + iYearID + " s join  cGST_Sectiondetails_" + iYearID + " sd on s.iSId=sd.iSId WHERE s.iVoucherType=" + iVType + " and s.sSectionName='" + EscapeSql(sBType) + "' and (s.iNatureOfDocument <> 2) ";

                DataSet dsgstSections = objBLReg.GetData(sQuery, ref sError, iCompId);

                if (dsgstSections != null)
                {
                    for (int i = 0; i < dsgstSections.Tables[0].Rows.Count; i++)
                    {
                        objgstSections = new GSTFieldsMapping();
                        DataRow drgstSections = dsgstSections.Tables[0].Rows[i];
                        objgstSections.iSDId = Convert.ToInt32(drgstSections["iSDId"]);
                        objgstSections.iSId = Convert.ToInt32(drgstSections["iSId"]);
                        objgstSections.sParameterName = Convert.ToString(drgstSections["sParameterName"]);
                        objgstSections.sFocusFieldName = Convert.ToString(drgstSections["sFocusFieldName"]);
                        objgstSections.sColumn = Convert.ToString(drgstSections["sColumn"]);
                        objgstSections.sTableName = Convert.ToString(drgstSections["sTableName"]);
                        objgstSections.sTablePkey = Convert.ToString(drgstSections["sTablePkey"]);
                        objgstSections.sJoinTableName = Convert.ToString(drgstSections["sJoinTableName"]);
                        objgstSections.sJoinPKey = Convert.ToString(drgstSections["sJoinPKey"]);
                        objgstSections.iHBSFM = Convert.ToString(drgstSections["iHBSFM"]) == "" ? 0 : Convert.ToInt32(drgstSections["iHBSFM"]);
                        objgstSections.bCustField = Convert.ToString(drgstSections["bCustField"]) == "" ? false : Convert.ToBoolean(drgstSections["bCustField"]);
                        lstgstSections.Add(objgstSections);
                    }
                }
                else
                {
                    strError = sError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherMappingDatabyRnVtBt : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstgstSections;
        }
        /// <summary>
        /// Looks up a voucher field id by field name in the current year's cCore_VoucherFields_
        /// table. Returns 0 when the query gives no DataSet (with sError set), when no row matches,
        /// or when an exception is caught. For names other than inum, Terms_Conditions,
        /// TransactionType and PlaceofSupply, the id comes back through iBFieldID and not as the
        /// return value.
        /// </summary>
        public int GetVoucherFieldID(int iCompId, int iVoucherType, string sFieldName, ref int iBFieldID, ref string sError)
        {
            int iFieldId = 0;
            string strError = string.Empty;
            string sQuery = string.Empty;
            try
            {
                // In the format string, {1} is the year id and {0} the voucher type, so the table
                // name and the WHERE clause use arguments in a different order from the list.
                // Example: voucher type 1280 in year 3 with name inum reads cCore_VoucherFields_3
                // where iVoucherType = 1280 and sFieldName = 'inum'.
                sQuery = string.Format("select iFieldId,sFieldName from cCore_VoucherFields_{1} where iVoucherType = {0} and sFieldName = '{2}'", iVoucherType, GetiYearID.iYearID, EscapeSql(sFieldName));
                DataSet dsgstSections = objBLReg.GetData(sQuery, ref strError, iCompId);
                if (dsgstSections != null)
                {
                    if (dsgstSections.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsgstSections.Tables[0].Rows.Count; i++)
                        {
                            // The query already filters on sFieldName, so every returned row
                            // carries the requested name. For the three named fields, the first
                            // row's id is taken and the loop stops.
                            if (sFieldName == "inum")
                            {
                                if (Convert.ToString(dsgstSections.Tables[0].Rows[i]["sFieldName"]) == "inum")
                                {
                                    iFieldId = Convert.ToInt32(dsgstSections.Tables[0].Rows[i]["iFieldId"]);
                                    break;
                                }
                            }
                            else if (sFieldName == "Terms_Conditions")
                            {
                                if (Convert.ToString(dsgstSections.Tables[0].Rows[i]["sFieldName"]) == "Terms_Conditions")
                                {
                                    iFieldId = Convert.ToInt32(dsgstSections.Tables[0].Rows[i]["iFieldId"]);
                                    break;
                                }
                            }
                            else if (sFieldName == "TransactionType")
                            {
                                if (Convert.ToString(dsgstSections.Tables[0].Rows[i]["sFieldName"]) == "TransactionType")
                                {
                                    iFieldId = Convert.ToInt32(dsgstSections.Tables[0].Rows[i]["iFieldId"]);
                                    break;
                                }
                            }
                            else
                            {
                                // Any other requested name reaches this branch. PlaceofSupply rows
                                // set the return value, and rows with any other name go to
                                // iBFieldID. This branch has no break, so with several rows the
                                // last one wins. Example: a request for an unlisted name whose
                                // single row has id 42 returns 0 and sets iBFieldID to 42.
                                if (Convert.ToString(dsgstSections.Tables[0].Rows[i]["sFieldName"]) == "PlaceofSupply")
                                {
                                    iFieldId = Convert.ToInt32(dsgstSections.Tables[0].Rows[i]["iFieldId"]);
                                }
                                else
                                {
                                    iBFieldID = Convert.ToInt32(dsgstSections.Tables[0].Rows[i]["iFieldId"]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    sError = strError;
                    return 0;
                }

                // This is also reached when the table is empty, giving 0 and leaving sError
                // unchanged.
                return iFieldId;

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherFieldID : " + ex.Message);
                sError = ex.Message;
                return iFieldId;
            }
        }
        /// <summary>
        /// Builds the fixed list of e-way bill fields in display order. Each entry pairs a readable
        /// Name with a Tag that has no spaces. The list is rebuilt on every call, so a caller can
        /// change its copy without affecting others.
        /// </summary>
        public List<IDNameTag> GetEWayBillFields(ref string strError)
        {
            try
            {
                List<IDNameTag> lstFileds = new List<IDNameTag>();
                lstFileds.Add(new IDNameTag { Name = "Other Charges", Tag = "OtherCharges" });
                lstFileds.Add(new IDNameTag { Name = "Discount", Tag = "Discount" });
                lstFileds.Add(new IDNameTag { Name = "Cess Non-Advol", Tag = "CesNonAdVal" });
                lstFileds.Add(new IDNameTag { Name = "State Cess Rate", Tag = "StateCes" });
                lstFileds.Add(new IDNameTag { Name = "State Cess Non-Advol", Tag = "StateCesNonAdvlAmt" });
                lstFileds.Add(new IDNameTag { Name = "eTrans Type", Tag = "eTransType" });
                lstFileds.Add(new IDNameTag { Name = "Trans Mode", Tag = "TransMode" });
                lstFileds.Add(new IDNameTag { Name = "Vehicle No", Tag = "VehicleNo" });
                lstFileds.Add(new IDNameTag { Name = "Approx KM", Tag = "ApproxKM" });
                lstFileds.Add(new IDNameTag { Name = "E-Way bill No", Tag = "EWaybillNo" });
                lstFileds.Add(new IDNameTag { Name = "Trans Name", Tag = "TransName" });
                lstFileds.Add(new IDNameTag { Name = "Trans Id", Tag = "TransId" });
                lstFileds.Add(new IDNameTag { Name = "Trans DocNo", Tag = "TransDocNo" });
                lstFileds.Add(new IDNameTag { Name = "Trans Date", Tag = "TransDate" });
                lstFileds.Add(new IDNameTag { Name = "Supply Type", Tag = "SupplyType" });
                lstFileds.Add(new IDNameTag { Name = "Sub Type", Tag = "SubType" });
                lstFileds.Add(new IDNameTag { Name = "Doc Type", Tag = "DocType" });
                lstFileds.Add(new IDNameTag { Name = "Transaction Type", Tag = "TransactionType" });
                lstFileds.Add(new IDNameTag { Name = "Ship To State", Tag = "ShipToState" });
                lstFileds.Add(new IDNameTag { Name = "Ship To City", Tag = "ShipToCity" });
                lstFileds.Add(new IDNameTag { Name = "Ship To PIN", Tag = "ShipToPIN" });
                lstFileds.Add(new IDNameTag { Name = "Dispatch From State", Tag = "DispatchFromState" });
                lstFileds.Add(new IDNameTag { Name = "Dispatch From City", Tag = "DispatchFromCity" });
                lstFileds.Add(new IDNameTag { Name = "Dispatch From PIN", Tag = "DispatchFromPIN" });
                lstFileds.Add(new IDNameTag { Name = "Sub Supply Description", Tag = "SubSupplyDescription" });
                return lstFileds;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEWayBillFields : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Returns the six ship-to and dispatch-from entries, the same Name and Tag pairs that come
        /// just before Sub Supply Description in GetEWayBillFields.
        /// </summary>
        public List<IDNameTag> GetEWaybillTransactionTypeFields()
        {
            List<IDNameTag> lstFileds = new List<IDNameTag>();
            lstFileds.Add(new IDNameTag { Name = "Ship To State", Tag = "ShipToState" });
            lstFileds.Add(new IDNameTag { Name = "Ship To City", Tag = "ShipToCity" });
            lstFileds.Add(new IDNameTag { Name = "Ship To PIN", Tag = "ShipToPIN" });
            lstFileds.Add(new IDNameTag { Name = "Dispatch From State", Tag = "DispatchFromState" });
            lstFileds.Add(new IDNameTag { Name = "Dispatch From City", Tag = "DispatchFromCity" });
            lstFileds.Add(new IDNameTag { Name = "Dispatch From PIN", Tag = "DispatchFromPIN" });
            return lstFileds;
        }
        /// <summary>
        /// Transport modes keyed from 0 (NA) to 4, in the order shown, with Name holding the
        /// display text.
        /// </summary>
        public List<IdNamePair> GetEWayBillMode(ref string strError)
        {
            List<IdNamePair> lstModes = new List<IdNamePair>();
            try
            {
                lstModes.Add(new IdNamePair { ID = 0, Name = "NA" });
                lstModes.Add(new IdNamePair { ID = 1, Name = "Road" });
                lstModes.Add(new IdNamePair { ID = 2, Name = "Rail" });
                lstModes.Add(new IdNamePair { ID = 3, Name = "Air" });
                lstModes.Add(new IdNamePair { ID = 4, Name = "Ship" });
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEWayBillMode : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstModes;
        }
        /// <summary>
        /// Transaction types keyed from 0 (NA) to 16. IDs 1 to 9 are the outward entries and 10 to
        /// 16 the inward entries, and each name starts with a four-letter code. A new entry needs
        /// an unused ID so that IDs stay unique.
        /// </summary>
        public List<IdNamePair> GetEWayBillETransType(ref string strError)
        {
            List<IdNamePair> lstModes = new List<IdNamePair>();
            try
            {
                lstModes.Add(new IdNamePair { ID = 0, Name = "NA" });
                lstModes.Add(new IdNamePair { ID = 1, Name = "OSUP-Outward Supply" });
                lstModes.Add(new IdNamePair { ID = 2, Name = "OEXP-Outward Export" });
                lstModes.Add(new IdNamePair { ID = 3, Name = "OJOB-Outward Job Work" });
                lstModes.Add(new IdNamePair { ID = 4, Name = "OSCD-Outward SKD/ CKD" });
                lstModes.Add(new IdNamePair { ID = 5, Name = "ORNK-Outward Recipient Not Known" });
                lstModes.Add(new IdNamePair { ID = 6, Name = "OFOU-Outward For Own Use" });
                lstModes.Add(new IdNamePair { ID = 7, Name = "OEOF-Outward Exhibitions &Fairs" });
                lstModes.Add(new IdNamePair { ID = 8, Name = "OLNS-Outward Line Sales" });
                lstModes.Add(new IdNamePair { ID = 9, Name = "OOTH-Outward Others" });
                lstModes.Add(new IdNamePair { ID = 10, Name = "ISUP-Inward Supply" });
                lstModes.Add(new IdNamePair { ID = 11, Name = "IIMP-Inward Import" });
                lstModes.Add(new IdNamePair { ID = 12, Name = "ISCD-Inward SKD/ CKD" });
                lstModes.Add(new IdNamePair { ID = 13, Name = "IJWR-Inward Job Work Returns" });
                lstModes.Add(new IdNamePair { ID = 14, Name = "ISLR-Inward Sales Returns" });
                lstModes.Add(new IdNamePair { ID = 15, Name = "IEOF-Inward Exhibitions &Fairs" });
                lstModes.Add(new IdNamePair { ID = 16, Name = "IOTH-Inward Others" });
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEWayBillMode : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstModes;
        }
        /// <summary>
        /// Returns the distinct voucher type ids found for nine base types through
        /// objBLGen.GetVTypesByBaseVType. A null list from that call is passed on as null, with its
        /// message in strError.
        /// </summary>
        public List<int> GetEWayBillVouchers(ref string strError)
        {
            List<int> lstVouchers = new List<int>();
            try
            {
                string sError = string.Empty;
                // The base types are passed as one comma-separated string. The last argument is 0
                // in every call to this method in this class.
                List<IdNamePair> lstIDNames = objBLGen.GetVTypesByBaseVType("768,6400,3328,1792,1280,6912,7936,8192,6144", ref sError, 0);
                if (lstIDNames == null)
                {
                    strError = sError;
                    return null;
                }
                lstVouchers = lstIDNames.Select(x => x.ID).ToList();
                // GroupBy followed by First keeps the first occurrence of each id in its original
                // order, so a type returned under two bases appears once. Example: ids 769, 770,
                // 769 become 769, 770.
                lstVouchers = lstVouchers.GroupBy(x => x).Select(y => y.First()).ToList();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEWayBillVouchers : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstVouchers;
        }
        /// <summary>
        /// Returns the full e-way bill field list when iVoucherType is among the types returned for
        /// thirteen base types, and an empty list otherwise. This base list includes all nine bases
        /// of GetEWayBillVouchers plus four more, so a voucher type can get fields here without
        /// appearing in that list.
        /// </summary>
        public List<IDNameTag> GetEWaybillFieldsByVtype(int iVoucherType, ref string strError)
        {
            List<IDNameTag> lstFileds = new List<IDNameTag>();
            try
            {
                string sError = string.Empty;
                List<IdNamePair> lstIDNames = objBLGen.GetVTypesByBaseVType("768,6400,3328,1792,1280,7424,5632,6912,2304,2560,7936,8192,6144", ref sError, 0);
                if (lstIDNames == null)
                {
                    strError = sError;
                    return null;
                }
                if (lstIDNames.Where(x => x.ID == iVoucherType).Count() > 0)
                {
                    // An error inside GetEWayBillFields is written to the local sError, not to
                    // strError, and its null result is returned unchanged.
                    lstFileds = GetEWayBillFields(ref sError);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEWaybillFields : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstFileds;
        }
        /// <summary>
        /// Reads the single e-way bill settings row from cGST_EWaybill, a table with no year
        /// suffix. ISNULL turns missing message type, mobile number and PIN values into 0 or an
        /// empty string so their conversions succeed. bShowcontent and bVoucherTrigger have no
        /// default, so a NULL in either throws and is caught.
        /// </summary>
        public GSTEWayBill GetEWayBill(int iCompId, ref string strError)
        {
            GSTEWayBill ObjGstSection = new GSTEWayBill();
            try
            {
                string sError = string.Empty;

                string sQuery = "select iEWId,bShowcontent,ISNULL(iSendMsgType,0) iSendMsgType,ISNULL(sMobileNo,'') sMobileNo,bVoucherTrigger,sUserName,sPassword,ISNULL(iExpImpPointPIN,0) iExpImpPointPIN from cGST_EWaybill";
                DataSet GSTSection = objBLReg.GetData(sQuery, ref sError, iCompId);
                if (GSTSection != null)
                {
                    // With no rows, the new object's default values are returned and strError
                    // stays unchanged.
                    if (GSTSection.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is read. SaveEWayBill clears the table and then
                        // writes a single row with iEWId 1.
                        DataRow drGSTSection = GSTSection.Tables[0].Rows[0];
                        ObjGstSection.iEWId = Convert.ToInt32(drGSTSection["iEWId"]);
                        ObjGstSection.bShowcontent = Convert.ToBoolean(drGSTSection["bShowcontent"]);
                        ObjGstSection.iSendMsgType = Convert.ToInt32(drGSTSection["iSendMsgType"]);
                        ObjGstSection.sMobileNo = Convert.ToString(drGSTSection["sMobileNo"]);
                        ObjGstSection.bVoucherTrigger = Convert.ToBoolean(drGSTSection["bVoucherTrigger"]);
                        ObjGstSection.UserName = Convert.ToString(drGSTSection["sUserName"]);
                        ObjGstSection.Password = Convert.ToString(drGSTSection["sPassword"]);
                        ObjGstSection.iExpImpPointPIN = Convert.ToInt32(drGSTSection["iExpImpPointPIN"]);
                    }
                }
                else
                {
                    // Failure returns the same default object rather than null, so callers have to
                    // check strError to detect it.
                    strError = sError;
                    return ObjGstSection;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEWayBill : " + ex.Message);
                strError = ex.Message;
                return ObjGstSection;
            }
            return ObjGstSection;
        }
        /// <summary>
        /// Replaces the stored e-way bill settings. The settings table is always emptied first, and
        /// a new row is inserted only when iCDId is above 0, so a call with iCDId of 0 or less just
        /// clears the settings. Returns -1 when the insert affects no rows or an exception is
        /// caught.
        /// </summary>
        public int SaveEWayBill(int iCompId, GSTEWayBill objGSTEWayBill, int iCDId, List<GSTEWayBill> lstEWBOnline, ref string strError)
        {
            int iRes = 0;
            string sError = string.Empty;
            try
            {
                // The delete's row count becomes iRes, so with iCDId of 0 or less the method
                // returns the number of rows removed, which can be 0.
                iRes = objBLReg.GetExecute("DELETE FROM cGST_EWaybill", ref sError, iCompId);

                if (iCDId > 0)
                {
                    // bool.ToString() gives True or False, written as quoted literals for the bit
                    // columns. iSendMsgType is also quoted, while iExpImpPointPIN is appended
                    // bare. String values pass through EscapeSql, and iEWId is always 1.
                    string sQuery = "INSERT INTO cGST_EWaybill (iEWId,bShowcontent,iSendMsgType,sMobileNo,bVoucherTrigger,sUserName,sPassword,iExpImpPointPIN,sGSTIN) values(1,'" +
                      objGSTEWayBill.bShowcontent.ToString() + "','" + objGSTEWayBill.iSendMsgType.ToString() + "','" + EscapeSql(objGSTEWayBill.sMobileNo) + "','" +
                      objGSTEWayBill.bVoucherTrigger.ToString() + "','" + EscapeSql(objGSTEWayBill.UserName) + "','" + EscapeSql(objGSTEWayBill.Password) + "'," +
                      objGSTEWayBill.iExpImpPointPIN.ToString() + ",'" + EscapeSql(objGSTEWayBill.sGSTIN) + "')";
                    iRes = objBLReg.GetExecute(sQuery, ref sError, iCompId);
                    // A row count of 0 or less counts as failure, and the credential table is left
                    // untouched in that case.
                    if (iRes <= 0)
                    {
                        strError = sError;
                        return -1;
                    }

                    // Credentials are replaced only when a non-empty list is given. A null or
                    // empty list keeps the existing rows. Each list entry becomes one row keyed by
                    // its iTagMasterId.
                    if (lstEWBOnline != null)
                    {
                        if (lstEWBOnline.Count > 0)
                        {
                            // This delete's row count replaces the settings insert result in iRes,
                            // so after a credential save the method returns how many old
                            // credential rows were removed, which can be 0.
                            iRes = objBLReg.GetExecute("DELETE FROM cGST_EWBCredentials", ref sError, iCompId);
                            foreach (GSTEWayBill o in lstEWBOnline)
                            {
                                sQuery = "INSERT INTO cGST_EWBCredentials(iTagMasterId,sEWBUserName,sEWBPassword,sGSTIN) values(" + o.iTagMasterId.ToString() + ",'" + EscapeSql(o.UserName) + "','" + EscapeSql(o.Password) + "','" + EscapeSql(o.sGSTIN) + "')";
                                // The result of each credential insert stays in iRet and does not
                                // change iRes.
                                int iRet = objBLReg.GetExecute(sQuery, ref sError, iCompId);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveEWayBill : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            return iRes;
        }
    }
}
