/*
 * Turns tabular GSTR4 return data (B2B and unregistered purchases, imports of services, advances
 * paid, advance adjustments, registered and unregistered credit/debit notes, plus a TXOS list)
 * into one GSTR4_Total object, validates it against the GSTR4 schema and returns the generated
 * JSON text. Each section loop groups rows by comparing each row's key with the previous row or
 * with the last group built, so rows of one party, invoice, note or place of supply must be
 * adjacent for them to end up together. Open item lists are attached to their parent when a key
 * changes and again on the last row. The return period, the error text and the schema log path
 * come back through ref parameters.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Data;
using TelsaRix.Schema;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using MasterEnt = Focus.Masters.DataStructs;
using GSTNAPI = Focus.GSTN.API;
using Focus.GSTN.API;
using Focus.Transactions.DataStructs;
using Focus.Masters.BL;
using Newtonsoft.Json;
using Transaction = System.Transactions.TransactionScope;
using System.Web;
using TelsaRix.Schema.Models.GSTR4;
using System.Web.Script.Serialization;
using Focus.Conn;
using System.Transactions;
#endregion

namespace DradeVel.BL
{
    public partial class BLGSTR4
    {
        #region Variables
        BussinessEntities objBE = new BussinessEntities();
        private BL_DateTime objBLDt = new BL_DateTime();
        private BL_Registry objBLReg = new BL_Registry();
        /// <summary>
        /// Used here only to turn the month and year text into the return period code.
        /// </summary>
        private BL_General objBLGen = new BL_General();
        private BLPreferences objBLPref = new BLPreferences();
        /// <summary>
        /// Read once when the instance is built, so this instance keeps the year id it saw at
        /// construction.
        /// </summary>
        private int iYearId = GetiYearID.iYearID;
        #endregion
        #region Upload GSTR4Data For ExcelToJSON
        /// <summary>
        /// Returns the validated JSON, or null after an exception. fp is filled first and stays set
        /// on every later path. strError ends up empty on success, holding a fixed message on
        /// schema failure, or holding the exception message. The DataTables are read by column
        /// name, and a missing column throws into the catch block.
        /// </summary>
        public string UploadGSTR4JsonData(GSTPreferences objPref, string sMonth, int iYear, int sPos, string sGSTIN, DataTable dsB2bData, DataTable dsB2bURData,
                                        DataTable dsIMPSData, DataTable dsCDNData, DataTable dsCDNUData, DataTable dsAPData, DataTable dsAPADJData,
                                        List<ExcelTXOS> lstExcelTXOS, ref string fp, ref string strError, ref string sSchemaLogPath)
        {
            try
            {
                #region  Folder Preparation

                // The period is derived from the month name and year joined by a single space, and
                // it is also written into the return object below.
                fp = objBLGen.GetRetPeriod(sMonth + " " + iYear.ToString());

                TelsaRix.Schema.Models.GSTR4.GSTR4_Total objGSTR4JSON = new TelsaRix.Schema.Models.GSTR4.GSTR4_Total();

                TelsaRix.Schema.SchemaValidator objVal = new TelsaRix.Schema.SchemaValidator();
                string sB2bJson = string.Empty;
                string sJsonValue = string.Empty;

                #endregion
                #region GSTR4 Data
                objGSTR4JSON.gstin = sGSTIN;
                objGSTR4JSON.fp = fp;

                #region B2B Table Json
                // Builds the three-level party, invoice and item tree. For example, rows with
                // (ctin, inum) values (A,1), (A,1), (A,2), (B,3) give party A with invoice 1
                // holding items 1 and 2 and invoice 2 holding item 1, then party B with invoice 3
                // holding item 1.
                if (dsB2bData.Rows.Count > 0)
                {
                    List<Itm> lstitm = new List<Itm>();
                    ItmDet objItmDel = new ItmDet();
                    List<B2B> lstB2B = new List<B2B>();
                    List<B2bInv> lstInv = new List<B2bInv>();

                    lstitm = new List<Itm>();
                    objItmDel = new ItmDet();

                    string sCtin = string.Empty;
                    string sPrevCtin = string.Empty;
                    string sInum = string.Empty;
                    string sLastInum = string.Empty;
                    int itemno = 0;
                    for (int i = 0; i < dsB2bData.Rows.Count; i++)
                    {
                        DataRow dr = dsB2bData.Rows[i];
                        sCtin = Convert.ToString(dr["ctin"]);
                        // The party change is judged against the previous raw row's ctin, not
                        // against the last party added.
                        if (i > 0) sPrevCtin = Convert.ToString(dsB2bData.Rows[i - 1]["ctin"]);
                        if (i == 0 || sCtin != sPrevCtin)
                        {
                            // The list is empty only on the first row, so there is no earlier
                            // party to close yet.
                            if (lstB2B.Count == 0)
                            {
                                lstB2B.Add(new B2B() { ctin = Convert.ToString(dr["ctin"]), inv = new List<B2bInv>() });
                            }
                            else
                            {
                                //Condition to chock the entries in B2B Table
                                lstInv[lstInv.Count - 1].itms = lstitm;
                                // Closes the previous party before the new one starts: its last
                                // invoice gets the pending items and the party gets the invoice
                                // list. The lists are then replaced with new ones, so the closed
                                // party keeps its own references.
                                lstB2B[lstB2B.Count - 1].inv = lstInv;
                                lstB2B.Add(new B2B() { ctin = Convert.ToString(dr["ctin"]), inv = new List<B2bInv>() });
                                lstInv = new List<B2bInv>();
                                lstitm = new List<Itm>();
                                objItmDel = new ItmDet();
                            }
                        }

                        sInum = Convert.ToString(dr["inum"]);
                        // After a party change lstInv is new and empty, so the comparison uses an
                        // empty string and a new invoice is started for the new party.
                        if (lstInv.Count > 0) sLastInum = lstInv[lstInv.Count - 1].inum; else sLastInum = "";
                        if (i == 0 || sInum != sLastInum)
                        {
                            itemno = 0;
                            // Attaches the finished item list to the invoice that is ending,
                            // before the list is replaced for the new invoice.
                            if (i > 0 && lstInv.Count > 0) lstInv[lstInv.Count - 1].itms = lstitm;
                            lstitm = new List<Itm>();
                            //Condition to chock the entries in lstInv 
                            lstInv.Add(new B2bInv() { flag = Convert.ToString(dr["flag"]), inum = Convert.ToString(dr["inum"]), idt = Convert.ToString(dr["idt"]), val = Convert.ToDecimal(string.Format("{0:F2}", dr["val"])), pos = Convert.ToString(dr["pos"]), rchrg = Convert.ToString(dr["rchrg"]), inv_typ = Convert.ToString(dr["inv_typ"]), sply_ty = Convert.ToString(dr["sply_ty"]), itms = new List<Itm>() });
                        }

                        // Condition to chock the entries in lstitm
                        itemno++;
                        // Item numbers restart at 1 for each invoice. Each amount is formatted
                        // with two decimals and parsed back, so 1234.567 becomes 1234.57. A DBNull
                        // cell formats to an empty string, which Convert.ToDecimal rejects, and
                        // that sends control to the catch block.
                        lstitm.Add(new Itm() { num = itemno, itm_det = new ItmDet() { rt = Convert.ToDecimal(string.Format("{0:F2}", dr["RT"])), txval = Convert.ToDecimal(string.Format("{0:F2}", dr["txval"])), iamt = Convert.ToDecimal(string.Format("{0:F2}", dr["iamt"])), camt = Convert.ToDecimal(string.Format("{0:F2}", dr["camt"])), samt = Convert.ToDecimal(string.Format("{0:F2}", dr["samt"])), csamt = Convert.ToDecimal(string.Format("{0:F2}", dr["csamt"])) } });

                        // No later key change exists to close the final groups, so the last row
                        // attaches the pending items and invoices itself.
                        if (i == dsB2bData.Rows.Count - 1)
                        {
                            lstInv[lstInv.Count - 1].itms = lstitm;
                            lstB2B[lstB2B.Count - 1].inv = lstInv;
                        }
                    }

                    objGSTR4JSON.b2b = lstB2B;
                }
                #endregion

                #region B2BUR Table Json
                // Unregistered purchases have no party level. Consecutive rows are grouped only by
                // invoice number against the last invoice added, and items are numbered from 1
                // within each invoice.
                if (dsB2bURData.Rows.Count > 0)
                {
                    List<B2BUR> lstB2BURItm = new List<B2BUR>();
                    List<B2BURInv> lstB2BURInv = new List<B2BURInv>();
                    List<B2BURItm> lstB2BURkk = new List<B2BURItm>();

                    string sInum = string.Empty;
                    string sInum1 = string.Empty;
                    string sCurInum = string.Empty;
                    string sLastInum = string.Empty;
                    int itemno = 0;
                    for (int i = 0; i < dsB2bURData.Rows.Count; i++)
                    {
                        DataRow dr = dsB2bURData.Rows[i];

                        sCurInum = Convert.ToString(dr["inum"]);
                        // When i is greater than 0 the invoice list already holds at least one
                        // entry, because the first row always adds one.
                        if (i > 0) sLastInum = lstB2BURInv[lstB2BURInv.Count - 1].inum; else sLastInum = "";
                        if (i == 0 || sCurInum != sLastInum)
                        {
                            itemno = 0;
                            if (i > 0 && lstB2BURInv.Count > 0) lstB2BURInv[lstB2BURInv.Count - 1].itms = lstB2BURkk;
                            lstB2BURkk = new List<B2BURItm>();
                            lstB2BURInv.Add(new B2BURInv() { flag = Convert.ToString(dr["flag"]), inum = Convert.ToString(dr["inum"]), idt = Convert.ToString(dr["idt"]), val = Convert.ToDecimal(string.Format("{0:F2}", dr["val"])), pos = Convert.ToString(dr["pos"]), sply_ty = Convert.ToString(dr["sply_ty"]), itms = new List<B2BURItm>() });
                        }
                        itemno++;
                        lstB2BURkk.Add(new B2BURItm() { num = itemno, itm_det = new B2BURItmDet() { rt = Convert.ToDecimal(string.Format("{0:F2}", dr["rt"])), txval = Convert.ToDecimal(string.Format("{0:F2}", dr["txval"])), iamt = Convert.ToDecimal(string.Format("{0:F2}", dr["iamt"])), camt = Convert.ToDecimal(string.Format("{0:F2}", dr["camt"])), samt = Convert.ToDecimal(string.Format("{0:F2}", dr["samt"])), csamt = Convert.ToDecimal(string.Format("{0:F2}", dr["csamt"])) } });

                        if (i == dsB2bURData.Rows.Count - 1)
                        {
                            lstB2BURInv[lstB2BURInv.Count - 1].itms = lstB2BURkk;
                        }
                    }

                    // The section is assigned as a flat invoice list, not wrapped in a party
                    // object.
                    objGSTR4JSON.b2bur = lstB2BURInv;
                }
                #endregion

                #region IMPS Table Json
                // Same invoice grouping as the unregistered section, but each item carries only
                // the rate, taxable value, integrated tax and cess.
                if (dsIMPSData.Rows.Count > 0)
                {
                    List<Importsofservices> lstImpServ = new List<Importsofservices>();
                    List<ImpSItm> lstCDNItm = new List<ImpSItm>();
                    List<ImpItm> lstCDNkk = new List<ImpItm>();

                    string inum = string.Empty;
                    string inum1 = string.Empty;
                    string inum2 = string.Empty;
                    string sLastInum = string.Empty;
                    int itemno = 0;
                    for (int i = 0; i < dsIMPSData.Rows.Count; i++)
                    {
                        DataRow dr = dsIMPSData.Rows[i];

                        inum = Convert.ToString(dr["inum"]);
                        if (i > 0) sLastInum = lstImpServ[lstImpServ.Count - 1].inum; else sLastInum = "";
                        if (i == 0 || inum != sLastInum)
                        {
                            itemno = 0;
                            // Hands the completed items to the invoice being closed. The list
                            // variable is then pointed at a new list so the closed invoice keeps
                            // its own.
                            if (i > 0 && lstImpServ.Count > 0) lstImpServ[lstImpServ.Count - 1].itms = lstCDNkk;
                            lstCDNkk = new List<ImpItm>();
                            lstImpServ.Add(new Importsofservices() { flag = Convert.ToString(dr["flag"]), inum = Convert.ToString(dr["inum"]), idt = Convert.ToString(dr["idt"]), val = Convert.ToDecimal(string.Format("{0:F2}", dr["val"])), pos = Convert.ToString(dr["pos"]), sply_ty = Convert.ToString(dr["sply_ty"]), itms = new List<ImpItm>() });
                        }
                        itemno++;
                        lstCDNkk.Add(new ImpItm() { num = itemno, itm_det = new ImpSItm() { rt = Convert.ToDecimal(string.Format("{0:F2}", dr["rt"])), txval = Convert.ToDecimal(string.Format("{0:F2}", dr["txval"])), iamt = Convert.ToDecimal(string.Format("{0:F2}", dr["iamt"])), csamt = Convert.ToDecimal(string.Format("{0:F2}", dr["csamt"])) } });

                        if (i == dsIMPSData.Rows.Count - 1)
                        {
                            lstImpServ[lstImpServ.Count - 1].itms = lstCDNkk;
                        }
                    }

                    objGSTR4JSON.imp_s = lstImpServ;
                }
                #endregion

                #region AT Table Json
                // Advance rows are grouped by place of supply into flat rate lines with no item
                // number. Rows whose pos is blank are skipped entirely.
                if (dsAPData.Rows.Count > 0)
                {
                    List<AT> lstat = new List<AT>();
                    List<ATmDet> lstatdet = new List<ATmDet>();
                    string sCurPos = string.Empty;
                    string sPrevPos = string.Empty;
                    int itemno = 0;
                    for (int i = 0; i < dsAPData.Rows.Count; i++)
                    {
                        DataRow dr = dsAPData.Rows[i];
                        sCurPos = Convert.ToString(dr["pos"]);

                        if (string.IsNullOrWhiteSpace(sCurPos))
                            continue;

                        // The comparison uses the raw previous row, even if that row was skipped.
                        // So pos values "07", "", "07" produce two separate "07" groups, because
                        // the third row sees "" as its predecessor.
                        if (i > 0) sPrevPos = Convert.ToString(dsAPData.Rows[i - 1]["pos"]); else sPrevPos = "";
                        if (i == 0 || sCurPos != sPrevPos)
                        {
                            itemno = 0;
                            if (lstat.Count == 0)
                            {
                                lstat.Add(new AT() { flag = Convert.ToString(dr["flag"]), pos = Convert.ToString(dr["pos"]), sply_ty = Convert.ToString(dr["sply_ty"]), itms = new List<ATmDet>() });
                            }
                            else
                            {
                                // Gives the closing group its collected lines before a new group
                                // and a new line list are created.
                                lstat[lstat.Count - 1].itms = lstatdet;
                                lstat.Add(new AT() { flag = Convert.ToString(dr["flag"]), pos = Convert.ToString(dr["pos"]), sply_ty = Convert.ToString(dr["sply_ty"]), itms = new List<ATmDet>() });
                                lstatdet = new List<ATmDet>();
                            }
                        }

                        itemno++;
                        lstatdet.Add(new ATmDet() { rt = Convert.ToDecimal(string.Format("{0:F2}", dr["rt"])), ad_amt = Convert.ToDecimal(string.Format("{0:F2}", dr["ad_amt"])), camt = Convert.ToDecimal(string.Format("{0:F2}", dr["camt"])), samt = Convert.ToDecimal(string.Format("{0:F2}", dr["samt"])), iamt = Convert.ToDecimal(string.Format("{0:F2}", dr["iamt"])), csamt = Convert.ToDecimal(string.Format("{0:F2}", dr["csamt"])) });

                        // If the final row is blank it is skipped by the continue above, so this
                        // branch may not run.
                        if (i == dsAPData.Rows.Count - 1)
                        {
                            lstat[lstat.Count - 1].itms = lstatdet;
                        }
                    }
                    // Repeats the closing step after the loop so the last group still gets its
                    // lines when trailing rows were skipped.
                    if (lstat.Count > 0) lstat[lstat.Count - 1].itms = lstatdet;

                    objGSTR4JSON.at = lstat;
                }
                #endregion

                #region TXPD Table Json
                // Advance adjustments use the same place-of-supply grouping as the advances
                // section, including the skipping of blank pos rows and the raw previous-row
                // comparison.
                if (dsAPADJData.Rows.Count > 0)
                {
                    List<txpd> lsttxpd = new List<txpd>();
                    List<TXPitms> lsttxpitem = new List<TXPitms>();
                    string sCurPos = string.Empty;
                    string sPrevPos = string.Empty;
                    int sitemno = 0;
                    for (int j = 0; j < dsAPADJData.Rows.Count; j++)
                    {
                        DataRow dr = dsAPADJData.Rows[j];
                        sCurPos = Convert.ToString(dr["pos"]);

                        if (string.IsNullOrWhiteSpace(sCurPos))
                            continue;

                        if (j > 0) sPrevPos = Convert.ToString(dsAPADJData.Rows[j - 1]["pos"]); else sPrevPos = "";
                        if (j == 0 || sCurPos != sPrevPos)
                        {
                            sitemno = 0;
                            if (lsttxpd.Count == 0)
                            {
                                lsttxpd.Add(new txpd() { flag = Convert.ToString(dr["flag"]), pos = Convert.ToString(dr["pos"]), sply_ty = Convert.ToString(dr["sply_ty"]), itms = new List<TXPitms>() });
                            }
                            else
                            {
                                lsttxpd[lsttxpd.Count - 1].itms = lsttxpitem;
                                lsttxpd.Add(new txpd() { flag = Convert.ToString(dr["flag"]), pos = Convert.ToString(dr["pos"]), sply_ty = Convert.ToString(dr["sply_ty"]), itms = new List<TXPitms>() });
                                lsttxpitem = new List<TXPitms>();
                            }
                        }

                        sitemno++;
                        lsttxpitem.Add(new TXPitms() { rt = Convert.ToDecimal(string.Format("{0:F2}", dr["rt"])), ad_amt = Convert.ToDecimal(string.Format("{0:F2}", dr["ad_amt"])), camt = Convert.ToDecimal(string.Format("{0:F2}", dr["camt"])), samt = Convert.ToDecimal(string.Format("{0:F2}", dr["samt"])), iamt = Convert.ToDecimal(string.Format("{0:F2}", dr["iamt"])), csamt = Convert.ToDecimal(string.Format("{0:F2}", dr["csamt"])) });

                        if (j == dsAPADJData.Rows.Count - 1)
                        {
                            lsttxpd[lsttxpd.Count - 1].itms = lsttxpitem;
                        }
                    }
                    // Closes the last group even when the final row was skipped for a blank pos.
                    if (lsttxpd.Count > 0) lsttxpd[lsttxpd.Count - 1].itms = lsttxpitem;

                    objGSTR4JSON.txpd = lsttxpd;
                }
                #endregion

                #region CDNR Table Json
                // Credit/debit notes to registered parties form a party, note and item tree. The
                // party is keyed on ctin and the note on the pair of note number and note type.
                if (dsCDNData.Rows.Count > 0)
                {
                    List<CDNR> lstsCDNR = new List<CDNR>();
                    List<CdnInv> lstCDNR = new List<CdnInv>();
                    List<CDNItm> lstCDNItm = new List<CDNItm>();

                    string ctin = string.Empty;
                    string sPrevCtin = string.Empty;
                    string sLastNtty = string.Empty;
                    string sCurNtNum = string.Empty;
                    string sCurNtty = string.Empty;
                    string sLastNtNum = string.Empty;
                    int itemno = 0;
                    for (int i = 0; i < dsCDNData.Rows.Count; i++)
                    {
                        DataRow dr = dsCDNData.Rows[i];

                        ctin = Convert.ToString(dr["ctin"]);
                        if (i > 0) sPrevCtin = Convert.ToString(dsCDNData.Rows[i - 1]["ctin"]);
                        if (i == 0 || ctin != sPrevCtin)
                        {
                            if (lstsCDNR.Count == 0)
                            {
                                lstsCDNR.Add(new CDNR() { ctin = Convert.ToString(dr["ctin"]), nt = new List<CdnInv>() });
                            }
                            else
                            {
                                // Finishes the previous party: its last note takes the pending
                                // items and the party takes the note list. Both lists are then
                                // replaced.
                                lstCDNR[lstCDNR.Count - 1].itms = lstCDNItm;
                                lstsCDNR[lstsCDNR.Count - 1].nt = lstCDNR;
                                lstsCDNR.Add(new CDNR() { ctin = Convert.ToString(dr["ctin"]), nt = new List<CdnInv>() });
                                lstCDNR = new List<CdnInv>();
                                lstCDNItm = new List<CDNItm>();
                            }
                        }

                        // Condition to chock the entries in lstinv
                        sCurNtNum = Convert.ToString(dr["nt_num"]);
                        sCurNtty = Convert.ToString(dr["ntty"]);
                        // After a party change the note list is empty, so blank keys are compared
                        // and a new note is always started.
                        if (lstCDNR.Count > 0)
                        {
                            sLastNtNum = lstCDNR[lstCDNR.Count - 1].nt_num;
                            sLastNtty = lstCDNR[lstCDNR.Count - 1].ntty;
                        }
                        else
                        {
                            sLastNtNum = "";
                            sLastNtty = "";
                        }
                        // A note continues only while both the number and the type match the last
                        // note. The same number with a different type starts a separate note.
                        if (i == 0 || sCurNtNum != sLastNtNum || sCurNtty != sLastNtty)
                        {
                            if (i > 0 && lstCDNR.Count > 0) lstCDNR[lstCDNR.Count - 1].itms = lstCDNItm;
                            lstCDNItm = new List<CDNItm>();
                            itemno = 0;
                            lstCDNR.Add(new CdnInv() { flag = Convert.ToString(dr["flag"]), ntty = Convert.ToString(dr["ntty"]), nt_num = Convert.ToString(dr["nt_num"]), nt_dt = Convert.ToString(dr["nt_dt"]), inum = Convert.ToString(dr["inum"]), idt = Convert.ToString(dr["idt"]), sply_ty = Convert.ToString(dr["sply_ty"]), val = Convert.ToDecimal(string.Format("{0:F2}", dr["val"])), rchrg = Convert.ToString(dr["rchrg"]), itms = new List<CDNItm>() });
                        }

                        // Item numbers are written as itemno + 1 and then incremented, which gives
                        // 1, 2, 3 within each note, the same as the other sections.
                        lstCDNItm.Add(new CDNItm() { num = itemno + 1, itm_det = new CDNItmDet() { rt = Convert.ToDecimal(string.Format("{0:F2}", dr["rt"])), txval = Convert.ToDecimal(string.Format("{0:F2}", dr["txval"])), iamt = Convert.ToDecimal(string.Format("{0:F2}", dr["iamt"])), camt = Convert.ToDecimal(string.Format("{0:F2}", dr["camt"])), samt = Convert.ToDecimal(string.Format("{0:F2}", dr["samt"])), csamt = Convert.ToDecimal(string.Format("{0:F2}", dr["csamt"])) } });
                        itemno++;

                        // The last row closes both the pending note and the pending party.
                        if (i == dsCDNData.Rows.Count - 1)
                        {
                            lstCDNR[lstCDNR.Count - 1].itms = lstCDNItm;
                            lstsCDNR[lstsCDNR.Count - 1].nt = lstCDNR;
                        }
                    }

                    objGSTR4JSON.cdnr = lstsCDNR;
                }
                #endregion

                #region CDNUR Table Json
                // Notes to unregistered parties are a flat list keyed on note number and type
                // together, and each one also carries the typ column.
                if (dsCDNUData.Rows.Count > 0)
                {
                    List<CDNUR> lstCDNURItm = new List<CDNUR>();
                    List<CDNURItm> lstCDNURkk = new List<CDNURItm>();

                    string sCurNtty = string.Empty;
                    string sLastNtty = string.Empty;
                    string ntinv = string.Empty;
                    string ntinv2 = string.Empty;
                    string sCurNtNum = string.Empty;
                    string sLastNtNum = string.Empty;
                    int itemno = 0;
                    for (int i = 0; i < dsCDNUData.Rows.Count; i++)
                    {
                        DataRow dr = dsCDNUData.Rows[i];

                        sCurNtNum = Convert.ToString(dr["nt_num"]);
                        sCurNtty = Convert.ToString(dr["ntty"]);
                        if (i > 0)
                        {
                            // After the first row the list always holds a note, so the last entry
                            // can be read without a count check.
                            sLastNtNum = lstCDNURItm[lstCDNURItm.Count - 1].nt_num;
                            sLastNtty = lstCDNURItm[lstCDNURItm.Count - 1].ntty;
                        }
                        else
                        {
                            sLastNtNum = "";
                            sLastNtty = "";
                        }
                        if (i == 0 || sCurNtNum != sLastNtNum || sCurNtty != sLastNtty)
                        {
                            itemno = 0;
                            if (i > 0 && lstCDNURItm.Count > 0) lstCDNURItm[lstCDNURItm.Count - 1].itms = lstCDNURkk;
                            lstCDNURkk = new List<CDNURItm>();
                            lstCDNURItm.Add(new CDNUR() { flag = Convert.ToString(dr["flag"]), typ = Convert.ToString(dr["typ"]), ntty = Convert.ToString(dr["ntty"]), nt_num = Convert.ToString(dr["nt_num"]), nt_dt = Convert.ToString(dr["nt_dt"]), inum = Convert.ToString(dr["inum"]), idt = Convert.ToString(dr["idt"]), sply_ty = Convert.ToString(dr["sply_ty"]), val = Convert.ToDecimal(string.Format("{0:F2}", dr["val"])), itms = new List<CDNURItm>() });
                        }
                        lstCDNURkk.Add(new CDNURItm() { num = itemno + 1, itm_det = new CDNURItmDet() { rt = Convert.ToDecimal(string.Format("{0:F2}", dr["rt"])), txval = Convert.ToDecimal(string.Format("{0:F2}", dr["txval"])), iamt = Convert.ToDecimal(string.Format("{0:F2}", dr["iamt"])), camt = Convert.ToDecimal(string.Format("{0:F2}", dr["camt"])), samt = Convert.ToDecimal(string.Format("{0:F2}", dr["samt"])), csamt = Convert.ToDecimal(string.Format("{0:F2}", dr["csamt"])) } });
                        itemno++;

                        if (i == dsCDNUData.Rows.Count - 1)
                        {
                            lstCDNURItm[lstCDNURItm.Count - 1].itms = lstCDNURkk;
                        }
                    }

                    // Assigned directly as the list of notes with their items.
                    objGSTR4JSON.cdnur = lstCDNURItm;
                }
                #endregion

                #region TXOS Table Json
                // Turnover rows become rate lines under a single TXOS block whose flag is fixed to
                // "A". Null entries are skipped.
                if (lstExcelTXOS.Count > 0)
                {
                    TXOS_Data objTxos = new TXOS_Data();
                    List<TelsaRix.Schema.Models.GSTR4.txos> lstTxos = new List<TelsaRix.Schema.Models.GSTR4.txos>();

                    foreach (ExcelTXOS ex in lstExcelTXOS)
                    {
                        ExcelTXOS txex = (ExcelTXOS)ex;
                        if (txex != null)
                        {
                            // A Row value of 3 is replaced by 5 before Row is used as the rate and
                            // in the tax computation below.
                            if (txex.Row == 3) txex.Row = 5;
                            // Computes turnover times Row divided by 100 and halved. For a
                            // turnover of 100000 at Row 1 this gives 500, and the same figure is
                            // stored as both camt and samt.
                            double txamt = txex.Turnover * txex.Row / 200;
                            lstTxos.Add(new TelsaRix.Schema.Models.GSTR4.txos { rt = Convert.ToDecimal(string.Format("{0:F2}", txex.Row)), trnovr = Convert.ToDecimal(string.Format("{0:F2}", txex.Turnover)), camt = Convert.ToDecimal(string.Format("{0:F2}", txamt)), samt = Convert.ToDecimal(string.Format("{0:F2}", txamt)) });
                        }
                    }
                    objTxos.flag = "A";
                    objTxos.itms = lstTxos;
                    objGSTR4JSON.txos = objTxos;
                }
                #endregion
                // Cleared so that only the validator's output, or the fixed message below, is seen
                // after the call.
                strError = string.Empty;

                // The validator returns the serialized JSON, a pass/fail result and a log file
                // path, and may write details into strError.
                TelsaRix.Schema.SchemaResponse objSValResponse = objVal.ValidateGSTR4Schema(objGSTR4JSON,ref strError); ;

                // The JSON is kept and returned even when validation fails, so callers must check
                // strError rather than the return value to detect failure.
                sJsonValue = objSValResponse.json;
                if (objSValResponse.result == false)
                {
                    // HttpRuntime.AppDomainAppId is set only when running in an ASP.NET-hosted
                    // application domain, so the log path is passed back only in that case.
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        sSchemaLogPath = objSValResponse.logfilepath;
                    }

                    if (!string.IsNullOrEmpty(strError))
                    {
                        // The validator's detailed text is written to the log file before it is
                        // replaced by the generic message for the caller.
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [UploadGSTR4JsonData] ValidateGSTR4Schema Error : " + strError);
                    }
                    strError = "GSTR4 schema validation failed.Clear the log to generate JSON.";
                }
                #endregion
                return sJsonValue;
            }
            catch (Exception ex)
            {
                // Any exception, including a format failure on a cell, is logged and reported
                // through strError, and the method returns null instead of JSON.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR4] UploadGSTR4JsonData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        #endregion
    }
}
