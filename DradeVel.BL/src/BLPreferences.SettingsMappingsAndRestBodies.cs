using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The members of BLPreferences that its callers use and no piece of 013 holds.
    /// </summary>
    public partial class BLPreferences
    {
        /// <summary>
        /// The company's GST preferences for the year (cGST_Preferences). A company whose
        /// preferences were never saved gets an empty one (iCDId 0); a failed query gives null
        /// with the reason in strError.
        /// </summary>
        public GSTPreferences GetPreferencesDetails(int iCompId, int iYearId, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData("select * from cGST_Preferences where iCompanyId = @iCompanyId and iYearId = @iYearId", ref strError, iCompId,
                    "@iCompanyId", iCompId, "@iYearId", iYearId);
                if (ds == null)
                {
                    return null;
                }
                List<GSTPreferences> lstPref = new BL_General().ConvertToList<GSTPreferences>(ds);
                return lstPref.Count > 0 ? lstPref[0] : new GSTPreferences();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetPreferencesDetails : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The company's e-invoice settings (cGST_EInvoice). Without e-invoicing set up the
        /// settings are empty (iEInvoiceId 0); a failed query gives null with the reason in
        /// strError.
        /// </summary>
        public GSTEInvoice GetEInvoiceDetails(int iCompId, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData("select top 1 * from cGST_EInvoice order by iEInvoiceId", ref strError, iCompId);
                if (ds == null)
                {
                    return null;
                }
                List<GSTEInvoice> lstEInvoice = new BL_General().ConvertToList<GSTEInvoice>(ds);
                return lstEInvoice.Count > 0 ? lstEInvoice[0] : new GSTEInvoice();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetEInvoiceDetails : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
    
        /// <summary>
        /// Whether the GST returns are filed online: the returns API is switched on for the
        /// program (GSTNConstants.GSTReturnsAPIEnable). When it is off the return queries keep
        /// only the vouchers not yet filed (GST status 0 or 6).
        /// </summary>
        public bool IsReturnsEnabled(int iCompId, ref string strError)
        {
            return Focus.GSTN.API.GSTNConstants.GSTReturnsAPIEnable;
        }

        // BLPreferences.RCMSelfInvoiceSetup declares objBLGen and objBLReg; no piece sets them: this constructor does.
        public BLPreferences()
        {
            objBLGen = new BL_General();
            objBLReg = new BL_Registry();
        }

        /// <summary>
        /// The GST integration details (cGST_Integration: contact, address, city) of the
        /// company's GST preferences for the current year, else the common ones (iCDId 0), as the
        /// e-invoice query joins them. None gives empty details; a failed query gives null with
        /// the reason in strError.
        /// </summary>
        public GSTIntegration GetIntegrationDetails(int iCompId, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData(@"select top 1 I.* from cGST_Integration I
                    where I.iCDId = 0 or I.iCDId in (select P.iCDId from cGST_Preferences P where P.iCompanyId = @iCompanyId and P.iYearId = @iYearId)
                    order by I.iCDId desc", ref strError, iCompId, "@iCompanyId", iCompId, "@iYearId", FConvert.GetYearId(iCompId));
                if (ds == null)
                {
                    return null;
                }
                List<GSTIntegration> lstIntegration = new BL_General().ConvertToList<GSTIntegration>(ds);
                return lstIntegration.Count > 0 ? lstIntegration[0] : new GSTIntegration();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetIntegrationDetails : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        // The date conversions the pieces (.20, .24, .25) read through objBLDate, which no piece declares.
        private BL_DateTime objBLDate = new BL_DateTime();

        /// <summary>
        /// The company's provisional assessment orders (cGST_ProvAsst), those of one order number
        /// when sOrderNo is given. The callers ask for kind 1 (every order, to pick one by id); no
        /// other kind is known. A failed query gives an empty list with the reason in strError.
        /// </summary>
        public List<ProvAsst> GetProvAsst(int iCompId, string sOrderNo, int iType, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData("select * from cGST_ProvAsst where @sOrderNo = '' or sOrderNo = @sOrderNo order by iPAId", ref strError, iCompId,
                    "@sOrderNo", sOrderNo ?? string.Empty);
                return ds == null ? new List<ProvAsst>() : new BL_General().ConvertToList<ProvAsst>(ds);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetProvAsst : " + ex.Message);
                strError = ex.Message;
                return new List<ProvAsst>();
            }
        }

        /// <summary>
        /// The products a provisional assessment order covers (cGST_ProvAsstProducts), with their
        /// names from the product master, each marked as checked. The callers ask for kind 1; no
        /// other kind is known. A failed query gives an empty list with the reason in strError.
        /// </summary>
        public List<ProvAsstProducts> GetProvAsstProducts(int iCompId, int iPAId, int iType, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData("select pap.iPId, pap.iMasterId, pap.iPAId, product.sName, cast(1 as bit) IsChecked from cGST_ProvAsstProducts pap " +
                    "left join mCore_Product product on product.iMasterId = pap.iMasterId where pap.iPAId = @iPAId order by pap.iPId", ref strError, iCompId, "@iPAId", iPAId);
                return ds == null ? new List<ProvAsstProducts>() : new BL_General().ConvertToList<ProvAsstProducts>(ds);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetProvAsstProducts : " + ex.Message);
                strError = ex.Message;
                return new List<ProvAsstProducts>();
            }
        }
    
        /// <summary>
        /// The body of the program's REST requests and answers (vouchers posted, suspended or
        /// deleted through the API): the rows sent (data), and the answer's result (1 done) and
        /// message.
        /// </summary>
        public class HashData
        {
            public List<Hashtable> data { get; set; }
            public int result { get; set; }
            public string message { get; set; }
        }

        /// <summary>
        /// A price book line as the REST price book import takes it (the e-way bill rate import
        /// and 032's price import post it): the product (ProductId__Id), the rate columns
        /// Val0–Val13 (the GST rates in Val2–Val4), dates and flags, all as text.
        /// </summary>
        public class PriceBody
        {
            public string ProductId__Id { get; set; }
            public string StartDate { get; set; }
            public string EndDate { get; set; }
            public string Rate { get; set; }
            public string Val0 { get; set; }
            public string Val1 { get; set; }
            public string Val2 { get; set; }
            public string Val3 { get; set; }
            public string Val4 { get; set; }
            public string Val5 { get; set; }
            public string Val6 { get; set; }
            public string Val7 { get; set; }
            public string Val8 { get; set; }
            public string Val9 { get; set; }
            public string Val10 { get; set; }
            public string Val11 { get; set; }
            public string Val12 { get; set; }
            public string Val13 { get; set; }
            public string AuthStatus { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public string EditedFromDetails { get; set; }
            public string MarkDeletedDetails { get; set; }
            public string SyncReceivedDateDetails { get; set; }
            public string EditingLocation { get; set; }
        }

        /// <summary>
        /// The price book's header as the REST price book import takes it: its name and
        /// abbreviation, active flag and the record flags, as text.
        /// </summary>
        public class PriceHeader
        {
            public string PriceBookName { get; set; }
            public string Abbrevtion { get; set; }
            public string bActive { get; set; }
            public string EditedFrom { get; set; }
            public string MarkDeleted { get; set; }
            public string SyncReceivedDate { get; set; }
            public string EditingLocation { get; set; }
        }

        /// <summary>
        /// One price book of the REST import: its header and lines.
        /// </summary>
        public class Datum
        {
            public PriceHeader Header { get; set; }
            public List<PriceBody> Body { get; set; }
        }

        /// <summary>
        /// The REST price book import's body: the price books in data.
        /// </summary>
        public class RootObject
        {
            public List<Datum> data { get; set; }
        }

        /// <summary>
        /// Deletes a voucher mapping (a GST section of the year, cGST_Sections_, with its field
        /// and account mappings) in one transaction. The sections deleted (1), 0 when there was
        /// none or the delete failed (the reason in strError).
        /// </summary>
        public int DeleteVoucherMappingData(int iCompId, string sMapId, ref string strError)
        {
            try
            {
                DataSet ds = new BL_Registry().GetData(string.Format(@"set xact_abort on
                    begin tran
                    delete from cGST_Sectiondetails_{0} where iSId = @iSId
                    delete from cGST_SectionAccountdetails_{0} where iSId = @iSId
                    delete from cGST_Sections_{0} where iSId = @iSId
                    select @@ROWCOUNT iDeleted
                    commit tran", FConvert.GetYearId(iCompId)), ref strError, iCompId, "@iSId", Convert.ToInt32(sMapId));
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    return 0;
                }
                return Convert.ToInt32(ds.Tables[0].Rows[0]["iDeleted"]);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] DeleteVoucherMappingData : " + ex.Message);
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// BLPreferences.InsertTriggers: whether the voucher type's GST section has the e-way bill on (bEWaybill of
        /// the year's cGST_Sections_, as BL_General.IsEWayBillEnabled reads it, on this company).
        /// </summary>
        public bool IsEwaybillEnable(int iCompId, int iVType, ref string strError)
        {
            int iYearId = GetiYearID.iYearID;
            DataSet ds = objBLReg.GetData(string.Format("SELECT s.bEWaybill FROM cGST_Sections_{0} s JOIN cCore_Vouchers_{0} vt ON vt.iVoucherType = s.iVoucherType WHERE s.iVoucherType = @iVoucherType AND s.bEWaybill = 1", iYearId), ref strError, iCompId, "@iVoucherType", iVType);
            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && Convert.ToBoolean(ds.Tables[0].Rows[0]["bEWaybill"]);
        }

        /// <summary>
        /// BLPreferences.InsertTriggers: whether the e-invoice is on for the voucher type (BLEWaybill.IsEInvoiceEnabled).
        /// </summary>
        public bool IsEInvoiceEnable(int iCompId, int iVType, ref string strError)
        {
            return new BLEWaybill().IsEInvoiceEnabled(iCompId, iVType, ref strError);
        }

        /// <summary>
        /// The voucher types mapped for e-invoicing (cGST_EInvoiceSections_ of the year) with
        /// their names; null with the reason in strError when the query fails.
        /// </summary>
        public List<EInvoice> GetEInvoiceMappingDetails(int iCompId, ref string strError)
        {
            int iYearId = GetiYearID.iYearID;
            DataSet ds = objBLReg.GetData(string.Format("select s.iEInvoiceSId, s.iVoucherType, v.sName sVoucherName from cGST_EInvoiceSections_{0} s JOIN cCore_Vouchers_{0} v ON v.iVoucherType = s.iVoucherType", iYearId), ref strError, iCompId);
            return ds == null ? null : objBLGen.ConvertToList<EInvoice>(ds);
        }

        /// <summary>
        /// The bulk e-invoice screen's voucher types: each voucher type mapped for e-invoicing
        /// once, with its name and its kind iVType from the voucher class, numbered as the
        /// e-invoice voucher mapping numbers it (1 sales, 2 purchases, 3 sales returns, 4 purchase
        /// returns, 5 credit note, 6 debit note, 7 receipt, 8 payment, 9 and 10 the other classes
        /// that mapping names, 0 any other); null with the reason in strError when the query fails.
        /// </summary>
        public List<EInvoice> GetBulkEInvoiceMappingDetails(int iCompId, ref string strError)
        {
            DataSet ds = objBLReg.GetData(string.Format("select distinct s.iVoucherType, v.sName sVoucherName, CASE WHEN (s.iVoucherType&0xff00 IN (3328,5632,6144,6912,7424)) THEN 1 WHEN (s.iVoucherType&0xff00 IN (768,1280,2304,2560,7936,8192)) THEN 2 WHEN (s.iVoucherType&0xff00 = 1792) THEN 3 WHEN (s.iVoucherType&0xff00 = 6400) THEN 4 WHEN (s.iVoucherType&0xff00 = 4096) THEN 5 WHEN (s.iVoucherType&0xff00 = 3840) THEN 6 WHEN (s.iVoucherType&0xff00 = 4608) THEN 7 WHEN (s.iVoucherType&0xff00 = 4864) THEN 8 WHEN (s.iVoucherType&0xff00 = 2048) THEN 9 WHEN (s.iVoucherType&0xff00 = 5376) THEN 10 ELSE 0 END iVType from cGST_EInvoiceSections_{0} s JOIN cCore_Vouchers_{0} v ON v.iVoucherType = s.iVoucherType", GetiYearID.iYearID), ref strError, iCompId);
            return ds == null ? null : objBLGen.ConvertToList<EInvoice>(ds);
        }

        /// <summary>
        /// The GST fields of a return section's voucher mapping: each field's name in the voucher
        /// (Name) with the parameter the return reads it by (Tag): the taxable value and the tax
        /// rates and amounts that every section's mapping is read by (txval, crt, srt, irt, csrt,
        /// the cess and state cess, discount, other charges and round off). The callers add the
        /// section's own fields (shipping, original invoice, bill of a reverse-charge purchase)
        /// themselves. A new list each call, as the callers add to it.
        /// </summary>
        public List<IDNameTag> GetGSTFields(int iCompId, string sSectionName, int iVoucherType, ref string strError)
        {
            return new List<IDNameTag>
            {
                new IDNameTag { Name = "Taxable Value", Tag = "txval" },
                new IDNameTag { Name = "CGST", Tag = "crt" },
                new IDNameTag { Name = "SGST", Tag = "srt" },
                new IDNameTag { Name = "IGST", Tag = "irt" },
                new IDNameTag { Name = "Cess", Tag = "csrt" },
                new IDNameTag { Name = "Cess Non-Advol", Tag = "CesNonAdVal" },
                new IDNameTag { Name = "State Cess Rate", Tag = "StateCes" },
                new IDNameTag { Name = "State Cess Non-Advol", Tag = "StateCesNonAdvlAmt" },
                new IDNameTag { Name = "Discount", Tag = "Discount" },
                new IDNameTag { Name = "Other Charges", Tag = "OtherCharges" },
                new IDNameTag { Name = "Round Off", Tag = "roundoff" }
            };
        }
}
}
