/*
 * Tests of SchemaValidator for GST returns (GSTR-1, 3B, 4, 9, 9A), e-way bills and e-invoices.
 * Each test builds a model that passes, checks the success flag and the serialized JSON, then
 * changes one field of the same object and checks that the expected message appears. Returns and
 * bulk e-way bill failures are read from the log file through Log. E-invoice and e-way-bill-by-IRN
 * failures come back in errmsg, and the Part-B and extend-validity checks return their messages as
 * a list. The tests reuse the mutated objects, so each step depends on the state left by the one
 * before it.
 */
using System.Collections.Generic;
using System.IO;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.EInvoice;
using TelsaRix.Schema.Models.EWaybill;
using TelsaRix.Schema.Models.GSTR1;
using TelsaRix.Schema.Models.GSTR3B;
using GSTR4_Total = TelsaRix.Schema.Models.GSTR4.GSTR4_Total;
using TelsaRix.Schema.Models.GSTR9;
using TelsaRix.Schema.Models.GSTR9A;
using Xunit;

namespace Focus.Tests.Schema
{
    // One class: the failing validations write their logs by the second, so they must not run side by side.
    public class SchemaValidatorTests
    {
        /// <summary>
        /// Gstin is the supplier GSTIN in every model and Buyer the counterparty. In the e-invoice
        /// tests the seller passes with state code 27 and fails its GSTIN check once that code is
        /// changed to 29.
        /// </summary>
        const string Gstin = "27AAPFU0939F1ZV", Buyer = "29AWGPV7107B1Z1";
        /// <summary>
        /// xUnit creates a new class instance for each test, so the validator and err are fresh per
        /// test and shared only by the calls inside one test.
        /// </summary>
        readonly SchemaValidator v = new SchemaValidator();
        /// <summary>
        /// Passed by ref to every Validate call; no test reads it, they assert on the returned
        /// response or list instead.
        /// </summary>
        string err = "";

        // The returns write their errors only to the log file named in the response.
        static string Log(SchemaResponse r) { Assert.False(r.result); Assert.Null(r.json); return File.ReadAllText(r.logfilepath); }

        /// <summary>
        /// One GSTR1_Total is validated twice: first as built, then after its invoice's number is
        /// cleared through the reference still held in inv.
        /// </summary>
        [Fact]
        public void Gstr1_ValidReturnGivesItsJson_MissingInvoiceNumberIsReported()
        {
            // Two-decimal amounts; iamt 180 is 18 percent of txval 1000, with the other taxes
            // zero.
            var itm = new ItmDet { rt = 18.00m, txval = 1000.00m, iamt = 180.00m, camt = 0.00m, samt = 0.00m, csamt = 0.00m };
            // val 1180 is the taxable 1000 plus the 180 of IGST.
            var inv = new B2BInv { inum = "INV-1", idt = "01-03-2024", val = 1180.00m, pos = "29", rchrg = "N", inv_typ = "R",
                itms = new List<B2Bitem> { new B2Bitem { num = 1, itm_det = itm } } };
            // The optional nil, hsn and doc_issue sections are set to null, while b2b is a list
            // the model already holds, which is why the record is added rather than assigned.
            var t = new GSTR1_Total { gstin = Gstin, fp = "032024", gt = 1500.50m, cur_gt = 200.00m, version = "3.0", nil = null, hsn = null, doc_issue = null };
            t.b2b.Add(new B2B_Outward { ctin = Buyer, inv = new List<B2BInv> { inv } });
            var r = v.ValidateGSTR1Schema(t, ref err);
            Assert.True(r.result);
            // The JSON is compact, with no space after the colon, so the property is matched as
            // the exact text.
            Assert.Contains("\"inum\":\"INV-1\"", r.json);
            // This changes the invoice already inside t, so the next call validates the same total
            // without rebuilding it.
            inv.inum = null;
            // Messages are prefixed with the field name in parentheses.
            Assert.Contains("(inum) The Supplier Invoice Number field is required.", Log(v.ValidateGSTR1Schema(t, ref err)));
        }

