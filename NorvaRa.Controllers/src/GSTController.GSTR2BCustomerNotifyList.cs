/*
 * Groups GSTR-2B report rows into one notification entry per counterparty, keyed by GSTIN and
 * email. The method walks the grid rows in order. The first time an email and GSTIN pair appears
 * on a row with an invoice number, it pulls every matching row from the second list and copies
 * them. It wraps those copies under the given tab id, together with the customer name, email and
 * GSTIN. Entries come out in the order their pairs first appear in the grid.
 */
using ClosedXML.Excel;
using DotNet.Highcharts;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json;
using PagedList;
using QRCoder;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Path = System.IO.Path;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        
        #region [ GSTR2B Backup H_Logic ]

        #region [GetCustomerWiseData]
        /// <summary>
        /// GridData decides which pairs get an entry, in what order, and whose customer name is
        /// used; _G2Data supplies the rows listed under each pair; iTabId is stamped on the single
        /// tab block of every entry. An empty GridData gives an empty list.
        /// </summary>
        private List<GSTR2BNotify> GetCustomerWiseData(int iTabId, List<GSTR2Report> GridData, List<GSTR2Report> _G2Data)
        {
            List<GSTR2BNotify> _GSTR2BNotify = new List<GSTR2BNotify>();
            for (int i = 0; i < GridData.Count; i++)
            {
                List<GSTR2Report> _GSTR2Report = new List<GSTR2Report>();
                string sInvNo = Convert.ToString(GridData[i].InvNo);
                string sGSTN = Convert.ToString(GridData[i].GSTIN);
                // A null or whitespace email becomes "", so all such rows of one GSTIN share the
                // key "" in both the duplicate check and the lookup below.
                string CustomerVendorEMail = Convert.ToString(string.IsNullOrWhiteSpace(GridData[i].CustomerVendorEMail) ? "" : GridData[i].CustomerVendorEMail);
                string sCutomer = Convert.ToString(string.IsNullOrWhiteSpace(GridData[i].CustomerVendor) ? "" : GridData[i].CustomerVendor);
                // Rows without an invoice number are skipped entirely: they neither create an
                // entry nor supply a customer name.
                if (!string.IsNullOrWhiteSpace(sInvNo))
                {
                    // Only the first grid row per pair builds an entry; for example, rows (X, m),
                    // (X, m), (Y, m) yield two entries, (X, m) and (Y, m).
                    if (_GSTR2BNotify.Where(x => x.sEmail == CustomerVendorEMail && x.sGSTIN == sGSTN).Count() <= 0)
                    {
                        // Matching is against _G2Data, not GridData, so an entry can list rows
                        // that never appear in the grid.
                        var _G3Data = _G2Data.Where(x => x.GSTIN == sGSTN && x.CustomerVendorEMail == CustomerVendorEMail).ToList();
                        if (_G3Data != null)
                        {
                            // With no matching rows nothing is added or remembered, so a later
                            // grid row with the same pair repeats this lookup.
                            if (_G3Data.Count() > 0)
                            {
                                for (int j = 0; j < _G3Data.Count(); j++)
                                {
                                    // Each row is copied into a new object, and sReferenceType
                                    // carries the normalized email rather than any value from the
                                    // source row.
                                    _GSTR2Report.Add(new GSTR2Report()
                                    {
                                        VType = _G3Data[j].VType,
                                        VName = _G3Data[j].VName,
                                        InvNo = _G3Data[j].InvNo,
                                        InvDate = _G3Data[j].InvDate,
                                        BillNo = _G3Data[j].BillNo,
                                        BillDate = _G3Data[j].BillDate,
                                        GSTIN = _G3Data[j].GSTIN,
                                        CustomerVendor = _G3Data[j].CustomerVendor,
                                        BusinessType = _G3Data[j].BusinessType,
                                        InvValue = Convert.ToDecimal(_G3Data[j].InvValue),
                                        TaxableValue = Convert.ToDecimal(_G3Data[j].TaxableValue),
                                        CGST = Convert.ToDecimal(_G3Data[j].CGST),
                                        SGST = Convert.ToDecimal(_G3Data[j].SGST),
                                        IGST = Convert.ToDecimal(_G3Data[j].IGST),
                                        Cess = Convert.ToDecimal(_G3Data[j].Cess),
                                        Rate = Convert.ToDecimal(_G3Data[j].Rate),
                                        bBillDateColor = _G3Data[j].bBillDateColor,
                                        bBillNoColor = _G3Data[j].bBillNoColor,
                                        bCGSTColor = _G3Data[j].bCGSTColor,
                                        bSGSTColor = _G3Data[j].bSGSTColor,
                                        bIGSTColor = _G3Data[j].bIGSTColor,
                                        bCessColor = _G3Data[j].bCessColor,
                                        bInvValueColor = _G3Data[j].bInvValueColor,
                                        bTaxableColor = _G3Data[j].bTaxableColor,
                                        sReferenceType = CustomerVendorEMail
                                    });
                                }
                                // Every entry holds exactly one tab block, containing all the
                                // copied rows for the pair.
                                List<GSTR2BNotifyData> _G3BNotifyData = new List<GSTR2BNotifyData>();
                                GSTR2BNotifyData _GSTR2BNotifyData = new GSTR2BNotifyData();
                                _GSTR2BNotifyData.iTab = iTabId;
                                _GSTR2BNotifyData.Data = _GSTR2Report;
                                _G3BNotifyData.Add(_GSTR2BNotifyData);
                                GSTR2BNotify _GSTR2BNotify1 = new GSTR2BNotify();
                                // The name comes from the first grid row of the pair that had an
                                // invoice number; names on later rows for that pair are ignored.
                                _GSTR2BNotify1.sCustomer = sCutomer;
                                _GSTR2BNotify1.sEmail = CustomerVendorEMail;
                                _GSTR2BNotify1.sGSTIN = sGSTN;
                                _GSTR2BNotify1.TabData = _G3BNotifyData;
                                _GSTR2BNotify.Add(_GSTR2BNotify1);
                            }
                        }
                    }
                }
            }
            return _GSTR2BNotify;
        }
        #endregion [GetCustomerWiseData]
        #endregion [ GSTR2B Backup H_Logic ]
    }
}
