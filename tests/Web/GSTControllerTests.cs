using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using DradeVel.DataStructs;
using NorvaRa.Controllers;
using Xunit;

namespace Focus.Tests.Web
{
    public class GSTControllerTests
    {
        private class TestSession : HttpSessionStateBase
        {
            private readonly Hashtable m_Values = new Hashtable();
            public override object this[string name] { get { return m_Values[name]; } set { m_Values[name] = value; } }
        }

        private class TestContext : HttpContextBase
        {
            private readonly HttpSessionStateBase m_Session = new TestSession();
            private readonly HttpResponseBase m_Response = new HttpResponseWrapper(new HttpResponse(new System.IO.StringWriter()));
            public override HttpSessionStateBase Session { get { return m_Session; } }
            public override HttpResponseBase Response { get { return m_Response; } }
        }

        private static object Preview(G2BITC objReco, string sInvNo, string sJsonBillNo, string sProperty)
        {
            // The page encoder set here keeps HttpUtility from loading the web configuration, which
            // under Mono would replace the tests' appSettings for the tests that run after.
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
            GSTController objController = WebSession.Make(() => new GSTController());
            objController.ControllerContext = new ControllerContext(new TestContext(), new RouteData(), objController);
            if (objReco != null)
            {
                objController.Session["G2BITCData"] = objReco;
            }
            object objData = ((JsonResult)objController.GetVoucherPreview(sInvNo, 5, "", sJsonBillNo)).Data;
            return objData.GetType().GetProperty(sProperty).GetValue(objData, null);
        }

        // The reconciliation's voucher preview puts a book voucher beside the return's invoice of
        // the bill number and business type (a purchase debit note is the return's CDNR credit
        // note), marking the values that differ; nothing matched or no reconciliation in the
        // session says so.
        [Fact]
        public void VoucherPreviewSetsBookVoucherBesideReturnInvoice()
        {
            G2BITC objReco = new G2BITC
            {
                FocusData = new List<GSTR2Report> { new GSTR2Report { InvNo = "DN/1", VType = 5, BusinessType = "DN-Purchase", TaxableValue = 100, bTaxableColor = true } },
                JsonData = new List<GSTR2Report>
                {
                    new GSTR2Report { InvNo = "B7", BusinessType = "CDNR", DocType = "D", TaxableValue = 90 },
                    new GSTR2Report { InvNo = "B7", BusinessType = "CDNR", DocType = "C", TaxableValue = 100 }
                }
            };
            string sRows = (string)Preview(objReco, "DN/1", "B7", "VoucherDetails");
            Assert.Contains("<tr style=color:red;><td></td><td>Taxable Value</td><td style='text-align:right;'>100.00</td><td style='text-align:right;'>100.00</td></tr>", sRows);
            Assert.Equal("No data available", Preview(objReco, "DN/1", "B8", "Message"));
            Assert.Equal("Session expired.", Preview(null, "DN/1", "B7", "Message"));
        }

        // A book voucher of more lines than the return's invoice lists each book line, the
        // return's cell left empty where it has no line of that place.
        [Fact]
        public void VoucherPreviewListsBookLinesBeyondReturnLines()
        {
            G2BITC objReco = new G2BITC
            {
                FocusData = new List<GSTR2Report>
                {
                    new GSTR2Report { InvNo = "P1", VType = 5, BusinessType = "B2B", TaxableValue = 100 },
                    new GSTR2Report { InvNo = "P1", VType = 5, BusinessType = "B2B", TaxableValue = 50 }
                },
                JsonData = new List<GSTR2Report> { new GSTR2Report { InvNo = "B1", BusinessType = "B2B", TaxableValue = 150 } }
            };
            string sRows = (string)Preview(objReco, "P1", "B1", "VoucherDetails");
            Assert.Contains("<tr><td>Taxable Value</td><td style='text-align:right;'>100.00</td><td style='text-align:right;'>150.00</td></tr>", sRows);
            Assert.Contains("<tr><td>Taxable Value</td><td style='text-align:right;'>50.00</td><td style='text-align:right;'></td></tr>", sRows);
        }