        // Whole amounts and rates (the zero of an unused tax among them) are valid GSTR-1 values.
        [Fact]
        public void Gstr1_WholeAndZeroAmountsPass()
        {
            // Whole amounts such as 1180m carry no fraction; this test checks that the validator
            // accepts them.
            var inv = new B2BInv { inum = "INV-2", idt = "01-03-2024", val = 1180m, pos = "29", rchrg = "N", inv_typ = "R",
                itms = new List<B2Bitem> { new B2Bitem { num = 1, itm_det = new ItmDet { rt = 18m, txval = 1000m, iamt = 180m, camt = 0m, samt = 0m, csamt = 0m } } } };
            // A credit note (ntty C) of 118: taxable 100 plus IGST 18.
            var note = new CdnInv { ntty = "C", nt_num = "CN-1", nt_dt = "05-03-2024", val = 118m, pos = "29", rchrg = "N", inv_typ = "R",
                itms = new List<CDNR_ItmDet> { new CDNR_ItmDet { num = 1, itm_det = new CDNRItmDet { rt = 18m, txval = 100m, iamt = 18m, camt = 0m, samt = 0m, csamt = 0m } } } };
            // Unlike the first test, nil and hsn are filled here, with zero for the exempt and
            // non-GST amounts.
            var t = new GSTR1_Total { gstin = Gstin, fp = "032024", gt = 1500m, cur_gt = 0m, version = "3.0", doc_issue = null,
                nil = new NilRated_Outward { inv = new List<NilSupply> { new NilSupply { sply_ty = "INTRB2B", nil_amt = 500m, expt_amt = 0m, ngsup_amt = 0m } } },
                hsn = new HSN_Summary { data = new List<HSNdetails> { new HSNdetails { num = 1, hsn_sc = "1001", uqc = "NOS", qty = 10m, rt = 18m, val = 1180m, txval = 1000m, iamt = 180m, camt = 0m, samt = 0m, csamt = 0m } } } };
            t.b2b.Add(new B2B_Outward { ctin = Buyer, inv = new List<B2BInv> { inv } });
            t.cdnr.Add(new CDNR_Outward { ctin = Buyer, nt = new List<CdnInv> { note } });
            // An advance of 1000 at 18 percent gives IGST 180.
            t.at.Add(new AT_Outward { pos = "29", sply_ty = "INTER", itms = new List<ATmDet> { new ATmDet { rt = 18m, ad_amt = 1000m, iamt = 180m, camt = 0m, samt = 0m, csamt = 0m } } });
            var r = v.ValidateGSTR1Schema(t, ref err);
            // r.log is the assertion message, so a rejection shows the validator's text.
            Assert.True(r.result, r.log);
            // The whole 1180m is written as 1180.0, so the serializer gives it one decimal place.
            Assert.Contains("\"val\":1180.0", r.json);
        }

        /// <summary>
        /// Each return type gets a minimal valid header that yields JSON, and then one broken
        /// field.
        /// </summary>
        [Fact]
        public void Gstr3b_Gstr4_Gstr9a_HeaderChecks()
        {
            var g3 = new GSTR3B_Total { gstin = Gstin, ret_period = "032024" };
            Assert.Contains("\"ret_period\":\"032024\"", v.ValidateGSTR3BSchema(g3, ref err).json);
            // Six characters against the required length of 15.
            g3.gstin = "27AAPF";
            Assert.Contains("(gstin) Supplier GSTIN length must be 15.", Log(v.ValidateGSTR3BSchema(g3, ref err)));

            var g4 = new GSTR4_Total { gstin = Gstin, fp = "062024" };
            Assert.Contains("\"fp\":\"062024\"", v.ValidateGSTR4Schema(g4, ref err).json);
            g4.fp = "052024"; // GSTR-4 periods are quarter ends only
            Assert.Contains("(fp) Financial Period is not valid.", Log(v.ValidateGSTR4Schema(g4, ref err)));

            // gt 100.00 keeps both decimals in the JSON because the decimal value carries its
            // scale.
            var g9a = new Save_GSTR9A { gstin = Gstin, fp = "032024", table5 = new TelsaRix.Schema.Models.GSTR9A.Table5 { gt = 100.00m } };
            Assert.Contains("\"gt\":100.00", v.ValidateGSTR9ASchema(g9a, ref err).json);
            // Four characters against the required six.
            g9a.fp = "0324";
            Assert.Contains("(fp) Financial Period length must be 6.", Log(v.ValidateGSTR9ASchema(g9a, ref err)));
        }

