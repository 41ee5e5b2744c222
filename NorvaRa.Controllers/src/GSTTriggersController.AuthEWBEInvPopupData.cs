/*
 * Turns a voucher posted as JSON into the data later e-way bill and e-invoice steps need, handing
 * all of it over through Session entries. The first header element carries voucher metadata; the
 * rest are field name/value pairs used to find the document number, ledger, sub-ledger, masters
 * and e-way bill header fields. Line rows give product ids and tax rates, which become per-line
 * tax amounts. Those amounts, with the header, feed ClsTriggersW.IsValidEWayBillEntry, which fills
 * the e-way bill header stored in Session["objEwaybillHeader"]. The JSON reply carries only a
 * success flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.Help;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using DotNet.Highcharts;
using Focus.Common.DataStructs;
using ClosedXML;
using ClosedXML.Excel;
using Newtonsoft.Json;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// ValidateInput(false) lets the raw voucher JSON through even when it holds angle brackets
        /// or similar characters that ASP.NET request validation would refuse.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult AuthEWBEInvPopupdata(string objVoucher)
        {
            string sError = string.Empty;
            if (!string.IsNullOrEmpty(objVoucher))
            {
                JsonSerializerSettings oSettings = new JsonSerializerSettings();
                // Null JSON values are skipped during deserialization, so their members keep the
                // defaults of the data classes.
                oSettings.NullValueHandling = NullValueHandling.Ignore;
                MetaDataVoucher objVoucherdata = JsonConvert.DeserializeObject<MetaDataVoucher>(objVoucher, oSettings);
                if (objVoucherdata != null)
                {
                    // Element 0 is the metadata header; an empty header collection makes this
                    // index throw.
                    var objheader = objVoucherdata.data.header.ToList()[0];
                    // The remaining elements are the field/value pairs all later lookups search by
                    // sFieldName.
                    List<Header> lstHeader = objVoucherdata.data.header.ToList().Skip(1).ToList();

                    // Null entries are dropped so the sFieldName predicates below never
                    // dereference null.
                    lstHeader = lstHeader.Where(x => x != null).ToList();

                    bool LiteVersion = objheader.LiteVersion;
                    bool IsLyte = LiteVersion;
                    // The Lite flag is kept in Session for later requests; IsLyte carries the same
                    // value locally and later picks the tax column names and the CDID source.
                    Session["bValreNix_Version"] = LiteVersion;

                    int CompanyId = objheader.CompanyId;
                    Session["CompanyId"] = CompanyId;

                    int YearId = Focus.Common.DataStructs.FConvert.GetYearId(CompanyId);

                    string sDocNo = string.Empty;
                    int iDocDate = objheader.AccountingDate;
                    int iVoucherType = objheader.iVoucherType;
                    Session["iVoucherType"] = iVoucherType;
                    string sVoucherAbbreviation = objheader.sVoucherAbbreviation;
                    // A DocNo field is required: if none is present, the [0] index throws before
                    // any session data beyond this point is written.
                    string sVoucherNo = Convert.ToString(lstHeader.Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
                    Session["sVoucherNo"] = sVoucherNo;
                    int iBookAC = 0;
                    int iSubLedgerAC = 0;
                    int A = 0;
                    string sLedgerId = string.Empty;
                    string sSubLedgerId = string.Empty;

                    // Ledger id priority is CustomerAC, then VendorAC, then Account. The first
                    // field present wins even if its value is not numeric.
                    if (lstHeader.Where(x => x.sFieldName == "CustomerAC").Count() > 0)
                    { sLedgerId = Convert.ToString(lstHeader.Where(x => x.sFieldName == "CustomerAC").ToList()[0].FieldValue); }
                    else if (lstHeader.Where(x => x.sFieldName == "VendorAC").Count() > 0)
                    { sLedgerId = Convert.ToString(lstHeader.Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldValue); }
                    else if (lstHeader.Where(x => x.sFieldName == "Account").Count() > 0)
                    { sLedgerId = Convert.ToString(lstHeader.Where(x => x.sFieldName == "Account").ToList()[0].FieldValue); }
                    // TryParse leaves A at 0 for an empty or non-numeric value. Only a positive id
                    // is stored, and otherwise Session["iBookAC"] keeps whatever it held before.
                    if (int.TryParse(sLedgerId, out A)) { }
                    if (A>0)
                    {
                        iBookAC = A;
                        Session["iBookAC"] = A;
                    }
                    // Sub-ledger handling runs only when the company enables it for GST. The
                    // header field to read is named after the master whose ID matches
                    // MasterType.SubLedger.
                    if (objBLGen.IsSubLedgerEnabledOnGST(CompanyId))
                    {
                        List<IdNameTag> ltClassName = objBLGen.GetMastersInfo(CompanyId, ref sError);
                        if (ltClassName == null)
                        {
                            ltClassName = new List<IdNameTag>();
                        }
                        string sSubLedgerMasterName = string.Empty;
                        if (ltClassName.Where(x => x.ID == (int)MasterType.SubLedger).Count() > 0)
                        {
                            sSubLedgerMasterName = ltClassName.Where(x => x.ID == (int)MasterType.SubLedger).ToList()[0].Name;
                        }
                        if (lstHeader.Where(x => x.sFieldName == sSubLedgerMasterName).Count() > 0)
                        { sSubLedgerId = Convert.ToString(lstHeader.Where(x => x.sFieldName == sSubLedgerMasterName).ToList()[0].FieldValue); }
                        int B = 0;
                        // Same rule as the ledger: only a positive parsed id reaches iSubLedgerAC
                        // and the session, and otherwise iSubLedgerAC stays 0.
                        if (int.TryParse(sSubLedgerId, out B)) { }
                        if (B > 0)
                        {
                            iSubLedgerAC = B;
                            Session["iSubLedgerAC"] = B;
                        }

                    }

                    List<IdNamePair> lstMasters = new List<IdNamePair>();
                    List<VoucherMapping> lstBlankData = new List<VoucherMapping>();
                    if (objVoucherdata != null)
                    {
                        ClsTriggersW objTriggersW = new ClsTriggersW();
                        List<EWayBillTaxes> lststaticEwaybilltaxes = new List<EWayBillTaxes>();
                        BL_Registry bLReg = new BL_Registry();
                        List<FCoreMaster> lstMainMasters = new List<FCoreMaster>();
                        List<IdNamePair> lstMasterList = new List<IdNamePair>();

                        lstMainMasters = objBLGen.GetFConfigureMasters();
                        // Only header metadata of master data type are considered for the masters
                        // list.
                        List<MetaDataHeader> lstMetaHeader = objheader.MetaDataHeader.Where(x => x.iDataTypeId == (int)DataType.Master).ToList();

                        foreach (MetaDataHeader item in lstMetaHeader)
                        {
                            string fieldName = item.sFieldName;
                            switch (fieldName)
                            {
                                case "SalesAC": break;
                                case "CustomerAC": break;
                                case "VendorAC": break;
                                case "PlaceofSupply": break;
                                case "City": break;
                                case "StateName": break;
                                default:
                                    // A header entry must match both the field name and the field
                                    // id of its metadata. Name holds the field name and Tag the
                                    // raw value, the selected master record id.
                                    List<Header> lstoHeader = lstHeader.Where(x => x.sFieldName == fieldName && x.iFieldId == item.iFieldId).ToList();
                                    if (lstoHeader.Count == 0) break;
                                    IdNamePair oIdNamePair = new IdNamePair();
                                    oIdNamePair.Name = lstoHeader[0].sFieldName;
                                    oIdNamePair.Tag = lstoHeader[0].FieldValue;
                                    lstMasters.Add(oIdNamePair);
                                    break;
                            }

                        }
                        // Each collected master whose Name equals a configured master caption gets
                        // that master's type id as its ID. Unmatched entries keep the ID of a new
                        // IdNamePair, so the place-of-supply lookup by ID cannot find them.
                        if (lstMasters.Count > 0)
                        {
                            int P = 0;
                            foreach (IdNamePair oItem in lstMasters)
                            {
                                if (lstMainMasters.Where(x => x.sCaption == oItem.Name).ToList().Count() > 0)
                                {
                                    oItem.ID = (lstMainMasters.Where(x => x.sCaption == oItem.Name).ToList())[0].iMasterTypeId;
                                    oItem.Name = (lstMainMasters.Where(x => x.sCaption == oItem.Name).ToList())[0].sCaption;
                                    var Tag = lstMasters[P].Tag;
                                    oItem.Tag = Tag;
                                }
                                P = P + 1;
                            }

                        }

                        #region validating mapped products and return data

                        List<List<MetaDataRows>> lstMetaRow = objVoucherdata.data.body.rows;

                        Session["VoucherHeader"] = lstHeader.ToList();///For Validation Purpose in Controller

                        // Returns the invoice-validation sections per voucher type. Without at
                        // least one entry for this voucher type, no tax or e-way bill data is
                        // built, yet the reply still reports success.
                        lstBlankData = objBLPreferences.GetSectionsDataforInvoiceValidation(CompanyId, ref sError);
                        if (lstBlankData != null)
                        {
                            var iCount = lstBlankData.Where(x => x.iVoucherType == iVoucherType).Count();
                            if (iCount > 0)
                            {
                                int RowNo = 1;
                                int iBook = 0; int iPosTag = 0;
                                List<int> lstProductArray = new List<int>();
                                List<GSTFieldsMapping> lstGSTData = new List<GSTFieldsMapping>();
                                List<MProduct> lstProduct = new List<MProduct>();
                                lstBlankData = lstBlankData.Where(x => x.iVoucherType == iVoucherType).ToList();

                                iCount = lstBlankData[0].iVMCount;
                                string strSectionName = lstBlankData[0].sSectionName;

                                // For iVType 1 or 2 the GST field mapping is restricted to the
                                // first section's name; other types fetch the mapping for the
                                // voucher type alone.
                                if (lstBlankData[0].iVType == 1 || lstBlankData[0].iVType == 2)
                                {
                                    lstGSTData = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, strSectionName, string.Empty, ref sError);
                                }
                                else
                                {
                                    lstGSTData = objBLPreferences.GetVoucherMappingDatabyVtBt(iVoucherType, string.Empty, string.Empty, ref sError);
                                }
					
					// Default row column names. For the non-Lite version they are replaced by the
					// mapped Focus field names with "Inp" removed, so a mapped name "InpCGST"
					// becomes "CGST".
					string sCGSTField = "CGST";
				        string sSGSTField = "SGST";
				        string sIGSTField = "IGST";
				        string sCessField = "Cess";
				        string sTaxableValue = "Taxable Value";

				        if (!IsLyte)
				        {
					        // The parameters crt, srt, irt, csrt and txval select the CGST, SGST,
					        // IGST, Cess and taxable-value columns respectively; a parameter with
					        // no mapping keeps its default name.
					        List<GSTFieldsMapping> oGSTFieldsmapping = lstGSTData.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt" ||
					        x.sParameterName == "txval").ToList();
					        if (oGSTFieldsmapping != null)
					        {
						        if(oGSTFieldsmapping.Where(x=>x.sParameterName=="crt").Count()>0)
						        {
						        sCGSTField = oGSTFieldsmapping.Where(x => x.sParameterName == "crt").ToList()[0].sFocusFieldName.Replace("Inp","");
						        }
						        if (oGSTFieldsmapping.Where(x => x.sParameterName == "srt").Count() > 0)
						        {
						        sSGSTField = oGSTFieldsmapping.Where(x => x.sParameterName == "srt").ToList()[0].sFocusFieldName.Replace("Inp","");
						        }
						        if (oGSTFieldsmapping.Where(x => x.sParameterName == "irt").Count() > 0)
						        {
						        sIGSTField = oGSTFieldsmapping.Where(x => x.sParameterName == "irt").ToList()[0].sFocusFieldName.Replace("Inp","");
						        }
						        if (oGSTFieldsmapping.Where(x => x.sParameterName == "csrt").Count() > 0)
						        {
						        sCessField = oGSTFieldsmapping.Where(x => x.sParameterName == "csrt").ToList()[0].sFocusFieldName.Replace("Inp","");
						        }
						        if (oGSTFieldsmapping.Where(x => x.sParameterName == "txval").Count() > 0)
						        {
						        sTaxableValue = oGSTFieldsmapping.Where(x => x.sParameterName == "txval").ToList()[0].sFocusFieldName.Replace("Inp","");
						        }
					        }
				        }


                                // Builds one MProduct per body row, numbering rows from 1 in the
                                // order they arrive.
                                foreach (List<MetaDataRows> ItemRow in lstMetaRow)
                                {
                                    MProduct oProduct = new MProduct();
                                    oProduct.Row = RowNo;

                                    decimal Num = new decimal();
                                    List<MetaDataRows> oItemRow = ItemRow.Where(x => x != null).ToList();
                                    List<MetaDataRows> lstItemIDRow = oItemRow.Where(x => x.sFieldName == "Product" || x.sFieldName == "Item").ToList();
                                    if (lstItemIDRow.Count > 0)
                                    {
                                        // Convert.ToInt32 throws on a non-numeric Product/Item
                                        // value; a row with neither field keeps the MasterId of a
                                        // new MProduct.
                                        lstProductArray.Add(Convert.ToInt32(lstItemIDRow[0].FieldValue));
                                        oProduct.MasterId = Convert.ToInt32(lstItemIDRow[0].FieldValue);
                                    }


                                    lstItemIDRow = oItemRow.Where(x => x.sFieldName == (sCGSTField)).ToList();
                                    if (lstItemIDRow.Count > 0)
                                    {
                                        // TryParse guards each rate: a missing or non-numeric cell
                                        // leaves that rate at the MProduct default instead of
                                        // throwing.
                                        if (decimal.TryParse(Convert.ToString(lstItemIDRow[0].FieldValue), out Num))
                                        {
                                            oProduct.CGST = Convert.ToDecimal(lstItemIDRow[0].FieldValue);
                                        }
                                    }
                                    lstItemIDRow = oItemRow.Where(x => x.sFieldName == (sSGSTField)).ToList();
                                    if (lstItemIDRow.Count > 0)
                                    {
                                        Num = new decimal();
                                        if (decimal.TryParse(Convert.ToString(lstItemIDRow[0].FieldValue), out Num))
                                        {
                                            oProduct.SGST = Convert.ToDecimal(lstItemIDRow[0].FieldValue);
                                        }
                                    }
                                    lstItemIDRow = oItemRow.Where(x => x.sFieldName == (sIGSTField)).ToList();
                                    if (lstItemIDRow.Count > 0)
                                    {
                                        Num = new decimal();
                                        if (decimal.TryParse(Convert.ToString(lstItemIDRow[0].FieldValue), out Num))
                                        {
                                            oProduct.IGST = Convert.ToDecimal(lstItemIDRow[0].FieldValue);
                                        }
                                    }
                                    lstItemIDRow = oItemRow.Where(x => x.sFieldName == (sCessField)).ToList();
                                    if (lstItemIDRow.Count > 0)
                                    {
                                        Num = new decimal();
                                        if (decimal.TryParse(Convert.ToString(lstItemIDRow[0].FieldValue), out Num))
                                        {
                                            oProduct.Cess = Convert.ToDecimal(lstItemIDRow[0].FieldValue);
                                        }
                                    }
                                    lstItemIDRow = oItemRow.Where(x => x.sFieldName == (sTaxableValue)).ToList();
                                    if (lstItemIDRow.Count > 0)
                                    {
                                        Num = new decimal();
                                        if (decimal.TryParse(Convert.ToString(lstItemIDRow[0].FieldValue), out Num))
                                        {
                                            oProduct.TaxableValue = Convert.ToDecimal(lstItemIDRow[0].FieldValue);
                                        }
                                    }

                                    RowNo = RowNo + 1;

                                    lstProduct.Add(oProduct);
                                }

                                #region initialising parameters

                                string splaceofSupply = string.Empty;
                                string MultipleEntityTag = "";
                                string MultipleEntityTaginstance = "";
                                string ssubMultipleEntityTag = "";
                                bool IsPosMultipletag = false;
                                string sfPlaceSupply = string.Empty;
                                string stPlaceSupply = string.Empty;

                                // GetPlaceofSupply reports through its ref arguments whether place
                                // of supply comes from a master tag (IsPosMultipletag) and, if so,
                                // which master type id (MultipleEntityTag).
                                int posTag = objTriggers.GetPlaceofSupply(CompanyId, ref IsPosMultipletag, ref MultipleEntityTag, ref MultipleEntityTaginstance, ref ssubMultipleEntityTag);

                                if (IsPosMultipletag)
                                {
                                    // MultipleEntityTag must parse as an integer. The voucher's
                                    // master of that type supplies its Tag as iPosTag, and iPosTag
                                    // stays 0 when the voucher has no such master.
                                    var objposid = lstMasters.Where(x => x.ID == Convert.ToInt32(MultipleEntityTag)).ToList();
                                    if (objposid.Count > 0)
                                    {
                                        iPosTag = Convert.ToInt32(objposid[0].Tag);
                                    }
                                    Session["iFATag"] = iPosTag;
                                }
                                else
                                {
                                    // Reset to null so a tag stored by an earlier voucher is not
                                    // read for this one.
                                    Session["iFATag"] = null;
                                }

                                EWayBillHeader oEeayBillheader = new EWayBillHeader();

                                if (lstProduct.Count > 0 && lstProduct != null)
                                {
                                    string[] Products = new string[lstProduct.Count];
                                    for (int pnum = 0; pnum <= lstProduct.Count - 1; pnum++)
                                    {
                                        // Products holds the master ids as strings in row order,
                                        // index-aligned with lststaticEwaybilltaxes.
                                        Products[pnum] = lstProduct[pnum].MasterId.ToString();

                                        //Calculations
                                        EWayBillTaxes oDirectEwaybilltax = new EWayBillTaxes();
                                        oDirectEwaybilltax.CGST = lstProduct[pnum].CGST;
                                        oDirectEwaybilltax.SGST = lstProduct[pnum].SGST;
                                        oDirectEwaybilltax.IGST = lstProduct[pnum].IGST;
                                        oDirectEwaybilltax.Cess = lstProduct[pnum].Cess;
                                        oDirectEwaybilltax.TaxableValue = lstProduct[pnum].TaxableValue;

                                        // Each amount is taxable value times rate over 100. For
                                        // example, a taxable value of 1000 at CGST 9 gives
                                        // CGSTAmount 90, and at IGST 18 gives IGSTAmount 180.
                                        oDirectEwaybilltax.CGSTAmount = lstProduct[pnum].TaxableValue * lstProduct[pnum].CGST / 100;
                                        oDirectEwaybilltax.SGSTAmount = lstProduct[pnum].TaxableValue * lstProduct[pnum].SGST / 100;
                                        oDirectEwaybilltax.IGSTAmount = lstProduct[pnum].TaxableValue * lstProduct[pnum].IGST / 100;
                                        oDirectEwaybilltax.CessAmount = lstProduct[pnum].TaxableValue * lstProduct[pnum].Cess / 100;
                                        oDirectEwaybilltax.TaxableAmount = lstProduct[pnum].TaxableValue;

                                        lststaticEwaybilltaxes.Add(oDirectEwaybilltax);
                                    }
                                    Session["lststaticEwaybilltaxes"] = lststaticEwaybilltaxes;

                                    Session["lstProductArray"] = Products;

                                    List<Header> lstoheader;
                                    //EWbillHeader Attrributes

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "eTransType").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        oEeayBillheader.eTransType = Convert.ToInt32(lstoheader[0].FieldValue);
                                    }

                                    ///Integrations part session filling 
                                    lstoheader = lstHeader.Where(x => x.sFieldName == "CustomerAC" || x.sFieldName == "VendorAC" || x.sFieldName == "WIPAC").ToList();
                                    // The book account is the first of CustomerAC, VendorAC or
                                    // WIPAC in header order, and 0 when none is present.
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    { iBook = Convert.ToInt32(lstoheader[0].FieldValue); }
                                    Session["iBook"] = iBook;

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "Date").ToList();
                                    // A Date field is required: without it the [0] index throws.
                                    int date = Convert.ToInt32(lstoheader[0].FieldValue);
                                    Session["DocDate"] = date;

                                    string sstateName = string.Empty;
                                    lstoheader = lstHeader.Where(x => x.sFieldName == "StateName").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        sstateName = Convert.ToString(lstoheader[0].FieldText);
                                    }

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "TransMode").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        oEeayBillheader.TransMode = Convert.ToInt32(lstoheader[0].FieldValue);
                                    }

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "PIN").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        // Whitespace-only PINs become empty, and inner spaces are
                                        // stripped, so "560 001" is stored as "560001".
                                        oEeayBillheader.PIN = (string.IsNullOrWhiteSpace(Convert.ToString(lstoheader[0].FieldValue)) ? "" : Convert.ToString(lstoheader[0].FieldValue).Replace(" ", ""));
                                    }

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "ExpImpPointPin").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        oEeayBillheader.ExpImpPointPin = (string.IsNullOrWhiteSpace(Convert.ToString(lstoheader[0].FieldValue)) ? "" : Convert.ToString(lstoheader[0].FieldValue).Replace(" ", ""));
                                    }

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "TransactionType").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        oEeayBillheader.TransactionType = Convert.ToInt32(lstoheader[0].FieldValue);
                                    }

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "EWBReason").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        oEeayBillheader.EWBReason = Convert.ToInt32(lstoheader[0].FieldValue);
                                    }

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "TripsheetNo").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        oEeayBillheader.TripsheetNo = Convert.ToString(lstoheader[0].FieldValue);
                                    }

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "RemaingDistance").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        oEeayBillheader.RemaingDistance = Convert.ToInt32(lstoheader[0].FieldValue);
                                    }

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "EWBGenDt").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        oEeayBillheader.EWBGenDt = Convert.ToString(lstoheader[0].FieldValue);
                                    }

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "EWBValiduptoDt").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        oEeayBillheader.EWBValiduptoDt = Convert.ToString(lstoheader[0].FieldValue);
                                    }

                                    lstoheader = lstHeader.Where(x => x.sFieldName == "EWBCancelDt").ToList();
                                    if (lstoheader != null && lstoheader.Count > 0)
                                    {
                                        oEeayBillheader.EWBCancelDt = Convert.ToString(lstoheader[0].FieldValue);
                                    }

                                    string strCDID = string.Empty;
                                    // A CDID already held in Session is reused; otherwise it is
                                    // fetched for the Lite or full version. An empty value becomes
                                    // 0, and a fetched value is not written back to Session.
                                    if (Session["CDID"] != null)
                                    {
                                        strCDID = Session["CDID"].ToString();
                                    }
                                    else
                                    {
                                        strCDID = objBLGen.GETFocus_CDID(IsLyte);
                                    }
                                    long lCDID = string.IsNullOrEmpty(strCDID) ? 0 : Convert.ToInt64(strCDID);

                                    // The saved voucher's header id is looked up by voucher type
                                    // and document number and passed to the e-way bill validation.
                                    int HeaderID = objBLGen.GetHeaderId(CompanyId, iVoucherType, sVoucherNo);

                                    // IsValidEWayBillEntry fills oEeayBillheader by reference from
                                    // the ids, the per-line taxes, the masters, the state name and
                                    // the header fields gathered above.
                                    objTriggersW.IsValidEWayBillEntry(LiteVersion, CompanyId, lCDID, HeaderID, iVoucherType, iPosTag, date, iBook, Products,
                                    ref oEeayBillheader, lststaticEwaybilltaxes, lstMasters, sstateName, lstHeader, iSubLedgerAC);
                                    // Assigned after the validation call, so the stored header
                                    // always carries the sub-ledger parsed from this request.
                                    oEeayBillheader.iSubLedger = iSubLedgerAC;
                                    Session["objEwaybillHeader"] = oEeayBillheader;
                                }
                                #endregion
                            }
                        }
                        #endregion
                    }

                    // Success is reported whenever the JSON deserialized, even if no validation
                    // section matched and no e-way bill header was stored.
                    return Json(new { success = true, Errmsg = "" });
                }
                // Reached when deserialization yields null; the empty-input case below replies the
                // same way.
                return Json(new { success = false, Errmsg = "" });
            }
            else
            {
                return Json(new { success = false, Errmsg = "" }); ;
            }
        }
    }
}
