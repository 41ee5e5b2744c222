/*
 * Builds B2CS summaries for an outward-supply return and passes them to save calls. Both methods
 * take invoice rows and cut InvDate down to its second dash-separated segment. They then group the
 * rows by that date, place of supply, rate, type and e-commerce GSTIN, and negate the rows that
 * lower the totals, such as credit notes and amendment-less rows. Each method returns a Response
 * whose ResponseData is a GSTR1B2CS holding a B2CS list and a combined B2CSA list.
 * ProcessMultiB2CS also reads previously omitted B2CS entries and sends them as a delete payload.
 * ProceesGSTR1B2CS splits its rows into exempt and taxable lists and sends them through
 * SaveGSTR1B2C. In both methods a thrown exception is logged through ErrorHandling and not
 * rethrown.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradeVel.IXVEBEX {
    public partial class GSTR1W {
        #region Private Methods
        /// <summary>
        /// Combines three row sets into B2CS totals: b2csInvGrid adds, b2csAmLessInvGrid subtracts,
        /// and GridCDN2 adds or subtracts according to each row's Document. A null b2csInvGrid or
        /// b2csAmLessInvGrid throws inside the try, so the method logs the error and returns null.
        /// </summary>
        public static Response ProcessMultiB2CS(GSTPayVault currentPayVault, Credential credential, List<GridB2CSInvoices> b2csInvGrid, List<GridB2CSInvoices> b2csAmLessInvGrid, List<GridB2CSInvoices> GridCDN2, string retPeriod, Model.OutwardSupply objGstr1SupplyDetails)
        {
            // The GSTIN and the session token are read once here and passed unchanged to every
            // save call below.
            string gstn = currentPayVault.GSTIN;
            string sessionToken = objGstr1SupplyDetails.GstnSession;
            // FinYear is never given another value, so the save call always receives an empty
            // string for it.
            string FinYear = string.Empty;


            // response stays null unless the delete save runs; the final step copies only its
            // Errors into the returned Response.
            Response response = null;
            // b2CSB receives, through the out parameter, the payload that the delete save
            // produces; only the FILE branch stores it.
            string b2CSB = string.Empty;


            try
            {


                #region B2CSForSales

                // First pass: rows with the same full InvDate, place of supply, type, e-commerce
                // GSTIN and rate are merged, and each row contributes TaxableValue + OtherCharges
                // - Discount; rows of 1000+50-20 and 500+0-0 give 1530. InvDate is then cut to the
                // trimmed text between the first and second dash, so "a-b-c" becomes "b". A second
                // grouping sums again, so different full dates that share that segment merge. An
                // InvDate with no dash makes [1] throw, which ends in the catch with a null
                // result.
                var b2C = b2csInvGrid.GroupBy(x => new { x.InvDate, x.PlaceofSupply, x.Type, x.EcomTIN, x.Rate }).Select(y => new GridB2CSInvoices()
                {
                    InvDate = y.Key.InvDate,
                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                    Type = y.Key.Type,
                    EcomTIN = y.Key.EcomTIN,
                    Rate = Convert.ToDouble(y.Key.Rate),
                    TaxableValue = y.Sum(z => z.TaxableValue + z.OtherCharges - z.Discount),
                    IGST = y.Sum(z => z.IGST),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    Cess = y.Sum(z => z.Cess)
                }).Select(k => { k.InvDate = k.InvDate.Split('-')[1].Trim().ToString(); return k; }).GroupBy(x => new { x.InvDate, x.PlaceofSupply, x.Rate, x.Type, x.EcomTIN })
                .Select(y => new GridB2CSInvoices()
                {
                    InvDate = y.Key.InvDate,
                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                    Type = y.Key.Type,
                    EcomTIN = y.Key.EcomTIN,
                    Rate = Convert.ToDouble(y.Key.Rate),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    InvValue = y.Sum(z => z.InvValue),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess)

                }).Select(x => new GridB2CSInvoices()
                {
                    EcomTIN = x.EcomTIN,
                    Type = x.Type,
                    InvDate = x.InvDate,
                    InvValue = x.InvValue,
                    TaxableValue = x.TaxableValue,
                    Rate = x.Rate,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = "B2CS",
                    Document = "B2CS"
                }).ToList();
                // Same two-pass grouping for the amendment-less rows. The last projection negates
                // TaxableValue and the four tax amounts while InvValue keeps its sign, so in B2CSA
                // these rows reduce the matching sales group: a sales group of 1530 and a matching
                // amendment-less group of 530 net to 1000.
                var b2CAmendmentLess = b2csAmLessInvGrid.GroupBy(x => new { x.InvDate, x.PlaceofSupply, x.Type, x.EcomTIN, x.Rate }).Select(y => new GridB2CSInvoices()
                {
                    InvDate = y.Key.InvDate,
                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                    Type = y.Key.Type,
                    EcomTIN = y.Key.EcomTIN,
                    Rate = Convert.ToDouble(y.Key.Rate),
                    TaxableValue = y.Sum(z => z.TaxableValue + z.OtherCharges - z.Discount),
                    IGST = y.Sum(z => z.IGST),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    Cess = y.Sum(z => z.Cess)
                }).Select(k => { k.InvDate = k.InvDate.Split('-')[1].Trim().ToString(); return k; }).GroupBy(x => new { x.InvDate, x.PlaceofSupply, x.Rate, x.Type, x.EcomTIN })
                .Select(y => new GridB2CSInvoices()
                {
                    InvDate = y.Key.InvDate,
                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                    Type = y.Key.Type,
                    EcomTIN = y.Key.EcomTIN,
                    Rate = Convert.ToDouble(y.Key.Rate),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    InvValue = y.Sum(z => z.InvValue),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess)

                }).Select(x => new GridB2CSInvoices()
                {
                    EcomTIN = x.EcomTIN,
                    Type = x.Type,
                    InvDate = x.InvDate,
                    InvValue = x.InvValue,
                    TaxableValue = (x.TaxableValue * -1),
                    Rate = x.Rate,
                    CGST = (x.CGST * -1),
                    SGST = (x.SGST * -1),
                    IGST = (x.IGST * -1),
                    Cess = (x.Cess * -1),
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = "B2CS",
                    Document = "B2CS"
                }).ToList();


                #endregion
                // b2ccbl stays empty when GridCDN2 is null or has no rows, so the concatenation
                // below then adds nothing for notes.
                var b2ccbl = new List<GridB2CSInvoices>();
                #region B2CSForCDN


                if (GridCDN2 != null && GridCDN2.Count > 0)
                {
                    b2ccbl.AddRange(GridCDN2);
                    // CN-Sales rows get TaxableValue and all four taxes negated. DN-Sales rows,
                    // and rows with any other Document, keep their values. Rate is never negated.
                    b2ccbl.ForEach(x => {
                        if (x.Document == "DN-Sales")
                        {
                            x.TaxableValue = x.TaxableValue;
                            x.Rate = x.Rate;
                            x.CGST = x.CGST;
                            x.SGST = x.SGST;
                            x.IGST = x.IGST;
                            x.Cess = x.Cess;
                        }

                        else if (x.Document == "CN-Sales")
                        {
                            x.TaxableValue = (x.TaxableValue * -1);
                            x.Rate = x.Rate;
                            x.CGST = (x.CGST * -1);
                            x.SGST = (x.SGST * -1);
                            x.IGST = (x.IGST * -1);
                            x.Cess = (x.Cess * -1);
                        }
                    });
                }



                #endregion

                #region Amendment

                var B2CSn = new List<GridB2CSInvoices>();

                // B2CSA: sales rows, negated amendment-less rows and sign-adjusted note rows are
                // all relabelled B2CS and summed per type, e-commerce GSTIN, InvDate, rate and
                // place of supply. Note rows keep InvDate as supplied, so they join a sales group
                // only when their InvDate already has the shortened form. InvValue is not carried
                // into these totals.
                B2CSn = b2C.Concat(b2CAmendmentLess).Concat(b2ccbl).Select(x => new GridB2CSInvoices()
                {
                    EcomTIN = x.EcomTIN,
                    Type = x.Type,
                    InvDate = x.InvDate,
                    InvValue = x.InvValue,
                    TaxableValue = (x.TaxableValue),
                    Rate = x.Rate,
                    CGST = x.CGST,
                    SGST = x.SGST,
                    IGST = x.IGST,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = "B2CS",
                    Document = "B2CS"
                }).GroupBy(x => new { x.Type, x.EcomTIN, x.InvDate, x.Rate, x.PlaceofSupply, x.BusinessType, x.Document })
                .Select(y => new GridB2CSInvoices()
                {
                    Type = Convert.ToString(y.Key.Type),
                    EcomTIN = Convert.ToString(y.Key.EcomTIN),
                    InvDate = y.Key.InvDate.ToString(),
                    Rate = Convert.ToDouble(y.Key.Rate),
                    PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    IGST = y.Sum(z => z.IGST),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    Cess = y.Sum(z => z.Cess),
                    BusinessType = Convert.ToString(y.Key.BusinessType),
                    Document = Convert.ToString(y.Key.Document)
                }).ToList();
                B2CSn.ForEach(x => {
                    if (x.Document == "DN-Sales")
                    {
                        x.TaxableValue = x.TaxableValue;
                        x.Rate = x.Rate;
                        x.CGST = x.CGST;
                        x.SGST = x.SGST;
                        x.IGST = x.IGST;
                        x.Cess = x.Cess;
                    }

                    else if (x.Document == "CN-Sales")
                    {
                        x.TaxableValue = (x.TaxableValue * -1);
                        x.Rate = x.Rate;
                        x.CGST = (x.CGST * -1);
                        x.SGST = (x.SGST * -1);
                        x.IGST = (x.IGST * -1);
                        x.Cess = (x.Cess * -1);
                    }
                });
                #endregion

                // Reads the omitted B2CS/B2CL detail stored for this company GSTIN and return
                // period under the INWARD mode. An empty result skips the whole delete step, and
                // response stays null.
                var b2csomit = new GSTR1Services().GetOmitB2CSB2CLDetail(objGstr1SupplyDetails.CompanyGstin, objGstr1SupplyDetails.ReturnPeriod, TransactionMode.INWARD.ToString());
                if (b2csomit.Count > 0)
                {
                    // Only the first row's payloadJSON is used. It must parse as a JSON array
                    // whose first element has a "b2cs" array. If "b2cs" is absent the token is
                    // null and the foreach throws, which ends in the catch with response still
                    // null.
                    var b2csomitted = JArray.Parse(b2csomit[0]["payloadJSON"].ToString())[0]["b2cs"];
                    JArray b2csDeleteArray = new JArray();
                    // Each omitted entry becomes one delete item: its etin is written under stin,
                    // and rt, txval, pos and typ are copied as they are. An entry that is not a
                    // JSON object fails the cast and throws.
                    foreach (JObject b2cc in b2csomitted)
                    {
                        b2csDeleteArray.Add(new JObject(
                            new JProperty("stin", b2cc["etin"])
                            , new JProperty("rt", b2cc["rt"])
                            , new JProperty("txval", b2cc["txval"])
                            , new JProperty("pos", b2cc["pos"])
                            , new JProperty("typ", b2cc["typ"])
                           ));
                    }

                    // Method is compared after ToUpper, so case does not matter. A value other
                    // than API or FILE sends nothing and leaves response null, and a null Method
                    // throws into the catch.
                    if (credential.Method.ToUpper() == "API")
                    {
                        // In API mode the serialized delete array goes through SaveGSTR1B2CS with
                        // SS_B2CS_DEL, and this method stores nothing afterwards.
                        response = SaveGSTR1B2CS(gstn, FinYear, retPeriod, objGstr1SupplyDetails, credential, sessionToken, string.Empty, JsonConvert.SerializeObject(b2csDeleteArray), out b2CSB, TransactionMode.SS_B2CS_DEL, currentPayVault);
                    }
                    else if (credential.Method.ToUpper() == "FILE")
                    {
                        // In FILE mode the same save runs first; its produced payload is stored
                        // only when the call returned a Response whose Errors is blank.
                        response = SaveGSTR1B2CS(gstn, FinYear, retPeriod, objGstr1SupplyDetails, credential, sessionToken, string.Empty, JsonConvert.SerializeObject(b2csDeleteArray), out b2CSB, TransactionMode.SS_B2CS_DEL, currentPayVault);
                        if (response != null)
                        {
                            if (string.IsNullOrWhiteSpace(response.Errors))
                            {

                                // An empty b2CSB is stored as an empty string. Otherwise it is
                                // serialized first, and because it is a string value this wraps it
                                // in JSON quotes and escapes it.
                                if (string.IsNullOrEmpty(b2CSB))
                                {
                                    int b2c = new GSTR1Services().SaveB2csJson(currentPayVault.ID, objGstr1SupplyDetails.CompanyGstin, objGstr1SupplyDetails.ReturnPeriod, TransactionMode.SS_B2CS_DEL.ToString(), "");
                                }
                                else
                                {
                                    int b2c = new GSTR1Services().SaveB2csJson(currentPayVault.ID, objGstr1SupplyDetails.CompanyGstin, objGstr1SupplyDetails.ReturnPeriod, TransactionMode.SS_B2CS_DEL.ToString(), JsonConvert.SerializeObject(b2CSB));
                                }

                            }
                        }

                    }

                }




                // This replaces any response from the deletion step but keeps its Errors. Whenever
                // no exception is thrown, the caller gets those Errors (empty if no deletion ran)
                // together with the grouped sales list (B2CS) and the combined list (B2CSA).
                response = new Response
                {
                    Errors = response != null ? response.Errors : "",
                    ResponseData = new CommonStructures.GSTR1B2CS()
                    {
                        B2CS = b2C,
                        B2CSA = B2CSn
                    }
                };

            }
            catch (Exception ex)
            {
                // A failure is logged with fixed key, method and controller names and "NA" for
                // user and IP, then swallowed. The method returns response as it stood: null, or
                // the delete save's Response without any grouped lists.
                DateTime currentTime = TimeInfo.CurrentDateTimeAtSite;
                ErrorDetails err = new ErrorDetails();
                err.Key = "GSTR1B2CS";
                err.InnerException = ex.InnerException != null ? ex.InnerException.Message : string.Empty;
                err.StackTrace = ex.StackTrace;
                err.Message = ex.Message;
                err.UserName = "NA";
                err.IPAddress = "NA";
                err.MethodName = "GSTR1B2CS";
                err.ControllerName = "GSTR1B2CS";
                err.LastErrorOccurredTime = currentTime;
                var errorDetails = new ErrorHandling().GetErrorDetails(err);
            }
            return response;
        }
        /// <summary>
        /// Builds B2CS totals from one mixed invoice list and saves the per-invoice rows through
        /// SaveGSTR1B2C. The Count check sits outside the try, so a null gridInvB2CS throws to the
        /// caller; an empty list returns an empty Response with no ResponseData.
        /// </summary>
        public static Response ProceesGSTR1B2CS(GSTPayVault currentPayVault, Credential credential, string retPeriod, Model.OutwardSupply objGstr1SupplyDetails, List<B2BB2CEXPInvoices> gridInvB2CS)
        {
            // resp is replaced only when the whole try succeeds, so both the empty-list path and
            // the catch path return this empty Response.
            Response resp = new Response();
            string gstn = currentPayVault.GSTIN;
            string sessionToken = objGstr1SupplyDetails.GstnSession;
            string FinYear = string.Empty;
            string processedPayload3 = string.Empty;
            // response holds SaveGSTR1B2C's result; the returned resp is built separately and does
            // not copy its Errors.
            Response response = null;
            if (gridInvB2CS.Count > 0)
            {
                List<GSTR1Report> listb2cs = new List<GSTR1Report>();



                try
                {
                    #region B2CSForSales


                    // Taxable rows: any ProdCategory other than Exempted, Non-GST and Nil, null
                    // included, keeps its own BusinessType. The two filters are exact complements,
                    // so each input row lands in exactly one of b2C and b2cNILEXMPT.
                    var b2C = gridInvB2CS.Where(x => x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil").Select(x => new GSTR1Report()
                    {
                        VType = x.VType,
                        VName = x.VName,
                        InvNo = x.InvNo,
                        InvDate = x.InvDate,
                        GSTIN = x.GSTIN,
                        CustomerVendor = x.CustomerVendor,
                        SalesPurAccount = x.SalesPurAccount,
                        InvValue = x.InvValue,
                        TaxableValue = x.TaxableValue,
                        CGST = x.CGSTAmount,
                        SGST = x.SGSTAmount,
                        IGST = x.IGSTAmount,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = x.BusinessType,
                        ReverseCharge = x.ReverseCharge,
                        Document = x.Document
                    }).ToList();
                    // Exempted, Non-GST and Nil rows get BusinessType EXEMPT, and their amounts
                    // are copied unchanged.
                    var b2cNILEXMPT = gridInvB2CS.Where(x => x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil").Select(x => new GSTR1Report()
                    {
                        VType = x.VType,
                        VName = x.VName,
                        InvNo = x.InvNo,
                        InvDate = x.InvDate,
                        GSTIN = x.GSTIN,
                        CustomerVendor = x.CustomerVendor,
                        SalesPurAccount = x.SalesPurAccount,
                        InvValue = x.InvValue,
                        TaxableValue = x.TaxableValue,
                        CGST = x.CGSTAmount,
                        SGST = x.SGSTAmount,
                        IGST = x.IGSTAmount,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = "EXEMPT",
                        ReverseCharge = x.ReverseCharge,
                        Document = x.Document
                    }).ToList();

                    // listb2cs puts the exempt rows first and then the taxable ones; it is
                    // serialized as the per-invoice payload for SaveGSTR1B2C.
                    listb2cs = b2cNILEXMPT.Concat(b2C).ToList();
                    // b2cs1 rows are copied with BusinessType and Document set to B2CS; this list
                    // is the first part of the B2CSA combination below.
                    var b2CSGrid1 = b2cs1.Select(x => new GridB2CSInvoices()
                    {
                        EcomTIN = x.EcomTIN,
                        Type = x.Type,
                        InvDate = x.InvDate,
                        InvValue = x.InvValue,
                        TaxableValue = x.TaxableValue,
                        Rate = x.Rate,
                        CGST = x.CGST,
                        SGST = x.SGST,
                        IGST = x.IGST,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = "B2CS",
                        Document = "B2CS"
                    }).ToList();
                    // b2CSGrid11 keeps every input row, exempt ones included, reduced to the
                    // listed fields; it is the other row input to SaveGSTR1B2C.
                    var b2CSGrid11 = gridInvB2CS.Select(x => new { x.EcomTIN, x.EcomType, x.InvDate, x.InvValue, x.TaxableValue, x.Rate, x.CGSTAmount, x.SGSTAmount, x.IGSTAmount, x.Cess, x.PlaceofSupply, x.GSTIN }).ToList();

                    // Small band: the place of supply must match a State in resolutions, the
                    // customer must be "Unregistered Dealer" or "Unregistered", InvValue must be
                    // at most 250000, there must be no e-commerce GSTIN, and Rate and TaxableValue
                    // must be nonzero. InvValue is part of the first key, so the value is kept
                    // once while taxable value and taxes are summed: two rows of InvValue 10000
                    // and TaxableValue 8000 give one row of 10000 and 16000. After InvDate is cut,
                    // the second pass sums InvValue.
                    var b2CSGrid2 = gridInvB2CS.Where(x => (resolutions.Count(y => (y.State == x.PlaceofSupply)) > 0) && (x.CustomerVendor == "Unregistered Dealer" || x.CustomerVendor == "Unregistered") && x.InvValue <= 250000 && string.IsNullOrWhiteSpace(x.EcomTIN) && (x.Rate != 0.0 && x.TaxableValue != 0.0))
                   .GroupBy(x => new { x.InvDate, x.EcomType, x.PlaceofSupply, x.Rate, x.EcomTIN, x.InvValue })
                   .Select(y => new GridB2CSInvoices()
                   {
                       InvDate = y.Key.InvDate,
                       PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                       Type = y.Key.EcomType,
                       EcomTIN = y.Key.EcomTIN,
                       Rate = Convert.ToDouble(y.Key.Rate),
                       TaxableValue = y.Sum(z => z.TaxableValue),
                       InvValue = y.Key.InvValue,
                       CGST = y.Sum(z => z.CGSTAmount),
                       SGST = y.Sum(z => z.SGSTAmount),
                       IGST = y.Sum(z => z.IGSTAmount),
                       Cess = y.Sum(z => z.Cess)
                   }).Select(k => { k.InvDate = k.InvDate.Split('-')[1].Trim().ToString(); return k; })
                   .GroupBy(x => new { x.InvDate, x.PlaceofSupply, x.Rate, x.Type, x.EcomTIN })
                   .Select(y => new GridB2CSInvoices()
                   {
                       InvDate = y.Key.InvDate,
                       PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                       Type = y.Key.Type,
                       EcomTIN = y.Key.EcomTIN,
                       Rate = Convert.ToDouble(y.Key.Rate),
                       TaxableValue = y.Sum(z => z.TaxableValue),
                       InvValue = y.Sum(z => z.InvValue),
                       CGST = y.Sum(z => z.CGST),
                       SGST = y.Sum(z => z.SGST),
                       IGST = y.Sum(z => z.IGST),
                       Cess = y.Sum(z => z.Cess)
                   }).Select(x => new GridB2CSInvoices()
                   {
                       EcomTIN = x.EcomTIN,
                       Type = x.Type,
                       InvDate = x.InvDate,
                       InvValue = x.InvValue,
                       TaxableValue = x.TaxableValue,
                       Rate = x.Rate,
                       CGST = x.CGST,
                       SGST = x.SGST,
                       IGST = x.IGST,
                       Cess = x.Cess,
                       PlaceofSupply = x.PlaceofSupply,
                       BusinessType = "B2CS",
                       Document = "B2CS"
                   }).ToList();

                    // Large band: the same tests, except InvValue must be above 250000 and
                    // "Ledger" customers also qualify. Here InvValue is summed in both passes. A
                    // value of exactly 250000 goes to b2CSGrid2, and a "Ledger" row at or below
                    // 250000 is in neither band.
                    var b2CSGrid22 = gridInvB2CS.Where(x => (resolutions.Count(y => (y.State == x.PlaceofSupply)) > 0) && (x.CustomerVendor == "Unregistered Dealer" || x.CustomerVendor == "Unregistered" || x.CustomerVendor == "Ledger")
                    && x.InvValue > 250000 && string.IsNullOrWhiteSpace(x.EcomTIN) && (x.Rate != 0.0 && x.TaxableValue != 0.0))
                    .GroupBy(x => new { x.InvDate, x.EcomType, x.PlaceofSupply, x.Rate, x.EcomTIN })
                    .Select(y => new GridB2CSInvoices()
                    {
                        InvDate = y.Key.InvDate,
                        PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                        Type = y.Key.EcomType,
                        EcomTIN = y.Key.EcomTIN,
                        Rate = Convert.ToDouble(y.Key.Rate),
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        InvValue = y.Sum(z => z.InvValue),
                        CGST = y.Sum(z => z.CGSTAmount),
                        SGST = y.Sum(z => z.SGSTAmount),
                        IGST = y.Sum(z => z.IGSTAmount),
                        Cess = y.Sum(z => z.Cess)

                    }).Select(k => { k.InvDate = k.InvDate.Split('-')[1].Trim().ToString(); return k; })
                    .GroupBy(x => new { x.InvDate, x.PlaceofSupply, x.Rate, x.Type, x.EcomTIN })
                    .Select(y => new GridB2CSInvoices()
                    {
                        InvDate = y.Key.InvDate,
                        PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                        Type = y.Key.Type,
                        EcomTIN = y.Key.EcomTIN,
                        Rate = Convert.ToDouble(y.Key.Rate),
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        InvValue = y.Sum(z => z.InvValue),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        IGST = y.Sum(z => z.IGST),
                        Cess = y.Sum(z => z.Cess)
                    }).Select(x => new GridB2CSInvoices()
                    {
                        EcomTIN = x.EcomTIN,
                        Type = x.Type,
                        InvDate = x.InvDate,
                        InvValue = x.InvValue,
                        TaxableValue = x.TaxableValue,
                        Rate = x.Rate,
                        CGST = x.CGST,
                        SGST = x.SGST,
                        IGST = x.IGST,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = "B2CS",
                        Document = "B2CS"
                    }).ToList();

                    #endregion
                    // b2ccbl stays empty when gridB2CSCN has no rows; a null gridB2CSCN throws at
                    // the Count check and ends in the catch.
                    var b2ccbl = new List<GridB2CSInvoices>();
                    #region B2CSForCDN

                    // Credit notes: CREDITNOTE rows with positive TaxableValue whose
                    // POSResStateName equals the place of supply, and whose VType is one of the
                    // three listed values and passes isValidCharacters. InvDate is cut to its
                    // second dash segment here so these rows group with the sales bands.
                    // TaxableValue and taxes are negated while InvValue stays positive, so
                    // TaxableValue 400 with CGST 36 becomes -400 and -36.
                    var b2CSGrid4 = gridInvB2CS.Where(x => x.Document == "CREDITNOTE" && x.TaxableValue > 0 && x.POSResStateName == x.PlaceofSupply &&
                                    (x.VType == "Sales Cancel" || x.VType == "Sales Invoice Knock Out" || x.VType == "Invoice Discount") && CheckCharacters.isValidCharacters(x.VType)).Select(x => new GridB2CSInvoices()
                                    {
                                        EcomTIN = x.EcomTIN,
                                        Type = x.EcomType,
                                        InvDate = x.InvDate.Split('-')[1].Trim(),
                                        InvValue = x.InvValue,
                                        TaxableValue = (x.TaxableValue * -1),
                                        Rate = x.Rate,
                                        CGST = (x.CGSTAmount * -1),
                                        SGST = (x.SGSTAmount * -1),
                                        IGST = (x.IGSTAmount * -1),
                                        Cess = (x.Cess * -1),
                                        PlaceofSupply = x.PlaceofSupply,
                                        BusinessType = "B2CS",
                                        Document = "B2CS"
                                    }).ToList();

                    if (gridB2CSCN.Count > 0)
                    {
                        b2ccbl.AddRange(gridB2CSCN);
                        // Same sign rule as in ProcessMultiB2CS: CN-Sales rows are negated, and
                        // DN-Sales and other rows are unchanged.
                        b2ccbl.ForEach(x =>
                        {
                            if (x.Document == "DN-Sales")
                            {
                                x.TaxableValue = x.TaxableValue;
                                x.Rate = x.Rate;
                                x.CGST = x.CGST;
                                x.SGST = x.SGST;
                                x.IGST = x.IGST;
                                x.Cess = x.Cess;
                            }

                            else if (x.Document == "CN-Sales")
                            {
                                x.TaxableValue = (x.TaxableValue * -1);
                                x.Rate = x.Rate;
                                x.CGST = (x.CGST * -1);
                                x.SGST = (x.SGST * -1);
                                x.IGST = (x.IGST * -1);
                                x.Cess = (x.Cess * -1);
                            }
                        });
                    }

                    #endregion
                    #region Amendment

                    var B2CSn = new List<GridB2CSInvoices>();

                    // The combined list (B2CSA) merges the base rows, both value bands, the
                    // negated credit notes and the sign-adjusted note rows. They are grouped by type,
                    // e-commerce GSTIN, InvDate, rate and place of supply. The credit-note rows keep
                    // only the month part of InvDate, so they group with sales rows of the same month.
                    B2CSn = b2CSGrid1.Concat(b2CSGrid2).Concat(b2CSGrid4).Concat(b2CSGrid22).Concat(b2ccbl).Select(x => new GridB2CSInvoices()
                    {
                        EcomTIN = x.EcomTIN,
                        Type = x.Type,
                        InvDate = x.InvDate,
                        InvValue = x.InvValue,
                        TaxableValue = (x.TaxableValue),
                        Rate = x.Rate,
                        CGST = x.CGST,
                        SGST = x.SGST,
                        IGST = x.IGST,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = "B2CS",
                        Document = "B2CS"
                    }).GroupBy(x => new { x.Type, x.EcomTIN, x.InvDate, x.Rate, x.PlaceofSupply, x.BusinessType, x.Document })
                    .Select(y => new GridB2CSInvoices()
                    {
                        Type = Convert.ToString(y.Key.Type),
                        EcomTIN = Convert.ToString(y.Key.EcomTIN),
                        InvDate = y.Key.InvDate.ToString(),
                        Rate = Convert.ToDouble(y.Key.Rate),
                        PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        IGST = y.Sum(z => z.IGST),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        Cess = y.Sum(z => z.Cess),
                        BusinessType = Convert.ToString(y.Key.BusinessType),
                        Document = Convert.ToString(y.Key.Document)
                    }).ToList();
                    B2CSn.ForEach(x =>
                    {
                        if (x.Document == "DN-Sales")
                        {
                            x.TaxableValue = x.TaxableValue;
                            x.Rate = x.Rate;
                            x.CGST = x.CGST;
                            x.SGST = x.SGST;
                            x.IGST = x.IGST;
                            x.Cess = x.Cess;
                        }

                        else if (x.Document == "CN-Sales")
                        {
                            x.TaxableValue = (x.TaxableValue * -1);
                            x.Rate = x.Rate;
                            x.CGST = (x.CGST * -1);
                            x.SGST = (x.SGST * -1);
                            x.IGST = (x.IGST * -1);
                            x.Cess = (x.Cess * -1);
                        }
                    });
                    // b2cs3 rows, restamped as B2CS, become the B2CS list of the result; the two
                    // bands and the credit-note rows computed above feed only B2CSA.
                    var b2CSGrid3 = b2cs3.Select(x => new GridB2CSInvoices()
                    {
                        EcomTIN = x.EcomTIN,
                        Type = x.Type,
                        InvDate = x.InvDate,
                        InvValue = x.InvValue,
                        TaxableValue = x.TaxableValue,
                        Rate = x.Rate,
                        CGST = x.CGST,
                        SGST = x.SGST,
                        IGST = x.IGST,
                        Cess = x.Cess,
                        PlaceofSupply = x.PlaceofSupply,
                        BusinessType = "B2CS",
                        Document = "B2CS"
                    }).ToList();
                    #endregion
                    if (objGstr1SupplyDetails.ShowDiffINOUT)
                    {

                        // The save receives the projected rows and the serialized
                        // exempt-plus-taxable list under SS.ALL, and its out payload lands in
                        // processedPayload3.
                        response = SaveGSTR1B2C(gstn, FinYear, retPeriod, objGstr1SupplyDetails, credential, sessionToken, b2CSGrid11, JsonConvert.SerializeObject(listb2cs), out processedPayload3, SS.ALL, currentPayVault);


                    }
                    else
                    {

                        response = SaveGSTR1B2C(gstn, FinYear, retPeriod, objGstr1SupplyDetails, credential, sessionToken, b2CSGrid11, JsonConvert.SerializeObject(listb2cs), out processedPayload3, SS.ALL, currentPayVault);

                    }

                    // resp is built only after the save call returns, so an exception from the
                    // save leaves resp empty.
                    resp = new Response
                    {
                        ResponseData = new CommonStructures.GSTR1B2CS()
                        {
                            B2CS = b2CSGrid3,
                            B2CSA = B2CSn
                        }
                    };

                }
                catch (Exception ex)
                {
                    // Logged the same way as in ProcessMultiB2CS and then swallowed; resp is still
                    // the empty Response created at the start.
                    DateTime currentTimeL = TimeInfo.CurrentDateTimeAtSite;
                    ErrorDetails err = new ErrorDetails();
                    err.Key = "GSTR1B2CS";
                    err.InnerException = ex.InnerException != null ? ex.InnerException.Message : string.Empty;
                    err.StackTrace = ex.StackTrace;
                    err.Message = ex.Message;
                    err.UserName = "NA";
                    err.IPAddress = "NA";
                    err.MethodName = "GSTR1B2CS";
                    err.ControllerName = "GSTR1B2CS";
                    err.LastErrorOccurredTime = currentTimeL;
                    var errorDetails = new ErrorHandling().GetErrorDetails(err);

                }
                
                    
                
              
            }
            // The caller gets an empty Response for an empty list or a caught failure, and
            // otherwise the B2CS and B2CSA lists.
            return resp;
        }
        #endregion
    }
}