        [Fact]
        public void Gstr9_HsnLinesAreChecked()
        {
            // IGST 5 is 5 percent of the taxable 100.
            var item = new Item { hsn_sc = "1001", isconcesstional = "N", txval = 100.00m, rt = 5.00m, iamt = 5.00m, camt = 0.00m, samt = 0.00m, csamt = 0.00m };
            // Only table17 is filled, and the return still validates.
            var g9 = new Save_GSTR9 { table17 = new Table17 { flag = "A", items = new List<Item> { item } } };
            Assert.Contains("\"hsn_sc\":\"1001\"", v.ValidateGSTR9Schema(g9, ref err).json);
            item.hsn_sc = "1";
            // Line errors name the item number ("line item No:1-") before the message, so the
            // failing line can be found.
            Assert.Contains("(hsn_sc) line item No:1-HSN or SAC is not valid.", Log(v.ValidateGSTR9Schema(g9, ref err)));
        }

        [Fact]
        public void EWaybill_BulkAndOnline()
        {
            // Quantity and rates carry three decimals, amounts two.
            var item = new TelsaRix.Schema.Models.EWaybill.ItemList { itemNo = 1, hsnCode = "1001", quantity = 1.000m, taxableAmount = 100.00m, sgstRate = 0.000m, cgstRate = 0.000m, igstRate = 18.000m, cessRate = 0.000m };
            var bulk = new EWaybill_Data { version = "1.0.0219", billLists = new List<BillList> { new BillList { docNo = "INV-1", itemList = new List<TelsaRix.Schema.Models.EWaybill.ItemList> { item } } } };
            Assert.Contains("\"docNo\":\"INV-1\"", v.ValidateEWaybillSchema(bulk, ref err).json);
            item.hsnCode = null;
            // The cleared hsnCode is reported with the same line-number prefix as GSTR-9 items.
            Assert.Contains("(hsnCode) line item No:1-The HSN Code field is required.", Log(v.ValidateEWaybillSchema(bulk, ref err)));

            var line = new onlineItemList { itemNo = 1, hsnCode = "1001", quantity = 1.000m, taxableAmount = 100.00m, sgstRate = 0.000m, cgstRate = 0.000m, igstRate = 18.000m, cessRate = 0.000m };
            // State 27 to state 29 with IGST set is the passing case that the next two steps
            // break.
            var online = new EWaybill_OnlineData { docNo = "INV-1", supplyType = "O", subSupplyType = "1", fromGstin = Gstin, toGstin = Buyer,
                fromStateCode = 27, toStateCode = 29, igstValue = 18.00m, itemList = new List<onlineItemList> { line } };
            Assert.Contains("\"igstValue\":18.00", v.ValidateOnline_EWaybillSchema(online, ref err).json);
            online.toStateCode = 27; // IGST on an intra-state supply
            // Online e-way bill failures also go to the log file, unlike the Part-B and
            // extend-validity checks.
            Assert.Contains("For Intra-state transaction, IGST amount is not applicable", Log(v.ValidateOnline_EWaybillSchema(online, ref err)));
            // toStateCode goes back to 29, so the IGST rule holds again and the same-GSTIN rule is
            // the one under test.
            online.toGstin = Gstin; online.toStateCode = 29; // same GSTIN both ends needs a challan/others type
            Assert.Contains("Invalid document type for the given supply type", Log(v.ValidateOnline_EWaybillSchema(online, ref err)));
        }

