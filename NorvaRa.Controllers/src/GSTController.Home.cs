/*
 * Handles the GST module's Home GET request. It resolves the caller's session id into a company
 * and login, then runs setup for that company: it rewrites stored external-module and menu paths
 * against the current host, restores missing triggers, reindexes the database and reloads master
 * data from excel files. TypeId then picks the screen. Most branches need saved GST preferences
 * and redirect to another GST action when their checks pass; otherwise they set a ViewBag message
 * and render Home. Session and static members carry the edition flag, session id, company id and
 * year id to later code.
 */
#region NameSpaces References
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web.Mvc;
#endregion

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// LiteVersion has no default, so the request must supply it. SessionId defaults to empty,
        /// which takes the no-session path and skips all company setup.
        /// </summary>
        [HttpGet]
        public ActionResult Home(int? MenuType, int? TypeId, int? MenuId, bool LiteVersion, string SessionId = "")
        {
            // This is a static member of GSTDBCreation, so the value is shared by every request in
            // the process, not only this user's; the session copy below is the per-user one.
            DradeVel.BL.GSTDBCreation.bLyte_Version = LiteVersion;
           
            // Within this request, the instance field chooses between GSTR4Online and GSTR4Offline
            // and gates the 115 and 112 branches; the Session copy keeps the flag for later
            // requests.
            bValreNix_Version = LiteVersion;
            Session["bValreNix_Version"] = bValreNix_Version;
            // objDradeVel is used below for trigger insertion, the second reindex and the version
            // update; objBl_Registry runs the path-rewrite UPDATE statements.
            ClsDradeVel objDradeVel = new ClsDradeVel();
            BL_Registry objBl_Registry = new BL_Registry();

            // Only the empty string is rejected here, so a whitespace-only id passes and is looked
            // up like any other.
            if (SessionId != "")
            {
                // A company id of 0 means the session did not resolve, and control goes to the
                // else branch that sets SessionIsEmpty. The login id is forwarded only by the 102
                // and 114 redirects.
                int CompId = objBlWGen.GetCompanyId(SessionId);
                int CurrentLoginId = objBlWGen.GetLoginId(SessionId);
                if (CompId != 0)
                {
                    // Stored before any setup runs, so later code that reads these session keys
                    // sees this company.
                    Session["sSessionId"] = SessionId;
                    Session["CompanyId"] = CompId;
                    // The company's year: the suffix of the GST module's year tables.
                    GetiYearID.iYearID = FConvert.GetYearId(CompId);
                    FConvert.LogFile("NorroDexUI.log", DateTime.Now.ToString() + " [Controller] CompanyId : " + CompId);
                    objBlWGen.SaveSectionDetails(CompId);

                    #region Update external module and menu paths

                    // A blank host name skips both rewrite loops entirely, but
                    // InsertTriggerIfAnyMissed below still receives the value as it is.
                    string GetValueUpdateHostName = GetValueofGSTHostName();

                    if (!string.IsNullOrWhiteSpace(GetValueUpdateHostName))
                    {
                        // Each item's Id becomes the iModuleId in the WHERE clause, and its Name
                        // is the stored sModuleName that is tested and rewritten.
                        List<IDNameTag> getExtlmodule = objBlWGen.GetExternalmoduleList();
                        for (int i = 0; i < getExtlmodule.Count; i++)
                        {
                            // Contains guarantees the marker is present, so IndexOf is never -1
                            // and the Substring calls below cannot get a negative start.
                            string extModuleName = getExtlmodule[i].Name;
                            // The "/valrenixpartner" test comes before the "NorvaRa" test, so a
                            // path containing both markers gets the host-prefixed form, not the
                            // relative one. Reordering these branches changes which rewrite such a
                            // path receives.
                            if (extModuleName.Contains("/valrenixpartner"))
                            {
                                // Substring starts at the marker, so the marker is kept. For
                                // "oldhost/valrenixpartner/abc" this gives "/valrenixpartner/abc",
                                // and line 56 then prefixes the current host name to it.
                                string substringModulevalue = extModuleName.Substring(extModuleName.IndexOf("/valrenixpartner"));
                                if (!string.IsNullOrWhiteSpace(substringModulevalue))
                                {
                                    // Single quotes are doubled so the path fits inside the SQL
                                    // string literal; for example a'b is written as a''b. Each
                                    // module row is updated with its own statement.
                                    extModuleName = GetValueUpdateHostName + substringModulevalue;
                                    var updateQry = "update cCore_ExternalModule set sModuleName = '" + extModuleName.Replace("'", "''") + "' where iModuleId =" + getExtlmodule[i].Id + "";
                                    objBl_Registry.GetExecute(updateQry, ref strError, CompId);
                                }

                            }
                            else if (extModuleName.Contains("NorvaRa"))
                            {
                                // Everything before "NorvaRa" is dropped, leaving a relative
                                // path. For example, "oldhost/NorvaRa/GST/Home" becomes
                                // "NorvaRa/GST/Home".
                                string substringModulevalue = extModuleName.Substring(extModuleName.IndexOf("NorvaRa"));
                                if (!string.IsNullOrWhiteSpace(substringModulevalue))
                                {
                                    extModuleName = substringModulevalue;
                                    // sFunctionName holds the complete UPDATE statement run after
                                    // this chain. The trigger branches also set the sFunctionName
                                    // column of the row.
                                    var sFunctionName = string.Empty;
                                    // Stored paths that point at the listed NorvaRa/GSTTriggers
                                    // actions are repointed to a script file, and sFunctionName is
                                    // set to the entry function in that script. Each branch pairs
                                    // a file with its function name, so keep the two together when
                                    // editing. The replacement literals contain no single quotes,
                                    // so they are not escaped the way line 96 escapes.
                                    if (extModuleName.Contains("NorvaRa/GSTTriggers/CheckEWayBillEntry"))
                                    {
                                        // A matched path is replaced whole, so anything after the
                                        // action name is dropped. For example,
                                        // NorvaRa/GSTTriggers/CheckEWayBillEntry?x=1 becomes
                                        // NorvaRa/Scripts/Triggers/EWayBill.js. The tests are
                                        // Contains checks taken in order, so the first listed
                                        // action found in the path wins.
                                        extModuleName = "NorvaRa/Scripts/Triggers/EWayBill.js";
                                        sFunctionName = "update cCore_ExternalModule set sModuleName = '" + extModuleName + "',sFunctionName = 'EWBValidate' where iModuleId =" + getExtlmodule[i].Id + "";
                                    }
                                    else if (extModuleName.Contains("NorvaRa/GSTTriggers/PostNotesTax"))
                                    {
                                        extModuleName = "NorvaRa/Scripts/Triggers/CNDNTax.js";
                                        sFunctionName = "update cCore_ExternalModule set sModuleName = '" + extModuleName + "',sFunctionName = 'PostCNDNTax' where iModuleId =" + getExtlmodule[i].Id + "";
                                    }
                                    else if (extModuleName.Contains("NorvaRa/GSTTriggers/PostAdvanceTax"))
                                    {
                                        extModuleName = "NorvaRa/Scripts/Triggers/RctTax.js";
                                        sFunctionName = "update cCore_ExternalModule set sModuleName = '" + extModuleName + "',sFunctionName = 'AdvanceRctTax' where iModuleId =" + getExtlmodule[i].Id + "";
                                    }
                                    else if (extModuleName.Contains("NorvaRa/GSTTriggers/PostPaymentsTax"))
                                    {
                                        extModuleName = "NorvaRa/Scripts/Triggers/PmtTax.js";
                                        sFunctionName = "update cCore_ExternalModule set sModuleName = '" + extModuleName + "',sFunctionName = 'AdvancePmtTax' where iModuleId =" + getExtlmodule[i].Id + "";
                                    }
                                    else if (extModuleName.Contains("NorvaRa/GSTTriggers/ReverseChargeExceed"))
                                    {
                                        extModuleName = "NorvaRa/Scripts/Triggers/RCMExceed.js";
                                        sFunctionName = "update cCore_ExternalModule set sModuleName = '" + extModuleName + "',sFunctionName = 'RCMExceedPost' where iModuleId =" + getExtlmodule[i].Id + "";
                                    }
                                    else
                                    {
                                        // A path with none of the listed trigger actions keeps its
                                        // relative form; only sModuleName is written and the
                                        // sFunctionName column is left as it was.
                                        sFunctionName = "update cCore_ExternalModule set sModuleName = '" + extModuleName.Replace("'", "''") + "' where iModuleId =" + getExtlmodule[i].Id + "";
                                    }

                                    // Runs whichever statement the chain built for this module,
                                    // passing strError by ref.
                                    objBl_Registry.GetExecute(sFunctionName, ref strError, CompId);
                                }
                            }
                        }

                        // Menu URLs get the same two rewrites as module names but no script
                        // repointing. Here Id is the iMenuId and Name is the stored sURL.
                        List<IDNameTag> extmenulist = objBlWGen.GetExternalmodule_MenusList();
                        for (int i = 0; i < extmenulist.Count; i++)
                        {
                            string extModuleName = extmenulist[i].Name;
                            if (extModuleName.Contains("/valrenixpartner"))
                            {
                                string substringModulevalue = extModuleName.Substring(extModuleName.IndexOf("/valrenixpartner"));
                                if (!string.IsNullOrWhiteSpace(substringModulevalue))
                                {
                                    // With a host name of newhost, a stored URL
                                    // oldhost/valrenixpartner/x becomes newhost/valrenixpartner/x.
                                    extModuleName = GetValueUpdateHostName + substringModulevalue;
                                    var updateQry = "update mCore_Menu set sURL = '" + extModuleName.Replace("'", "''") + "' where iMenuId =" + extmenulist[i].Id + "";
                                    objBl_Registry.GetExecute(updateQry, ref strError, CompId);
                                }

                            }
                            else if (extModuleName.Contains("NorvaRa"))
                            {
                                string substringModulevalue = extModuleName.Substring(extModuleName.IndexOf("NorvaRa"));
                                if (!string.IsNullOrWhiteSpace(substringModulevalue))
                                {
                                    extModuleName = substringModulevalue;
                                    // Quotes are doubled in the same way as in the module loop
                                    // before the URL is written back.
                                    var updateQry = "update mCore_Menu set sURL = '" + extModuleName.Replace("'", "''") + "' where iMenuId =" + extmenulist[i].Id + "";
                                    objBl_Registry.GetExecute(updateQry, ref strError, CompId);
                                }
                            }
                        }
                    }
                    #endregion

                    string Hellotext = string.Empty;
                    // Runs after both rewrite loops and receives the same host name, which may be
                    // blank when the loops were skipped.
                    objDradeVel.InsertTriggerIfAnyMissed(CompId, ref Hellotext, GetValueUpdateHostName);

                    #region AssemblyVer
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    // FileVersion is read from the assembly file's version resource and can be
                    // null, which is why the 102 branch tests it with IsNullOrWhiteSpace before
                    // using it.
                    FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(assembly.Location);
                    String version = fvi.FileVersion;
                    Session["CompanyId"] = CompId;
                    #endregion

                    // The two reindex calls and the three excel imports below run on every Home
                    // request with a resolved company, whatever TypeId is and before any redirect,
                    // so even the AboutGST redirect pays for them.
                    var updatedb = new UpdateDatabase();
                    updatedb.ReindexDataBase(CompId, false);
                    objDradeVel.ReIndexDataBase8(CompId);

                    BLPreferences objPreferencesImport = new BLPreferences();
                    objPreferencesImport.Savedata_Fromexcel(CompId);//Import the master excel to database for State Master
                    objPreferencesImport.Savedata_FromPortcodeExcel(CompId);//Import the master excel to database for Port Code Master
                    objPreferencesImport.Savedata_FromHSNSACExcel(CompId);//Import the excel  to database for HSN master

                    // Dispatch on TypeId. A null TypeId, or a value with no branch, falls through
                    // to the final return View() with no ViewBag message set.
                    if (TypeId == 102)
                    {
                        if (!string.IsNullOrWhiteSpace(version))
                        {
                            // The stored version information is updated only on this path, not for
                            // the other TypeId values.
                            objDradeVel.CheckVersionInfoUpdate(CompId, version);
                        }

                        // This is the only redirect that passes SessionId and LiteVersion on,
                        // along with CompanyId and LoginId.
                        return RedirectToAction("Preference", "GST", new { CompanyId = CompId, strError = "", SessionId = SessionId, LiteVersion = LiteVersion, LoginId = CurrentLoginId });

                    }
                    else if (TypeId == 103 || TypeId == 104)
                    {
                        // TypeId 103 and 104 share this branch and both lead to GSTR1.
                        if (objBLGen.IsPreferencesExists(CompId))
                        {
                            if (!objBlWGen.CheckConditions(104, CompId))
                            {
                                // Only this sales branch also writes the missing-mapping message
                                // to the log file.
                                FConvert.LogFile("NorroDexUI.log", DateTime.Now.ToString() + " [Controller]: " + "No Sales vouchers are mapped in Voucher Mapping screen under preferences level.");
                                ViewBag.SalesMessage = "No Sales vouchers are mapped in Voucher Mapping screen under preferences level.";
                                return View();
                            }
                            string sOnlyUnreco = "-1";
                            int iMode = 0;
                            // AggregateTurnoverLY is called with the fixed arguments "-1" and 0.
                            // Its result goes to GSTR1 as blnAggTurnOver.
                            bool boolAGGTurnOverAcc = objBLGen.AggregateTurnoverLY(CompId, sOnlyUnreco, iMode);
                            return RedirectToAction("GSTR1", "GST", new { CompanyId = CompId, blnAggTurnOver = boolAGGTurnOverAcc });

                        }
                        else
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }
                    }
                    else if (TypeId == 105)
                    {
                        if (objBLGen.IsPreferencesExists(CompId))
                        {
                            // This branch has the same preference, mapping and turnover steps as
                            // the GSTR1 branch, but it redirects to GSTR1Ofline.
                            if (!objBlWGen.CheckConditions(105, CompId))
                            {
                                ViewBag.SalesMessage = "No Sales vouchers are mapped in Voucher Mapping screen under preferences level.";
                                return View();
                            }
                            string sOnlyUnreco = "-1";
                            int iMode = 0;
                            bool boolAGGTurnOverAcc = objBLGen.AggregateTurnoverLY(CompId, sOnlyUnreco, iMode);
                            return RedirectToAction("GSTR1Ofline", "GST", new { CompanyId = CompId, blnAggTurnOver = boolAGGTurnOverAcc });
                        }
                        else
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }
                    }
                    else if (TypeId == 107)
                    {
                        if (objBLGen.IsPreferencesExists(CompId))
                        {
                            if (!objBlWGen.CheckConditions(107, CompId))
                            {
                                // Purchase branches put their message in ViewBag.PurchaseMessage,
                                // while sales branches use ViewBag.SalesMessage.
                                ViewBag.PurchaseMessage = "No Purchases vouchers are mapped in Voucher Mapping screen under preferences level.";
                                return View();
                            }

                            return RedirectToAction("GSTR2A", "GST", new { CompanyId = CompId });
                        }
                        else
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }
                    }
                    else if (TypeId == 108)
                    {
                        if (objBLGen.IsPreferencesExists(CompId))
                        {
                            if (!objBlWGen.CheckConditions(108, CompId))
                            {
                                ViewBag.PurchaseMessage = "No Purchases vouchers are mapped in Voucher Mapping screen under preferences level.";
                                return View();
                            }

                            return RedirectToAction("GSTR2B", "GST", new { CompanyId = CompId });
                        }
                        else
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }
                    }
                    else if (TypeId == 119)
                    {
                        if (objBLGen.IsPreferencesExists(CompId))
                        {
                            if (!objBlWGen.CheckConditions(119, CompId))
                            {
                                ViewBag.PurchaseMessage = "No Purchases vouchers are mapped in Voucher Mapping screen under preferences level.";
                                return View();
                            }

                            return RedirectToAction("GSTR2BUnreconcile", "GST", new { CompanyId = CompId });
                        }
                        else
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }
                    }
                    else if (TypeId == 109)
                    {
                        if (objBLGen.IsPreferencesExists(CompId))
                        {
                            // This branch tests CheckConditions with 104, the value the GSTR1
                            // branch uses, and shows the sales message before redirecting to
                            // GSTR3B.
                            if (!objBlWGen.CheckConditions(104, CompId))
                            {
                                ViewBag.SalesMessage = "No Sales vouchers are mapped in Voucher Mapping screen under preferences level.";
                                return View();
                            }
                            return RedirectToAction("GSTR3B", "GST", new { CompanyId = CompId });
                        }
                        else
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }
                    }
                    else if (TypeId == 110)
                    {
                        // Tag stays 0 when no preferences come back. An iTag above 0 gives 1;
                        // otherwise an iTypeofTaxPayer of 1, 11 or 12 gives 2, and any other value
                        // gives 3. For example, iTag 0 with iTypeofTaxPayer 5 gives 3, which
                        // blocks GSTR4 below. Only 3 is rejected, so 0, 1 and 2 all redirect.
                        int Tag = 0;
                        int YearId = FConvert.GetYearId(CompId);
                        GSTPreferences objGSTPref = objBLPreferences.GetPreferencesDetails(CompId, YearId, ref strError);
                        if (objGSTPref != null)
                        {
                            if (objGSTPref.iTag > 0)
                            {
                                Tag = 1;
                            }
                            else
                            {
                                if (objGSTPref.iTypeofTaxPayer == 1 || objGSTPref.iTypeofTaxPayer == 11 || objGSTPref.iTypeofTaxPayer == 12)
                                {
                                    Tag = 2;
                                }
                                else
                                {
                                    Tag = 3;
                                }
                            }
                        }

                        // This branch makes no IsPreferencesExists call. A failing
                        // CheckConditions(110) alone produces the preferences message, and it is
                        // tested before Tag.
                        if (!objBlWGen.CheckConditions(110, CompId))
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }

                        if (Tag == 3)
                        {
                            ViewBag.GSTR4Message = "This form is only for Compounding Tax payer.";
                            return View();
                        }
                        else
                        {
                            // The edition flag set at the top of this request chooses the online
                            // or offline GSTR4 action.
                            if (bValreNix_Version)
                                return RedirectToAction("GSTR4Online", "GST", new { CompanyId = CompId });
                            else
                            {
                                return RedirectToAction("GSTR4Offline", "GST", new { CompanyId = CompId });
                            }
                        }
                    }
                    else if (TypeId == 113)
                    {
                        if (objBLGen.IsPreferencesExists(CompId))
                        {
                            if (!objBlWGen.CheckConditions(110, CompId))
                            {
                                ViewBag.PreferenceMessage = "First save GST preferences.";
                                return View();
                            }
                            // TypeId 113, 114, 115 and 111 all use CheckConditions(110) and report
                            // a failure as the preferences message.
                            return RedirectToAction("BulkEwayBill", "GST", new { CompanyId = CompId });
                        }
                        else
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }
                    }
                    else if (TypeId == 114)
                    {
                        if (objBLGen.IsPreferencesExists(CompId))
                        {
                            if (!objBlWGen.CheckConditions(110, CompId))
                            {
                                ViewBag.PreferenceMessage = "First save GST preferences.";
                                return View();
                            }
                            // Besides 102, this is the only redirect that carries the login id.
                            return RedirectToAction("UpdateMaster", "GST", new { CompanyId = CompId, LoginId = CurrentLoginId });
                        }
                        else
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }
                    }

                    else if (TypeId == 116)
                    {
                        // AboutGST redirects with no preference or mapping check.
                        return RedirectToAction("AboutGST", "GST", new { CompanyId = CompId });
                    }
                    else if (TypeId == 117)
                    {
                        if (objBLGen.IsPreferencesExists(CompId))
                        {
                            // Only an e-invoice record with iEInvoiceId above 0 opens the
                            // dashboard. A null record, or an id of 0 or less, shows "e-Invoice
                            // not enabled." instead.
                            GSTEInvoice objGSTEInvoic = objBLPreferences.GetEInvoiceDetails(CompId, ref strError);
                            if (objGSTEInvoic != null)
                            {
                                if (objGSTEInvoic.iEInvoiceId > 0)
                                {
                                    return RedirectToAction("EInvoiceDashBoard", "GST", new { CompanyId = CompId });
                                }
                            }
                            ViewBag.PreferenceMessage = "e-Invoice not enabled.";
                            return View();
                        }
                        else
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }
                    }
                    else if (TypeId == 118)
                    {
                        if (objBLGen.IsPreferencesExists(CompId))
                        {
                            GSTEInvoice objGSTEInvoic = objBLPreferences.GetEInvoiceDetails(CompId, ref strError);
                            if (objGSTEInvoic != null)
                            {
                                if (objGSTEInvoic.iEInvoiceId > 0)
                                {
                                    // This branch has the same e-invoice test as 117 but leads to
                                    // BulkEInvoice.
                                    return RedirectToAction("BulkEInvoice", "GST", new { CompanyId = CompId });
                                }
                            }
                            ViewBag.PreferenceMessage = "e-Invoice not enabled.";
                            return View();
                        }
                        else
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }
                    }
                    else if (TypeId == 115)
                    {
                        // When bValreNix_Version is false, this branch sets nothing and falls
                        // through to the final return View().
                        if (bValreNix_Version)
                        {
                            if (objBLGen.IsPreferencesExists(CompId))
                            {
                                if (!objBlWGen.CheckConditions(110, CompId))
                                {
                                    ViewBag.PreferenceMessage = "First save GST preferences.";
                                    return View();
                                }
                                return RedirectToAction("ImportMapping", "GST", new { CompanyId = CompId });
                            }
                            else
                            {
                                ViewBag.PreferenceMessage = "First save GST preferences.";
                                return View();
                            }
                        }
                    }
                    else if (TypeId == 111)
                    {
                        if (objBLGen.IsPreferencesExists(CompId))
                        {
                            if (!objBlWGen.CheckConditions(110, CompId))
                            {
                                ViewBag.PreferenceMessage = "First save GST preferences.";
                                return View();
                            }
                            return RedirectToAction("GSTR9", "GST", new { CompanyId = CompId });
                        }
                        else
                        {
                            ViewBag.PreferenceMessage = "First save GST preferences.";
                            return View();
                        }
                    }
                    else if (TypeId == 112)
                    {
                        // Tag is derived exactly as in the 110 branch. Here it is tested only when
                        // bValreNix_Version is true, together with CheckConditions(110); otherwise
                        // the branch falls through to the final View().
                        int Tag = 0;
                        int YearId = FConvert.GetYearId(CompId);
                        GSTPreferences objGSTPref = objBLPreferences.GetPreferencesDetails(CompId, YearId, ref strError);
                        if (objGSTPref != null)
                        {
                            if (objGSTPref.iTag > 0)
                            {
                                Tag = 1;
                            }
                            else
                            {
                                if (objGSTPref.iTypeofTaxPayer == 1 || objGSTPref.iTypeofTaxPayer == 11 || objGSTPref.iTypeofTaxPayer == 12)
                                {
                                    Tag = 2;
                                }
                                else
                                {
                                    Tag = 3;
                                }
                            }
                        }

                        if (bValreNix_Version)
                        {
                            if (!objBlWGen.CheckConditions(110, CompId))
                            {
                                ViewBag.PreferenceMessage = "First save GST preferences.";
                                return View();
                            }
                            if (Tag == 3)
                            {
                                // This branch reuses the GSTR4Message text for GSTR9A when Tag is
                                // 3.
                                ViewBag.GSTR4Message = "This form is only for Compounding Tax payer.";
                                return View();
                            }
                            else
                            {
                                return RedirectToAction("GSTR9A", "GST", new { CompanyId = CompId });
                            }
                        }
                    }
                }
                else
                {
                    // This log entry goes to NorvaRaUI.log, a different file from the
                    // NorroDexUI.log used during company setup.
                    FConvert.LogFile("NorvaRaUI.log", DateTime.Now.ToString() + " [Controller][Home] if CompanyID is 0  : " + CompId);
                    // Both failure paths set the same "Empty" value, so this value does not show
                    // whether the company id was 0 or the session id was empty.
                    ViewBag.SessionIsEmpty = "Empty";
                }
            }
            else
            {
                FConvert.LogFile("NorvaRaUI.log", DateTime.Now.ToString() + " [Controller][Home]  :  Home-:Session Id Empty ");
                ViewBag.SessionIsEmpty = "Empty";
            }
            // Reached when the session did not resolve, when TypeId matched no branch, and when
            // the 115 or 112 branch ran with bValreNix_Version false.
            return View();
        }

    }
}
