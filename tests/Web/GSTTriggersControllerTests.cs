using System;
using System.Collections.Generic;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using NorvaRa.Controllers;
using Xunit;

namespace Focus.Tests.Web
{
    public class GSTTriggersControllerTests
    {
        // The e-invoice account check asks the GST access point whether credits can be bought
        // online; when the access point does not say yes (here it can't be reached, or its
        // stand-in refuses) the account counts as active and the credits are not read.
        [Fact]
        public void EInvoiceAccountActiveWhenAccessPointRefuses()
        {
            JsonResult objResult = (JsonResult)WebSession.Make(() => new GSTTriggersController()).GetGetTaxPayerAPIData(1, 42);
            Assert.Equal(true, objResult.Data.GetType().GetProperty("IsaccountActive").GetValue(objResult.Data, null));
        }

        // A credit/debit note's return fields: the missing ones named (one "is", several "are
        // mandatory"; an invoice number left empty reaches the action as null), and an invoice
        // dated after the note refused.
        [Fact]
        public void NoteReturnFieldsNamedWhenMissing()
        {
            GSTTriggersController objController = WebSession.Make(() => new GSTTriggersController());
            Assert.Equal("Invoice No is mandatory", objController.GetCNDNReturnsLog(5, " ", 4, 10m));
            Assert.Equal("Invoice No is mandatory", objController.GetCNDNReturnsLog(5, null, 4, 10m));
            Assert.Equal("Invoice date,Invoice Value are mandatory", objController.GetCNDNReturnsLog(5, "I1", 0, 0m));
            Assert.Equal("Invoice date should always be less than or equal to Document date.", objController.GetCNDNReturnsLog(4, "I1", 5, 10m));
            Assert.Equal("", objController.GetCNDNReturnsLog(5, "I1", 5, 10m));
        }

        // The RCM screen's read-only rows: one numbered row a voucher, the bill date day-first,
        // amounts with two decimals, and the 12.5% slab's halves shown as 0.125.
        [Fact]
        public void RCMVoucherRowsNumberedWithSlabRates()
        {
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
            int iBillDate = new BL_DateTime().DateToInt(new DateTime(2024, 4, 15));
            string sRows = WebSession.Make(() => new GSTTriggersController()).BindCurrentVouchersData(new List<ClsRMCVoucherData>
            {
                new ClsRMCVoucherData { sVNO = "P/1", iBillDate = iBillDate, Amount = 1234.5m, CGST = 0.125m, SGST = 0.125m },
                new ClsRMCVoucherData { sVNO = "P/2", iBillDate = iBillDate, Amount = 10m, CGST = 9m, SGST = 9m }
            });
            Assert.StartsWith("<tr><td>1</td>", sRows);
            Assert.Contains("</tr><tr><td>2</td>", sRows);
            Assert.Contains("15/04/2024", sRows);
            Assert.Contains(">1234.50<", sRows);
            Assert.Contains(">0.125</td><td style=\"text-align: right;\">0.125<", sRows);
            Assert.Contains(">9.00</td><td style=\"text-align: right;\">9.00<", sRows);
        }
    

        // The e-way bill print: with a mode of transport the full bill (QR code, Valid Until row,
        // Part-B); with none the Part-A slip without them; an HSN code shorter than four digits
        // is shown with a leading 0.
        [Fact]
        public void EWayBillPrintFullBillOrPartASlip()
        {
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
            var objPrint = new Focus.GSTN.API.Models.EWayBill.PrintEWB { EWay_Bill_no = "331001234567", Entered_By = "U1", EWay_Bill_Date = "D1", HSNCode = "998", Mode = "Road" };
            string sBill = WebSession.Make(() => new GSTTriggersController()).GenerateOnlinePrint(objPrint);
            Assert.Contains(">e-Way Bill<", sBill);
            Assert.Contains("Valid Until:", sBill);
            Assert.Contains("<strong>Part-B</strong>", sBill);
            Assert.Contains("<strong>0998</strong>", sBill);
            objPrint.Mode = " ";
            string sSlip = WebSession.Make(() => new GSTTriggersController()).GenerateOnlinePrint(objPrint);
            Assert.Contains("Part - A Slip", sSlip);
            Assert.DoesNotContain("Valid Until:", sSlip);
            Assert.DoesNotContain("Part-B", sSlip);
        }

        // Every advance adjusted (reference type 2) counts towards the adjusted amount.
        [Fact]
        public void AdjustedAdvancesSummed()
        {
            object objData = WebSession.Make(() => new GSTTriggersController()).ReferenceJSON("[{\"iRefType\":2,\"mAAIDBaseCurrency\":7},{\"iRefType\":2,\"mAAIDBaseCurrency\":3}]").Data;
            Assert.Equal(10m, objData.GetType().GetProperty("decAAID").GetValue(objData, null));
        }

        // A cancel request carries no transport date; its payload is still built.
        [Fact]
        public void CancelPayloadWithoutTransportDate()
        {
            string sError = string.Empty;
            var lstHeader = new List<EWayBillHeader> { new EWayBillHeader { EWaybillNo = "331001234567", EWBReason = 2, sEWBReason = "Order cancelled" } };
            string sJSON = WebSession.Make(() => new GSTTriggersController()).EWayBillAPIJSON(1, 1, "1", 0, lstHeader, (int)EWayBillAPIs.CANEWB, new Focus.Common.DataStructs.IdNamePair(), ref sError);
            Assert.Contains("\"ewbNo\":331001234567", sJSON);
        }

        // The voucher mapping's tax rate captions are read only for a company with GST preferences;
        // without them (no company database answers here) the answer is success false.
        [Fact]
        public void RateFieldsNeedGSTPreferences()
        {
            object objData = WebSession.Make(() => new GSTTriggersController()).GetVoucherMappingRateFields(1, 1).Data;
            Assert.Equal(false, objData.GetType().GetProperty("success").GetValue(objData, null));
        }

        // A trip sheet whose invoices can't be read (no company database answers here) is not
        // reported as cancelled: nothing was sent.
        [Fact]
        public void TripsheetWithoutInvoicesNotReportedDone()
        {
            GSTTriggersController objController = WebSession.Make(() => new GSTTriggersController());
            objController.ControllerContext = new ControllerContext(new System.Web.HttpContextWrapper(WebSession.Start()), new System.Web.Routing.RouteData(), objController);
            try
            {
                var lstHeader = new List<EWayBillHeader> { new EWayBillHeader { EWaybillNo = "331001234567", EWBReason = 2 } };
                object objData = ((JsonResult)objController.OnlineEWayBillAPI(1, 1, "1", 0, lstHeader, (int)EWayBillAPIs.CANEWB, "T1")).Data;
                Assert.Equal(0, objData.GetType().GetProperty("result").GetValue(objData, null));
            }
            finally
            {
                WebSession.End();
            }
        }
    }
}