        // Whole quantities, amounts and rates (zero for the taxes that do not apply) are valid e-way bill values.
        [Fact]
        public void EWaybill_WholeQuantityAmountAndRatesPass()
        {
            // The whole and zero values of the earlier test in scale-zero form.
            var item = new TelsaRix.Schema.Models.EWaybill.ItemList { itemNo = 1, hsnCode = "1001", quantity = 10m, taxableAmount = 100m, sgstRate = 0m, cgstRate = 0m, igstRate = 18m, cessRate = 0m };
            var bulk = new EWaybill_Data { version = "1.0.0219", billLists = new List<BillList> { new BillList { docNo = "INV-2", itemList = new List<TelsaRix.Schema.Models.EWaybill.ItemList> { item } } } };
            Assert.True(v.ValidateEWaybillSchema(bulk, ref err).result);

            var line = new onlineItemList { itemNo = 1, hsnCode = "1001", quantity = 10m, taxableAmount = 100m, sgstRate = 0m, cgstRate = 0m, igstRate = 18m, cessRate = 0m };
            var online = new EWaybill_OnlineData { docNo = "INV-2", supplyType = "O", subSupplyType = "1", fromGstin = Gstin, toGstin = Buyer,
                fromStateCode = 27, toStateCode = 29, igstValue = 18m, itemList = new List<onlineItemList> { line } };
            // r.log is the assertion message, so a rejection of these values shows why.
            var r = v.ValidateOnline_EWaybillSchema(online, ref err);
            Assert.True(r.result, r.log);
        }

        [Fact]
        public void EWaybill_PartBAndExtendValidity()
        {
            // A request with every field needed produces an empty list.
            var partB = new UpdatePartB { ewbNo = "181001234567", vehicleNo = "KA01AB1234", transMode = "1", vehicleType = "R" };
            Assert.Empty(v.ValidateOnline_UpdatePartB(partB, ref err));
            partB.ewbNo = null;
            // Assert.Equal compares the whole list, so the missing number must be the only error.
            Assert.Equal(new[] { "(ewbNo) The E-Way Bill Number field is required." }, v.ValidateOnline_UpdatePartB(partB, ref err));

            var extend = new ExtendValidity { ewbNo = "181001234567", vehicleNo = "KA01AB1234", transMode = "1", remainingDistance = 50 };
            Assert.Empty(v.ValidateOnline_ExtendValidity(extend, ref err));
            // A one-letter vehicle number, again expected as the single message.
            extend.vehicleNo = "K";
            Assert.Equal(new[] { "(vehicleNo) Vehicle Number is not valid." }, v.ValidateOnline_ExtendValidity(extend, ref err));
        }

        [Fact]
        public void EInvoice_ValidGivesJson_ShortNameGstinStateMismatchAndFutureDateAreReported()
        {
            // A minimal e-invoice; ValDtls, ItemList and PayDtls are absent, and the check still
            // passes.
            var e = new eInvoice_Data
            {
                TranDtls = new TranDtls { TaxSch = "GST", SupTyp = "B2B" },
                DocDtls = new DocDtls { Typ = "INV", No = "INV1", Dt = "01/04/2024" },
                SellerDtls = new SellerDtls { Gstin = Gstin, LglNm = "Seller Ltd", Addr1 = "Road 1", Loc = "Pune", Pin = 411001, Stcd = "27" },
                BuyerDtls = new BuyerDtls { Gstin = Buyer, LglNm = "Buyer Ltd", Pos = "29", Addr1 = "Road 2", Loc = "Bengaluru", Pin = 560001, Stcd = "29" },
            };
            var r = v.ValidateEInvoiceSchema(e, ref err);
            Assert.True(r.result);
            Assert.Contains("\"No\":\"INV1\"", r.json);
            e.SellerDtls.LglNm = "AB";
            // A two-letter legal name against a length of 3, reported in errmsg rather than a log
            // file.
            Assert.Contains("(LglNm) Legal Name length must be 3.", v.ValidateEInvoiceSchema(e, ref err).errmsg);
            // The name is restored first, so the state-code message comes from this change alone.
            e.SellerDtls.LglNm = "Seller Ltd"; e.SellerDtls.Stcd = "29";
            Assert.Contains("(Gstin) Seller GSTIN does not match with the state code", v.ValidateEInvoiceSchema(e, ref err).errmsg);
            // Tomorrow's date in dd/MM/yyyy with the invariant culture, so separators and order
            // follow the format on any machine locale.
            e.SellerDtls.Stcd = "27"; e.DocDtls.Dt = System.DateTime.Today.AddDays(1).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            Assert.Contains("The document date should not be future date", v.ValidateEInvoiceSchema(e, ref err).errmsg);
        }

