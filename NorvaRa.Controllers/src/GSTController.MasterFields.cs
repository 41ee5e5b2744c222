/*
 * Builds lists of master and voucher field mappings and returns them as JSON for dropdowns.
 * GetMasterfields calls GetVoucherGridFields and picks the voucher field whose sColumn equals the
 * requested master id. When that entry's iHBSFM is 5, it loads that master's field properties
 * through GetMasterFieldsByiMasterId and turns them into SelectListItems, adding the e-invoice
 * section details when there are any. GetMaster_Fields reads the same field properties but leaves
 * out the "Group" caption and keeps the data type and field id. On exceptions, both voucher
 * methods write to a log file and return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Collections;
using System.Data;

using Focus.Common.DataStructs;

using Focus.Masters.DataStructs;
using Focus.Masters.BL;

using DradeVel.DataStructs;
using DradeVel.BL;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Returns an empty list, not null, when no field properties come back; each remaining
        /// entry copies name, caption, data type and field id.
        /// </summary>
        private List<GSTFieldsMapping> GetMaster_Fields(int iCompId,string iMasterId)
        {
            FieldProperties[] objFieldProp = null;
            var dataSource = new List<GSTFieldsMapping>();
            objFieldProp = GetMasterFieldsByiMasterId(iCompId,Convert.ToInt32( iMasterId));


            //check its having any records.
            if (objFieldProp != null)
            {
                foreach (FieldProperties fp in objFieldProp)
                {
                    // The caption match is exact and case-sensitive, so only "Group" is skipped; a
                    // null caption converts to an empty string and is kept.
                    if (Convert.ToString(fp.FieldCaption) != "Group")
                    {
                        GSTFieldsMapping org = new GSTFieldsMapping();
                        org.sColumn = Convert.ToString(fp.FieldName);
                        org.sFocusFieldName = Convert.ToString(fp.FieldCaption);
                        org.iMasterDataType = Convert.ToInt32( fp.DataTypeId);
                        org.iFieldId = Convert.ToInt32(fp.FieldId);
                        dataSource.Add(org);
                    }
                }
            }
            return dataSource;
        }
        /// <summary>
        /// The result order is fixed: one blank entry first, then the business-layer voucher
        /// fields, then seven built-in entries with iHBSFM 2.
        /// </summary>
        private List<GSTFieldsMapping> GetVoucherGridFields(int iCompId, int iVoucherType)
        {
            try
            {
                // strError is a field shared across the controller, so it is cleared here before
                // being passed by ref.
                strError = string.Empty;
                List<GSTFieldsMapping> objVoucherFields = _BLEInvoice.GetVoucherFields(iCompId, iVoucherType, ref strError);

                // A null from the business layer becomes an empty list, so the Concat below still
                // yields the blank entry plus the built-in ones.
                if (objVoucherFields == null)
                {
                    objVoucherFields = new List<GSTFieldsMapping>();
                }

                List<GSTFieldsMapping> dataSource = new List<GSTFieldsMapping>();
                // The blank entry keeps index 0, ahead of every business-layer field.
                dataSource.Add(new GSTFieldsMapping() { sFocusFieldName ="", sColumn = "", sTableName ="", sTablePkey="", sJoinTableName="",sJoinPKey="",iHBSFM = 0});

                dataSource = dataSource.Concat(objVoucherFields).ToList();

                // add static fields.
                dataSource.Add(new GSTFieldsMapping() { iFieldPosition = 1, sFocusFieldName = "Unit", sColumn = "iUnit", sTableName = "tCore_Indta_", sTablePkey = "iBodyId", sJoinTableName = "mCore_Units", sJoinPKey = "iMasterId", iHBSFM = 2 });
                dataSource.Add(new GSTFieldsMapping() { iFieldPosition = 1, sFocusFieldName = "Quantity", sColumn = "fQuantity", sTableName = "tCore_Indta_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBodyId", iHBSFM = 2 });
                dataSource.Add(new GSTFieldsMapping() { iFieldPosition = 1, sFocusFieldName = "Rate", sColumn = "mRate", sTableName = "tCore_Indta_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBodyId", iHBSFM = 2 });

                // The batch fields read from tCore_Batch_ and join to tCore_Data_ on iBodyId, the
                // same join the quantity and rate entries use.
                dataSource.Add(new GSTFieldsMapping() { iFieldPosition = 1, sFocusFieldName = "Batch No", sColumn = "sBatchNo", sTableName = "tCore_Batch_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBodyId", iHBSFM = 2 });
                dataSource.Add(new GSTFieldsMapping() { iFieldPosition = 1, sFocusFieldName = "Expiry Date", sColumn = "iExpiryDate", sTableName = "tCore_Batch_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBodyId", iHBSFM = 2 });
                dataSource.Add(new GSTFieldsMapping() { iFieldPosition = 1, sFocusFieldName = "MfDate", sColumn = "iMfDate", sTableName = "tCore_Batch_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBodyId", iHBSFM = 2 });

                // Unlike the other built-in entries, this one reads from the master table
                // mCore_Currency and joins to tCore_Data_ on iCurrencyId.
                dataSource.Add(new GSTFieldsMapping() { iFieldPosition = 1, sFocusFieldName = "Currency", sColumn = "iCurrencyId", sTableName = "mCore_Currency", sTablePkey = "iCurrencyId", sJoinTableName = "tCore_Data_", sJoinPKey = "iCurrencyId", iHBSFM = 2 });


                return dataSource;
            }
            catch (Exception ex)
            {
                // Callers receive null after logging, so they must handle a null list.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] GetVoucherGridFields : " + ex.Message);
                return null;
            }
        }



        /// <summary>
        /// Returns "" when no voucher field matches, { _masterfields } when one matches, and adds
        /// _BLsource when section details exist. For example, iMasterId 1005 matches the voucher
        /// entry whose sColumn is "1005".
        /// </summary>
        public ActionResult GetMasterfields(int iCompId, int iVoucherType, int iMasterId)
        {
            var dataSource = new List<GSTFieldsMapping>();
            int iMasterReference = -1;
            int iHBSFM = -1;

            try
            {
                var objVoucherFields = GetVoucherGridFields(iCompId, iVoucherType);
                // SingleOrDefault throws if two entries share the same sColumn, and Where throws
                // if the list is null. Both cases fall into the catch below, which returns null.
                var objField = objVoucherFields.Where(x => x.sColumn == Convert.ToString(iMasterId)).SingleOrDefault();

                if (objField != null)
                {
                    // Only iHBSFM 5 loads master fields; any other value still returns JSON, but
                    // with an empty _masterfields.
                    if (Convert.ToInt32(objField.iHBSFM) == 5)
                    {
                        iMasterReference = Convert.ToInt32(objField.sColumn);
                        iHBSFM = objField.iHBSFM;

                        FieldProperties[] objFieldProp = null;
                        objFieldProp = GetMasterFieldsByiMasterId(iCompId, Convert.ToInt32 (iMasterReference));


                        //check its having any records.
                        if (objFieldProp != null)
                        {
                            int iFieldPosition = 0;
                            foreach (FieldProperties fp in objFieldProp)
                            {
                                GSTFieldsMapping org = new GSTFieldsMapping();
                                org.sColumn = Convert.ToString(fp.FieldName);
                                org.sFocusFieldName = Convert.ToString(fp.FieldCaption);
                                dataSource.Add(org);

                                iFieldPosition = iFieldPosition + 1;
                            }
                        }

                    }

                    // Section details are fetched for any matched field, whatever its iHBSFM.
                    var objMaster = _BLEInvoice.GetEInvoiceSectionDetails(iCompId, iVoucherType, null, ref strError);

                    // The projection is lazy, so the list is enumerated only when Json serializes
                    // the result.
                    IEnumerable<SelectListItem> masterfields = dataSource.Select(m => new SelectListItem()
                    {
                        Text = m.sFocusFieldName,
                        Value = m.sColumn
                    });

                    // _BLsource is included only when the section list is non-null and has at
                    // least one item.
                    if (objMaster != null)
                    {
                        if (objMaster.Count > 0)
                            return Json(new { _BLsource = objMaster, _masterfields = masterfields }, JsonRequestBehavior.AllowGet);
                    }

                    return Json(new { _masterfields = masterfields }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json("", JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] GetMasterfields : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns null when HttpRuntime.AppDomainAppId is null, and both callers treat that as no
        /// fields. Any error text placed in err is discarded here.
        /// </summary>
        public FieldProperties[] GetMasterFieldsByiMasterId(int iCompId, int iMasterType)
        {
            string err = string.Empty;
            FieldProperties[] fieldprops = null;

            var _appDomainAppId = HttpRuntime.AppDomainAppId;
            if (_appDomainAppId != null)
            {
                MasterGeneration argMasterObj = new MasterGeneration(iCompId);
                fieldprops = argMasterObj.GetMasterHeaderBodyFields(iMasterType, false, iCompId, ref err);
            }

            return fieldprops;

        }


    }
}
