/*
 * Downloads GSTR2A B2B and credit/debit note (CDN) data from the GSTN returns API for one month or
 * a range of months, then turns it into report rows for the grid. The whole worker body runs on
 * the UI thread through Dispatcher.Invoke, because it reads controls and shows dialogs. It gets an
 * access token, with an OTP popup if needed, and calls the API twice per month, adding each
 * month's results to the lstB2BData and lstCDNData fields. Those lists go through objBLG2 to
 * become flat invoices, which are filtered by the first lstGST1AFilter entry and grouped per
 * invoice and rate into lstG2B2B and lstG2CDNR. FillGSTR2Data then receives those lists with a
 * date where clause.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema.Models.GSTR2;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR2A.xaml
    /// </summary>
    public partial class grdMainGSTR2A : Grid
    {
        /// <summary>
        /// Any exception, including one thrown inside the Dispatcher.Invoke body, is caught at the
        /// end of this method and only logged, with no message box.
        /// </summary>
        private void BgGSTAPI_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Invoke is synchronous, so the worker thread waits while the API calls and
                // dialogs run on the UI thread. The UI is blocked until the body finishes.
                Dispatcher.Invoke(new Action(() =>
                {
                    int iCompCode = 0;
                    string sWhr = string.Empty;
                    string sSEret = string.Empty;
                    string sGSTIN = string.Empty;
                    string sAuthemail = string.Empty;
                    string sStateCd = string.Empty;
                    sError = string.Empty;

                    // The entity tag stays -1 unless objPref.iTag is -1 or more, in which case the
                    // selected multi-entity option is used.
                    int myEntityTag = -1;
                    if (objPref.iTag > -1)
                    {
                        myEntityTag = foptMultyEntiyTag.SelectedID;
                    }
                    // Holds each return period to fetch as month (two digits) followed by the
                    // four-digit year. The first entry is used for the auth check.
                    List<string> sForPerMonths = new List<string>();

                    // Range mode: walks month by month from the From date to the To date, adding
                    // one period per month.
                    if (chkForPeriod.IsChecked == true)
                    {
                        int imonth = fdtpFrom.SelectedDate.Month;
                        int iyear = fdtpFrom.SelectedDate.Year;
                        // Month numbers below 10 get a leading zero, so month 3 gives "03"
                        // followed by the year.
                        sSEret = (((imonth.ToString().Length) == 1 ? "0" + imonth.ToString() : imonth.ToString()) + (iyear.ToString()));
                        string smonths = string.Empty;
                        // The loop ends at the break below once the year has reached To's year and
                        // the month has reached To's month. For example, From month 11 of year Y
                        // and To month 2 of year Y+1 give 11Y, 12Y, 01(Y+1) and 02(Y+1). If From
                        // is later than To, only From's month is added.
                        while ((CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(imonth).ToString() + " " + fdtpTo.SelectedDate.Year.ToString()) != smonths)
                        {
                            smonths = (CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(imonth).ToString() + " " + iyear.ToString());

                            string sms = (imonth.ToString().Length == 1 ? "0" + imonth.ToString() : imonth.ToString());
                            sForPerMonths.Add(sms + (iyear.ToString()));

                            if (fdtpTo.SelectedDate.Year <= Convert.ToInt32(iyear))
                                if (!(fdtpTo.SelectedDate.Month > imonth))
                                {
                                    break;
                                }

                            imonth++;
                            // Rolls December over to January of the next year.
                            if (imonth == 13)
                            {
                                imonth = 1;
                                iyear++;
                            }
                        }
                    }
                    else
                    {
                        // Single-month mode parses the combo text with its spaces removed. The
                        // last four characters are the year, and the first three letters,
                        // lowercased, go to GetMonthNum for the month part. If the last four
                        // characters are not a number, Convert.ToInt32 throws and the outer catch
                        // only logs it.
                        sSEret = cmbMonths.Text.Trim().Replace(" ", "");

                        int ireturnyear = Convert.ToInt32(sSEret.Substring(Math.Max(0, sSEret.Length - 4)));
                        string sreturnmonth = objBLGen.GetMonthNum(sSEret.Substring(0, 3).ToLower());
                        sSEret = sreturnmonth + ireturnyear.ToString();
                        sForPerMonths.Add(sSEret);
                    }
                    //--------check Inward auth
                    bool bIAuthTkn = new ClsDradeVel().IsValidReturnsPayloadData(iCompId, Convert.ToString(sForPerMonths[0]), myEntityTag, ref sGSTIN, ref sAuthemail, ref sStateCd, ref sError);

                    if (bIAuthTkn)
                    {
                        sError = string.Empty;
                        // The company code from GETFocus_CDID goes into the payload with the
                        // company code derived from iCompId.
                        iCompCode = (Convert.ToInt32(objBLGen.GETFocus_CDID()));

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(sForPerMonths[0])))
                        {
                            ReturnsAPIPayload ObjAuthitoken = new ReturnsAPIPayload();
                            ObjAuthitoken.iFocusCDID = iCompCode;

                            ObjAuthitoken.userid = sAuthemail;
                            ObjAuthitoken.gstin = sGSTIN;
                            ObjAuthitoken.statecd = sStateCd;
                            ObjAuthitoken.jsondata = "";
                            ObjAuthitoken.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);

                            ObjAuthitoken.otp = "";
                            // The first token call uses action OTPREQUEST. If it returns a token,
                            // that token is used directly. If the token comes back empty, the OTP
                            // popup must obtain one.
                            ObjAuthitoken.apiaction = "OTPREQUEST";
                            string sToken = string.Empty;
                            sError = string.Empty;

                            bool bOtpGen = objBLGen.GSTReturnsAPIAccessToken(ObjAuthitoken, ref sToken, ref sError);

                            if (bOtpGen)
                            {
                                if (String.IsNullOrEmpty(sToken))
                                {
                                    // The popup gets the payload and this value of 10, and returns
                                    // an updated payload.
                                    int iOTPTime = 10;
                                    wndOTPPopup objOTP = new wndOTPPopup(ObjAuthitoken, iOTPTime);
                                    objOTP.ShowDialog();

                                    // Both branches take the popup's payload back. Whether a
                                    // usable token exists is decided later by the accesstoken
                                    // check.
                                    if (objOTP.bOTPVerify)
                                    {
                                        ObjAuthitoken = objOTP.AuthTokenPayload;
                                    }
                                    else
                                    {
                                        ObjAuthitoken = objOTP.AuthTokenPayload;
                                        // A message is shown only when the returned payload
                                        // carries an error.
                                        if (!string.IsNullOrWhiteSpace(Convert.ToString(ObjAuthitoken.error)))
                                        {
                                            sError = ObjAuthitoken.error.ToString();

                                            if (!String.IsNullOrEmpty(sError))
                                            {
                                                sError = "Auth token failed - " + sError;
                                            }
                                            else
                                            {
                                                sError = "Auth token failed";
                                            }
                                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                }
                                else
                                {
                                    ObjAuthitoken.accesstoken = sToken;
                                }

                                // API calls happen only when there is a non-blank access token.
                                // Otherwise nothing is fetched and the lists keep their current
                                // contents.
                                if (!string.IsNullOrWhiteSpace(ObjAuthitoken.accesstoken))
                                {
                                    //--------GSTR2 B2B API
                                    foreach (var item in sForPerMonths)
                                    {
                                        // The same payload object is reused for every call. Only
                                        // apiaction, retperiod, jsondata and otp change between
                                        // the B2B and CDN requests and between months.
                                        ObjAuthitoken.apiaction = "B2B";
                                        ObjAuthitoken.retperiod = item;
                                        ObjAuthitoken.jsondata = "";
                                        string sRefId = string.Empty;
                                        jsonGSTR2_b2b = string.Empty;
                                        jsonGSTR2_cdn = string.Empty;

                                        ReturnsStatusInfo objrtstat = new ReturnsStatusInfo();
                                        sError = string.Empty;

                                        // A false result or a null response leaves the B2B JSON
                                        // empty for this month, so no B2B records are added for
                                        // that period.
                                        bool bB2Binvoices = objBLGen.GSTGETReturnsAPI(2, ObjAuthitoken, ref sRefId, ref objrtstat, ref sError);

                                        if (bB2Binvoices)
                                        {
                                            if (objrtstat.response != null)
                                            {
                                                // jsonGSTR2_b2b and jsonGSTR2_cdn are cleared at the
                                                // start of each month, so a failed call adds nothing.
                                                jsonGSTR2_b2b = objrtstat.response;
                                            }
                                        }

                                        //-------------GSTR2 CDN API
                                        ObjAuthitoken.otp = "";

                                        ObjAuthitoken.apiaction = "CDN";
                                        ObjAuthitoken.retperiod = item;
                                        ObjAuthitoken.jsondata = "";
                                        sRefId = string.Empty;

                                        objrtstat = new ReturnsStatusInfo();
                                        sError = string.Empty;

                                        // Same call as for B2B, now with action CDN. The result
                                        // reuses the same flag variable.
                                        bB2Binvoices = objBLGen.GSTGETReturnsAPI(2, ObjAuthitoken, ref sRefId, ref objrtstat, ref sError);

                                        if (bB2Binvoices)
                                        {
                                            if (objrtstat.response != null)
                                            {
                                                jsonGSTR2_cdn = objrtstat.response;
                                            }
                                        }

                                        if (!string.IsNullOrWhiteSpace(jsonGSTR2_b2b))
                                        {
                                            // Each record is stamped with the month it was fetched
                                            // for, because the response itself is not relied on
                                            // for the period. Concat builds a new list and appends
                                            // it to records from earlier months. If the
                                            // deserialized b2b list is null, ForEach throws and
                                            // the outer catch logs the error.
                                            var caddb2bdt = JsonConvert.DeserializeObject<TelsaRix.Schema.Models.GSTR2A.B2B2A_Inward>(jsonGSTR2_b2b).b2b;
                                            caddb2bdt.ForEach(i => { i.retperiod = item; });
                                            lstB2BData = lstB2BData.Concat(caddb2bdt).ToList();
                                        }
                                        if (!string.IsNullOrWhiteSpace(jsonGSTR2_cdn))
                                        {
                                            // Same handling for credit/debit notes, which are
                                            // appended to lstCDNData.
                                            var cb = JsonConvert.DeserializeObject<TelsaRix.Schema.Models.GSTR2A.CDN2A_Inward>(jsonGSTR2_cdn).cdn;
                                            cb.ForEach(z => { z.retperiod = item; });
                                            lstCDNData = lstCDNData.Concat(cb).ToList();
                                        }
                                    }

                                }
                            }
                            else
                            {
                                FMessageBox.Show("Get GSTR2A API error - " + sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                    else
                    {
                        // When the auth check fails, its message is shown if there is one.
                        // Processing still continues below with whatever lstB2BData and lstCDNData
                        // already hold.
                        if (!string.IsNullOrWhiteSpace(sError))
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }

                    //----- collecting B2B/B2BUR invoices
                    List<TelsaRix.Schema.Models.GSTR2.B2BG2Js> lstB2Binvoices = objBLG2.GetGSTR2AB2Binvoices(lstB2BData, ref sError);

                    if (lstB2Binvoices == null)
                    {
                        FMessageBox.Show("Get GSTR2A B2B API error - " + sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        //------collecting CDN Reg/Unreg Inv

                        List<TelsaRix.Schema.Models.GSTR2.CDNRG2Js> lstCDNRinvoices = objBLG2.GetGSTR2ACDNinvoices(lstCDNData, ref sError);

                        if (lstCDNRinvoices == null)
                        {
                            FMessageBox.Show("Get GSTR2A CDN API error - " + sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            // If both lists are empty, only an information message is shown and
                            // the grid is not filled.
                            if (lstB2Binvoices.Count <= 0 && lstCDNRinvoices.Count <= 0)
                            {
                                FMessageBox.Show("No GSTN data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            else
                            {
                                string sFltGSTN = string.Empty;
                                string sFltRetType = string.Empty;
                                // Only the first filter entry is used. A blank GSTIN or business
                                // type in it means no filter on that field.
                                if (lstGST1AFilter != null && lstGST1AFilter.Count() > 0)
                                {
                                    if (!string.IsNullOrEmpty(lstGST1AFilter[0].GSTIN))
                                    {
                                        sFltGSTN = lstGST1AFilter[0].GSTIN.Trim();
                                    }
                                    if (!string.IsNullOrEmpty(lstGST1AFilter[0].BusinessType))
                                    {
                                        sFltRetType = lstGST1AFilter[0].BusinessType.Trim();
                                    }
                                }
                                if (!string.IsNullOrEmpty(sFltGSTN))
                                {
                                    // The GSTIN filter is an exact, case-sensitive match on the
                                    // counterparty GSTIN (ctin).
                                    lstB2Binvoices = lstB2Binvoices.Where(x => x.ctin == sFltGSTN).ToList();
                                    lstCDNRinvoices = lstCDNRinvoices.Where(x => x.ctin == sFltGSTN).ToList();
                                }

                                // B2B rows are built when there is no type filter or when the
                                // filter is "B2B"; CDN rows when there is none or it is "CDN".
                                if (sFltRetType == "" || sFltRetType == "B2B")
                                {
                                    // One report row is built per flat B2B row. VName is set to
                                    // empty, and the amounts and rate are converted to decimal.
                                    List<GSTR2Report> LGST2_2A = lstB2Binvoices.Select(x => new GSTR2Report
                                    {
                                        VType = x.VType,
                                        VName = "",
                                        CFS = x.cfs,
                                        CFS3B = x.cfs3b,
                                        ReturnPeriod = x.retperiod,
                                        chksum = x.chksum,
                                        Flag = x.flag,
                                        InvNo = x.inum,
                                        InvDate = x.idt,
                                        GSTIN = x.ctin,
                                        rchrg = x.rchrg,
                                        pos = x.pos,
                                        Document = x.inv_typ,
                                        InvValue = Convert.ToDecimal(x.val),
                                        TaxableValue = Convert.ToDecimal(x.txval),
                                        CGST = Convert.ToDecimal(x.camt),
                                        SGST = Convert.ToDecimal(x.samt),
                                        IGST = Convert.ToDecimal(x.iamt),
                                        Cess = Convert.ToDecimal(x.csamt),
                                        Rate = Convert.ToDecimal(x.rt),
                                        BusinessType = "B2B",
                                        elg = x.elg
                                    }).ToList();

                                    // lstDVGST collects the ungrouped rows of both types, appended
                                    // across runs.
                                    lstDVGST = lstDVGST.Concat(LGST2_2A).ToList();

                                    // Groups rows by invoice identity and rate and sums the tax
                                    // columns. InvValue is part of the key, so it is kept once
                                    // rather than summed. For example, two lines of one invoice at
                                    // the same rate, with taxable 100 and 50 and CGST 9 and 4.5,
                                    // become one row with taxable 150 and CGST 13.5. Action and
                                    // Filing come from the group's first row, and the rows above
                                    // never set them.
                                    List<GSTR2Report> lstGST2 = LGST2_2A.GroupBy(x => new
                                    {
                                        x.VType,
                                        x.VName,
                                        x.CFS,
                                        x.CFS3B,
                                        x.ReturnPeriod,
                                        x.InvNo,
                                        x.InvDate,
                                        x.InvValue,
                                        x.GSTIN,
                                        x.Document,

                                        x.Rate
                                    }).Select(y => new GSTR2Report
                                    {
                                        VType = y.Key.VType,
                                        VName = y.Key.VName,
                                        CFS = y.Key.CFS,
                                        CFS3B = y.Key.CFS3B,
                                        ReturnPeriod = y.Key.ReturnPeriod,
                                        InvNo = y.Key.InvNo,
                                        InvDate = y.Key.InvDate,
                                        GSTIN = y.Key.GSTIN,
                                        InvValue = y.Key.InvValue,
                                        TaxableValue = y.Sum(z => z.TaxableValue),
                                        CGST = y.Sum(z => z.CGST),
                                        SGST = y.Sum(z => z.SGST),
                                        IGST = y.Sum(z => z.IGST),
                                        Cess = y.Sum(z => z.Cess),
                                        Rate = Convert.ToDecimal(y.Key.Rate),
                                        BusinessType = "B2B",
                                        Document = y.Key.Document,
                                        Action = y.FirstOrDefault().Action,
                                        Filing = y.FirstOrDefault().Filing
                                    }).ToList();

                                    // Copies the grouped rows into lstG2B2B, which FillGSTR2Data
                                    // receives. Fields outside the group key and sums, such as
                                    // pos, rchrg, elg, chksum and Flag, are not carried into these
                                    // rows.
                                    lstG2B2B = lstGST2.Select(x => new GSTR2Report
                                    {
                                        VType = x.VType,
                                        VName = x.VName,
                                        CFS = x.CFS,
                                        CFS3B = x.CFS3B,
                                        ReturnPeriod = x.ReturnPeriod,
                                        InvNo = x.InvNo,
                                        InvDate = x.InvDate,
                                        GSTIN = x.GSTIN,
                                        InvValue = Convert.ToDecimal(x.InvValue),
                                        TaxableValue = Convert.ToDecimal(x.TaxableValue),
                                        CGST = Convert.ToDecimal(x.CGST),
                                        SGST = Convert.ToDecimal(x.SGST),
                                        IGST = Convert.ToDecimal(x.IGST),
                                        Cess = Convert.ToDecimal(x.Cess),
                                        Rate = Convert.ToDecimal(x.Rate),
                                        BusinessType = x.BusinessType,
                                        Document = x.Document,
                                        Action = x.Action,
                                        Filing = x.Filing
                                    }).ToList();
                                }
                                if (sFltRetType == "" || sFltRetType == "CDN")
                                {
                                    // For notes, InvNo and InvDate hold the note number and date,
                                    // and inum and idt hold the original invoice's number and
                                    // date. Document holds the note type.
                                    List<GSTR2Report> LGST2CDNR_2A = lstCDNRinvoices.Select(x => new GSTR2Report
                                    {
                                        VType = x.VType,
                                        VName = "",
                                        CFS = x.cfs,
                                        CFS3B = x.cfs3b,
                                        ReturnPeriod = x.retperiod,
                                        chksum = x.chksum,
                                        Flag = x.flag,
                                        InvNo = x.nt_num,
                                        InvDate = x.nt_dt,
                                        inum = x.inum,
                                        idt = x.idt,
                                        GSTIN = x.ctin,
                                        InvValue = Convert.ToDecimal(x.val),
                                        TaxableValue = Convert.ToDecimal(x.txval),
                                        CGST = Convert.ToDecimal(x.camt),
                                        SGST = Convert.ToDecimal(x.samt),
                                        IGST = Convert.ToDecimal(x.iamt),
                                        Cess = Convert.ToDecimal(x.csamt),
                                        Rate = Convert.ToDecimal(x.rt),
                                        BusinessType = "CDN",
                                        Document = x.ntty,
                                        elg = x.elg
                                    }).ToList();

                                    // Ungrouped CDN rows are appended to the same lstDVGST as the
                                    // B2B rows.
                                    lstDVGST = lstDVGST.Concat(LGST2CDNR_2A).ToList();

                                    // Same grouping as for B2B, with CustomerVendor added to the
                                    // key. The rows above never set CustomerVendor, so it does not
                                    // split groups. The original invoice number and date are not
                                    // carried into the grouped rows.
                                    List<GSTR2Report> lstGST2CDNR = LGST2CDNR_2A.GroupBy(x => new
                                    {
                                        x.VType,
                                        x.VName,
                                        x.CFS,
                                        x.CFS3B,
                                        x.ReturnPeriod,
                                        x.InvNo,
                                        x.InvDate,
                                        x.InvValue,
                                        x.CustomerVendor,
                                        x.GSTIN,
                                        x.Document,
                                        x.Rate
                                    }).Select(y => new GSTR2Report
                                    {
                                        VType = y.Key.VType,
                                        VName = y.Key.VName,
                                        CFS = y.Key.CFS,
                                        CFS3B = y.Key.CFS3B,
                                        ReturnPeriod = y.Key.ReturnPeriod,
                                        InvNo = y.Key.InvNo,
                                        InvDate = y.Key.InvDate,
                                        GSTIN = y.Key.GSTIN,
                                        CustomerVendor = y.Key.CustomerVendor,
                                        InvValue = y.Key.InvValue,
                                        TaxableValue = y.Sum(z => z.TaxableValue),
                                        CGST = y.Sum(z => z.CGST),
                                        SGST = y.Sum(z => z.SGST),
                                        IGST = y.Sum(z => z.IGST),
                                        Cess = y.Sum(z => z.Cess),
                                        Rate = Convert.ToDecimal(y.Key.Rate),
                                        BusinessType = "CDN",
                                        Document = y.Key.Document
                                    }).ToList();

                                    // Copies the grouped notes into lstG2CDNR for FillGSTR2Data.
                                    lstG2CDNR = lstGST2CDNR.Select(x => new GSTR2Report
                                    {
                                        VType = x.VType,
                                        VName = x.VName,
                                        CFS = x.CFS,
                                        CFS3B = x.CFS3B,
                                        ReturnPeriod = x.ReturnPeriod,
                                        InvNo = x.InvNo,
                                        InvDate = x.InvDate,
                                        GSTIN = x.GSTIN,
                                        CustomerVendor = x.CustomerVendor,
                                        InvValue = Convert.ToDecimal(x.InvValue),
                                        TaxableValue = Convert.ToDecimal(x.TaxableValue),
                                        CGST = Convert.ToDecimal(x.CGST),
                                        SGST = Convert.ToDecimal(x.SGST),
                                        IGST = Convert.ToDecimal(x.IGST),
                                        Cess = Convert.ToDecimal(x.Cess),
                                        Rate = Convert.ToDecimal(x.Rate),
                                        BusinessType = x.BusinessType,
                                        Document = x.Document
                                    }).ToList();
                                }
                                // Shows the wait cursor while the where clause is built and the
                                // grid is filled. It is restored when the using block disposes.
                                using (new OverrideCursor(Cursors.Wait))
                                {
                                    sWhr = string.Empty;
                                    int iTaxMgtMonth = 0;
                                    int iTaxMgtYear = 0;

                                    if (chkForPeriod.IsChecked == true)
                                    {
                                        // When this setting is on, iTaxMgtMonth is set to 1 if the
                                        // From date is in February 2018 or later, and iTaxMgtYear
                                        // if it is in April 2021 or later.
                                        if (BL_General.bCrDrbodyFlds == true)
                                        {
                                            if (fdtpFrom.SelectedDate >= new DateTime(2018, 2, 1))
                                            {
                                                iTaxMgtMonth = 1;
                                            }

                                            if (fdtpFrom.SelectedDate >= new DateTime(2021, 4, 1))
                                            {
                                                iTaxMgtYear = 1;
                                            }
                                        }

                                        // Range mode filters on the header table for the current
                                        // year id, with iDate between the From and To dates' Date
                                        // values. The same clause is kept in sForPeriodSEDates.
                                        sWhr = " tCore_Header_" + GetiYearID.iYearID.ToString() + ".iDate between " + fdtpFrom.Date.ToString() + " and " + fdtpTo.Date.ToString();
                                        sForPeriodSEDates = sWhr;
                                    }
                                    else
                                    {

                                        // Month mode gets both the date clause and the two
                                        // tax-management flags from GetSEDatesQry, using the combo
                                        // text with its spaces removed.
                                        sWhr = objBLG1.GetSEDatesQry(cmbMonths.Text.Replace(" ", ""), ref iTaxMgtMonth, ref iTaxMgtYear);

                                    }

                                    // Fills the grid from the grouped B2B and CDN lists, the where
                                    // clause and the two flags.
                                    bool btabbtob = FillGSTR2Data(lstG2B2B, lstG2CDNR, sWhr, iTaxMgtMonth, iTaxMgtYear);
                                }
                            }
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with a timestamp, to FocusGSPAPI.log. The
                // user sees nothing.
                FConvert.LogFile("FocusGSPAPI.log", DateTime.Now.ToString() + " [grdMainGSTR1] BgGSTAPI_DoWork : " + ex.Message);
            }
        }
    }
}