        // Amounts without a fractional part (whole values, and the zero of an unused tax, discount
        // or advance) are valid e-invoice values, as are batch expiry and warranty dates after 2029.
        [Fact]
        public void EInvoice_WholeAndZeroAmountsPass()
        {
            var e = new eInvoice_Data
            {
                TranDtls = new TranDtls { TaxSch = "GST", SupTyp = "B2B" },
                DocDtls = new DocDtls { Typ = "INV", No = "INV2", Dt = "01/04/2024" },
                SellerDtls = new SellerDtls { Gstin = Gstin, LglNm = "Seller Ltd", Addr1 = "Road 1", Loc = "Pune", Pin = 411001, Stcd = "27" },
                BuyerDtls = new BuyerDtls { Gstin = Buyer, LglNm = "Buyer Ltd", Pos = "29", Addr1 = "Road 2", Loc = "Bengaluru", Pin = 560001, Stcd = "29" },
                ValDtls = new ValDtls { AssVal = 1000m, IgstVal = 180m, TotInvVal = 1180m },
                ItemList = new List<TelsaRix.Schema.Models.EInvoice.ItemList> { new TelsaRix.Schema.Models.EInvoice.ItemList { SlNo = "1", IsServc = "N", HsnCd = "1001", Unit = "NOS", Qty = 10m, UnitPrice = 100m, TotAmt = 1000m, AssAmt = 1000m, GstRt = 18m, IgstAmt = 180m, TotItemVal = 1180m,
                    BchDtls = new BchDtls { Nm = "B-1", ExpDt = "31/12/2031", WrDt = "31/03/2030" } } },
                PayDtls = new PayDtls(),
            };
            // r.errmsg is the assertion message if the whole values are rejected.
            var r = v.ValidateEInvoiceSchema(e, ref err);
            Assert.True(r.result, r.errmsg);
        }

        // Whole amounts and rates (0, 100, 5) are valid return values; an inter-state section may
        // hold only some of its lists and the credit section may leave its reversal lists out.
        [Fact]
        public void Gstr3b_Gstr4_WholeAmountsAndPartialListsPass()
        {
            // The inter-state section holds only its unregistered list, and itc_elg has no
            // reversal lists.
            var g3 = new GSTR3B_Total { gstin = Gstin, ret_period = "032024",
                inter_sup = new inter_sup { unreg_details = new List<unreg_details> { new unreg_details { pos = "29", txval = 100m, iamt = 18m } } },
                itc_elg = new itc_elg { itc_avl = new List<itc_avl> { new itc_avl { ty = "OTH", iamt = 10m } }, itc_net = new itc_net { iamt = 10m } } };
            var r = v.ValidateGSTR3BSchema(g3, ref err);
            // NotNull checks first that a partial model yields a response, so a missing one fails
            // here and not as a null dereference.
            Assert.NotNull(r);
            Assert.True(r.result, r.log);

            // IGST 50 is 5 percent of the advance of 1000.
            var item = new TelsaRix.Schema.Models.GSTR4.ATmDet { rt = 5m, ad_amt = 1000m, iamt = 50m };
            var g4 = new GSTR4_Total { gstin = Gstin, fp = "062024", at = new List<TelsaRix.Schema.Models.GSTR4.AT> { new TelsaRix.Schema.Models.GSTR4.AT { pos = "29", sply_ty = "INTER", flag = "A", itms = new List<TelsaRix.Schema.Models.GSTR4.ATmDet> { item } } } };
            Assert.True(v.ValidateGSTR4Schema(g4, ref err).result);
        }