        // The e-invoice mapping's master fields: a master id that is none of the voucher type's
        // fields (no company database answers here, so only the fixed fields stand) gives an
        // empty text, not an object.
        [Fact]
        public void MasterFieldsOfUnknownMasterAreEmpty()
        {
            Assert.Equal("", ((JsonResult)WebSession.Make(() => new GSTController()).GetMasterfields(1, 1, 5)).Data);
        }

        // The update-masters save: a PIN that is not six digits, or given without its state, and an
        // empty HSN/SAC code are refused with the reason before anything is saved; kinds not ticked
        // answer nothing.
        [Fact]
        public void MastersSaveRefusesInvalidCodes()
        {
            GSTController objController = WebSession.Make(() => new GSTController());
            UpdateExternalMaster objMaster = new UpdateExternalMaster { bPinCode = true, iPincode = 56001, sState = "Karnataka", bHSNSAC = true, sHSNSAC = " " };
            bm<bool, bool, bool, string, string, string> objAnswer = (bm<bool, bool, bool, string, string, string>)((JsonResult)objController.SaveMastersData(1, 1, objMaster)).Data;
            Assert.False(objAnswer.Item1);
            Assert.Equal("Enter a valid HSN/SAC code.", objAnswer.Item4);
            Assert.Null(objAnswer.Item5);
            Assert.Equal("Enter a valid PIN code.", objAnswer.Item6);
            objMaster = new UpdateExternalMaster { bPinCode = true, iPincode = 560001 };
            objAnswer = (bm<bool, bool, bool, string, string, string>)((JsonResult)objController.SaveMastersData(1, 1, objMaster)).Data;
            Assert.Equal("Enter a valid PIN code.", objAnswer.Item6);
        }