        // A B2B record without its invoice list, or an e-invoice without seller details, is a
        // failed check naming the field, not a null response.
        [Fact]
        public void Gstr1_MissingInvoiceList_EInvoice_MissingSellerAreReported()
        {
            var t = new GSTR1_Total { gstin = Gstin, fp = "032024", gt = 1500.50m, cur_gt = 200.00m, version = "3.0", nil = null, hsn = null, doc_issue = null };
            // inv is explicitly null, so the required-field message is expected rather than a null
            // response.
            t.b2b.Add(new B2B_Outward { ctin = Buyer, inv = null });
            Assert.Contains("(inv) The Invoice Details field is required.", Log(v.ValidateGSTR1Schema(t, ref err)));

            var e = new eInvoice_Data
            {
                TranDtls = new TranDtls { TaxSch = "GST", SupTyp = "B2B" },
                DocDtls = new DocDtls { Typ = "INV", No = "INV3", Dt = "01/04/2024" },
                BuyerDtls = new BuyerDtls { Gstin = Buyer, LglNm = "Buyer Ltd", Pos = "29", Addr1 = "Road 2", Loc = "Bengaluru", Pin = 560001, Stcd = "29" },
            };
            // SellerDtls is absent from the initializer, so the missing seller must be reported by
            // name.
            var r = v.ValidateEInvoiceSchema(e, ref err);
            Assert.False(r.result);
            Assert.Contains("(SellerDtls) The SellerDtls field is required.", r.errmsg);
        }

        // Two bills failing with the same item error each keep their error line under their own
        // document number.
        [Fact]
        public void EWaybill_SameErrorInTwoBillsIsLoggedForEach()
        {
            var bulk = new EWaybill_Data { version = "1.0.0219", billLists = new List<BillList>() };
            foreach (string sDocNo in new[] { "INV-1", "INV-2" })
                bulk.billLists.Add(new BillList { docNo = sDocNo, itemList = new List<TelsaRix.Schema.Models.EWaybill.ItemList> { new TelsaRix.Schema.Models.EWaybill.ItemList { itemNo = 1, quantity = 1.000m, taxableAmount = 100.00m, sgstRate = 0.000m, cgstRate = 0.000m, igstRate = 18.000m, cessRate = 0.000m } } });
            // The whole log is read once, and both bills' errors must be in it.
            string sLog = Log(v.ValidateEWaybillSchema(bulk, ref err));
            // The second bill's document number appears, so errors are grouped under each bill.
            Assert.Contains("Document No:INV-2", sLog);
            // Counting the prefix shows the identical error is written for each bill, not once for
            // both.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(sLog, @"\(hsnCode\) line item No:1-").Count);
        }

        [Fact]
        public void EWaybillByIrn_ValidGivesJson_ShortIrnIsReported()
        {
            // new string('a', 64) builds an IRN of the required 64 characters.
            var d = new eWayBillByIRN_Data { Irn = new string('a', 64), Distance = 100, TransMode = "1", VehNo = "KA01AB1234", VehType = "R" };
            var r = v.ValidateEWaybillByIRNSchema(d, ref err);
            Assert.True(r.result);
            // Distance is an int and is written without decimals.
            Assert.Contains("\"Distance\":100", r.json);
            // Three characters against the required 64.
            d.Irn = "abc";
            r = v.ValidateEWaybillByIRNSchema(d, ref err);
            Assert.False(r.result);
            Assert.Contains("(Irn) Irn Number length must be 64.", r.errmsg);
        }
    }
}