        // An e-way bill's validity: expired only when today is after its valid-upto day (day/month/year,
        // or year-month-day before a time); a blank date passes.
        [Fact]
        public void EWayBillValidityExpiresAfterValidUptoDay()
        {
            GSTController objController = WebSession.Make(() => new GSTController());
            System.Func<string, object> Valid = sDate =>
            {
                object objData = ((JsonResult)objController.EwbCheckValidity(sDate)).Data;
                return objData.GetType().GetProperty("certficateExpiry").GetValue(objData, null);
            };
            Assert.Equal(false, Valid("2020-1-5 10:00:00"));
            Assert.Equal(true, Valid(System.DateTime.Now.ToString("d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
            Assert.Equal(true, Valid(" "));
        }

        // The ANX-2 HSN grid of a document (piece Anx2AndSahajAnx1Tables): the HSN lines of the session's table summary of
        // that voucher type and number; lines through an e-commerce operator only for table row 9.
        [Fact]
        public void Anx2HSNGridListsLinesOfDocument()
        {
            GSTController objController = WebSession.Make(() => new GSTController());
            objController.ControllerContext = new ControllerContext(new TestContext(), new RouteData(), objController);
            objController.Session["TableSummary"] = new List<Annexure1TableSummary>
            {
                new Annexure1TableSummary { VoucherType = 5, DocumentNumber = "P1", HSN = "1001" },
                new Annexure1TableSummary { VoucherType = 5, DocumentNumber = "P1", HSN = "2002", EcommerceGSTIN = "29AAACE1234F1Z5" },
                new Annexure1TableSummary { VoucherType = 5, DocumentNumber = "P2", HSN = "3003" }
            };
            System.Func<int, string> Grid = iRow =>
            {
                object objData = ((JsonResult)objController.Ret1ANX2HSNWiseGridCreation("P1", "", 5, iRow)).Data;
                return (string)objData.GetType().GetProperty("data").GetValue(objData, null);
            };
            string sRows = Grid(1);
            Assert.Contains("<tr><td>1001</td>", sRows);
            Assert.DoesNotContain("2002", sRows);
            Assert.DoesNotContain("3003", sRows);
            Assert.Contains("<tr><td>2002</td>", Grid(9));
        }

        // The ANX-1 document-wise table (piece NormalAnx1Tables) of the session's documents: a party name or
        // document number is shown as text, "&" and all.
        [Fact]
        public void Anx1DocumentTableShowsNamesAsText()
        {
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
            GSTController objController = WebSession.Make(() => new GSTController());
            HttpContext ctx = WebSession.Start();
            try
            {
                ctx.Session["SupplierWiseDate"] = new List<Annexure1TableSummary>();
                ctx.Session["DocumentWiseDate"] = new List<Annexure1TableSummary>
                {
                    new Annexure1TableSummary { NRBusinessType = "B2C", Customervendorname = "Ravi & Sons", DocumentNumber = "S&1" }
                };
                object objData = ((JsonResult)objController.GetAnx1SWDWTables(1)).Data;
                string sRows = (string)objData.GetType().GetProperty("Anx1DWTabSummary").GetValue(objData, null);
                Assert.Contains("<td>Ravi &amp; Sons</td>", sRows);
                Assert.Contains("<td class='docnumber'>S&amp;1</td>", sRows);
            }
            finally
            {
                WebSession.End();
            }
        }

        // The company logo upload (piece DetailedViewAndLogoUpload) posted without a file asks for one.
        [Fact]
        public void LogoUploadWithoutFileAsksForOne()
        {
            GSTController objController = WebSession.Make(() => new GSTController());
            objController.ControllerContext = new ControllerContext(new TestContext(), new RouteData(), objController);
            object objData = ((JsonResult)objController.ConvertionOfImage(null, 1)).Data;
            Assert.Equal("Please select image file.", objData.GetType().GetProperty("responseText").GetValue(objData, null));
        }

        // The returns liabilities (piece LiabilitiesAPIData) take an end date up to the current month, today (the
        // page default) included; a later month is refused.
        [Fact]
        public void LiabilitiesTakeEndDateUpToCurrentMonth()
        {
            GSTController objController = WebSession.Make(() => new GSTController());
            System.DateTime dtToday = System.DateTime.Today;
            System.Func<System.DateTime, object> Liabilities = dtEnd =>
            {
                object objData = ((JsonResult)objController.GetReturnliabilitiesAPIData(1, 0, "", 0, dtToday.ToString("01/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture),
                    dtEnd.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture), 0)).Data;
                return objData.GetType().GetProperty("Message").GetValue(objData, null);
            };
            Assert.Equal("Error in GetReturnliabilitiesAPIData", Liabilities(dtToday));
            Assert.Equal("To Date cannot be beyond the current month", Liabilities(dtToday.AddMonths(1)));
        }

        // The GSTR-1 upload's API summary export (piece SummaryExcelAndOTPRequest): the rows posted as JSON are written to a
        // workbook named after the return period's month, one row each from row 5; no rows, no workbook.
        [Fact]
        public void APISummaryExportWritesPostedRows()
        {
            GSTController objController = WebSession.Make(() => new GSTController());
            objController.ControllerContext = new ControllerContext(new TestContext(), new RouteData(), objController);
            System.Func<string, object[]> Export = sJson =>
            {
                object objData = ((JsonResult)objController.ExportAPISummaryDataToExcel(1, "042024", sJson)).Data;
                return new[] { objData.GetType().GetProperty("success").GetValue(objData, null), objData.GetType().GetProperty("Msg").GetValue(objData, null) };
            };
            object[] arrAnswer = Export("[{\"SlNo\":1,\"Particulars\":\"B2B Invoices\",\"TotalRecordCount\":2,\"TotalTaxableValue\":100.5,\"TotalValue\":118.59}]");
            Assert.Equal(true, arrAnswer[0]);
            Assert.Contains("UploadAPISummary_April2024_", (string)arrAnswer[1]);
            using (ClosedXML.Excel.XLWorkbook objBook = new ClosedXML.Excel.XLWorkbook((string)arrAnswer[1]))
            {
                Assert.Equal("B2B Invoices", objBook.Worksheet(1).Cell(5, "B").GetString());
                Assert.Equal(100.5, objBook.Worksheet(1).Cell(5, "D").GetDouble());
            }
            System.IO.File.Delete((string)arrAnswer[1]);
            Assert.Equal(new object[] { false, "No focus data found to export" }, Export(""));
        }

        // The GSTR-2B unreconciled page's supplier mails (UnRecoNotifyMail) go from the vouchers its
        // report kept in the session (GSTR2BUnRecoData): none kept, or none selected, sends nothing.
        // An invoice kept in the report as several lines (one per tax rate) is mailed as one
        // selection: the mails go on to the company's name and mail settings.
        [Fact]
        public void UnReconciledMailsNeedKeptReportAndSelection()
        {
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
            GSTController objController = WebSession.Make(() => new GSTController());
            objController.ControllerContext = new ControllerContext(new TestContext(), new RouteData(), objController);
            System.Func<List<GSTR2Report>, object> Mail = lstRows =>
            {
                object objData = ((JsonResult)objController.UnRecoNotifyMail(1, 0, "29AAACB1234B1Z5", "Date Range", "01/04/2024", "30/04/2024", lstRows)).Data;
                return objData.GetType().GetProperty("Message").GetValue(objData, null);
            };
            Assert.Equal("Session expired.", Mail(new List<GSTR2Report> { new GSTR2Report { InvNo = "P1" } }));
            objController.Session["G2BUnRecoData"] = new G2BITC { FocusData = new List<GSTR2Report>() };
            Assert.Equal("Check atleast one selection.", Mail(null));
            objController.Session["G2BUnRecoData"] = new G2BITC
            {
                FocusData = new List<GSTR2Report>
                {
                    new GSTR2Report { InvNo = "P1", GSTIN = "29AAACB1234B1Z5", CustomerVendor = "Vendor", Rate = 5 },
                    new GSTR2Report { InvNo = "P1", GSTIN = "29AAACB1234B1Z5", CustomerVendor = "Vendor", Rate = 18 }
                }
            };
            Assert.Equal("Company Name is not defined in the respective Tag.", Mail(new List<GSTR2Report> { new GSTR2Report { InvNo = "P1", GSTIN = "29AAACB1234B1Z5", CustomerVendor = "Vendor" } }));
        }

        // The module's entry (Home) keeps the lite flag of its own request for the rest of that
        // request, though another request sets the other flag meanwhile.
        [Fact]
        public void HomeKeepsLiteFlagOfItsOwnRequest()
        {
            System.Func<bool, HttpContext> Home = bLite =>
            {
                GSTController objController = WebSession.Make(() => new GSTController());
                objController.ControllerContext = new ControllerContext(new TestContext(), new RouteData(), objController);
                objController.ViewEngineCollection = new ViewEngineCollection();
                HttpContext ctx = WebSession.Start();
                objController.Home(null, null, null, bLite);
                return ctx;
            };
            try
            {
                HttpContext ctxLite = Home(true);
                Home(false);
                HttpContext.Current = ctxLite;
                Assert.True(DradeVel.BL.GSTDBCreation.bLyte_Version);
            }
            finally
            {
                WebSession.End();
                DradeVel.BL.GSTDBCreation.bLyte_Version = false;
            }
        }

        // The GSTR-1 filing summary (FileGSTR1) reads the return through the GST network session
        // the OTP sign-in opens: without one it asks for the client details and fetches nothing.
        [Fact]
        public void GSTR1FilingSummaryNeedsNetworkSession()
        {
            object objData = ((JsonResult)WebSession.Make(() => new GSTController()).FileGSTR1(1, "April 2024", "29AAACB1234B1Z5")).Data;
            Assert.Equal("Invalid client details.", objData.GetType().GetProperty("message").GetValue(objData, null));
        }

        // The OTP sign-in's verification (VerifyOTP) asks the GST network for the session's auth
        // token with the OTP typed; an OTP the network does not take (here none answers) is not verified.
        [Fact]
        public void OTPNotTakenByNetworkIsNotVerified()
        {
            af<bool, string> objAnswer = (af<bool, string>)((JsonResult)WebSession.Make(() => new GSTController()).VerifyOTP(1, "29AAACB1234B1Z5", "user", "042024", "123456")).Data;
            Assert.False(objAnswer.Item1);
        }
    }
}
