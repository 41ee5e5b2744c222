/*
 * Imports an uploaded e-invoice, checks it against the schema and matches its buyer and items to
 * accounts and products. A zip upload has its first JSON file extracted and decoded. A file with
 * ".csv" in its extension is read as an unsigned JSON object. Any other file is read as signed
 * JSON and decoded. After the schema check, the buyer GSTIN is looked up as an account and each
 * item HSN code as a product. Misses or multiple matches return an HTML table (error code 5 or 6)
 * so the page can show or resolve them. The caller can then pass the chosen ids back through
 * iAccId and SelectedItems. Once everything resolves, the invoice data, items, date, extra field
 * mappings and mandatory field names go back as JSON. Two smaller actions check transaction-type
 * fields and return a help popup view.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.EInvoice;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// Every failure path returns JSON with result false and a message, and some add an
        /// errorcode: 4 for a schema failure, 5 for unmatched account or products, 6 for a
        /// selection popup. When iAccId is non-zero the account lookup is skipped. When
        /// SelectedItems has a non-empty first entry the product lookups are skipped, and each
        /// entry's "HSN-id" pairs set the item master ids directly.
        /// </summary>
        public ActionResult EInvoiceImport(int iCompId, int iVoucherType, HttpPostedFileBase myFile, string[] SelectedItems = null,int iAccId=0)
        {
            string eInvDir = string.Empty;
            string response = string.Empty;
            BLEInvoice objBLEinv = new BLEInvoice();
            eInvoice_Data eInvoiceData = new eInvoice_Data();
            Signed_eInvoiceData signEInvoicedata = new Signed_eInvoiceData();
            List<EItems> eItemslist = new List<EItems>();

            // The company id is stored in session before any business-layer call in this action.
            Session["CompanyId"] = iCompId;
            int iAccountId = 0;
            string eInvUrl = string.Empty;
            long NewdDate = 0;
            int itemcount;
            List<EInvoiceMapping> lstEINVDetails;
            string colnames = "";
            List<ExtraMapping> lstmapping;
            int mid = 0;
            int totitemcount = 0;
            List<string> btachnmae;
            List<EInvoice> lstEInvoice;
            string Items = string.Empty;
            SchemaValidator schemavalidate;
            SchemaResponse res;
            string resmessage = string.Empty, html, html1;
            bool negative, itempop;
            int accntcount, itemcountc;

            string extension = string.Empty;

            if (myFile != null && myFile.ContentLength != 0)
            {
                // The saved name is a new GUID plus ".upload", so the client's file name never
                // becomes part of the server path; only its extension is used further down.
                var fName = Guid.NewGuid().ToString("N") + ".upload";
                eInvDir = Server.MapPath("~/eInvUploads");
                // The file is saved only when the upload folder exists or could be created; every
                // read below expects it at eInvUrl.
                if (CreateFolderIfNeeded(eInvDir))
                {
                    myFile.SaveAs(Path.Combine(eInvDir, fName));
                }

                eInvUrl = Server.MapPath(Url.Content("~/eInvUploads/" + fName + ""));
                response = eInvUrl;

                extension = Path.GetExtension(myFile.FileName);
                // The extension test looks for "zip" anywhere in the extension, and it runs before
                // the ".csv" test.
                if (extension.Contains("zip"))
                {
                    if (string.IsNullOrWhiteSpace(eInvUrl))
                    {
                        return null;
                    }


                    var Appurl = System.AppDomain.CurrentDomain.BaseDirectory.ToString();
                    string sourcePath = Appurl + "GSTeInvExtractJson";
                    // The extract folder sits under GSTeInvExtractJson at the first three
                    // characters of the application base path, which is the drive root for a path
                    // such as C:\App\. A fresh GUID subfolder per upload keeps concurrent
                    // extractions apart.
                    sourcePath = Path.Combine(Appurl.Substring(0, 3) + "GSTeInvExtractJson", Guid.NewGuid().ToString("N"));
                    ZipFile.ExtractToDirectory(eInvUrl, sourcePath);
                    response = sourcePath;
                    if (!Directory.Exists(response))
                    {
                        return Json(new { result = false, message = "Selected directory not exist." });
                    }
                    DirectoryInfo drInfo = new DirectoryInfo(response);



                    // Only JSON files at the top level of the extracted folder are considered, and
                    // only the first one returned is read.
                    FileInfo[] filePaths = drInfo.GetFiles("*.json");

                    if (filePaths != null && filePaths.Count() > 0)
                    {
                        response = response + "\\" + filePaths[0].Name;

                        if (!System.IO.File.Exists(response))
                        {
                            return Json(new { result = false, message = "Selected file not exist." });
                        }
                        response = System.IO.File.ReadAllText(response);

                        // The file must carry a SignedInvoice property, or it is rejected as an
                        // invalid e-invoice.
                        var verifier = JsonConvert.DeserializeObject<VerifySignedInvoice>(response);
                        if (verifier.SignedInvoice == null)
                        {
                            return Json(new { result = false, message = "Please import valid e-Invoice zip file." });
                        }
                        try
                        {
                            // The second element of the array that Decode returns is taken as the
                            // payload JSON. Any exception here, including too few elements, is
                            // logged and reported as an invalid file.
                            string[] result = EncryptDecrypt.Decode(verifier.SignedInvoice);
                            Items = result[1];
                        }
                        catch (Exception ex)
                        {
                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] EInvoiceImport : " + ex.Message.ToString());
                            return Json(new { result = false, message = "Please import valid e-Invoice zip file." });
                        }

                        if (!string.IsNullOrWhiteSpace(Items))
                        {

                            // The payload's data property is itself a JSON string, so it is
                            // deserialized a second time into eInvoice_Data.
                            var EInvJsondata = JsonConvert.DeserializeObject<Signed_eInvoice>(Items);
                            var data = JsonConvert.DeserializeObject<eInvoice_Data>(EInvJsondata.data);
                            signEInvoicedata.data = data;

                            if (signEInvoicedata != null)
                            {
                                if (signEInvoicedata.data != null)
                                    eInvoiceData = signEInvoicedata.data;
                                else
                                    return Json(new { result = false, message = "Please import valid e-Invoice zip file." });
                            }
                            else
                            {
                                return Json(new { result = false, message = "Json deserialization failed." });
                            }
                        }
                        else
                        {
                            return Json(new { result = false, message = "No data found in imported file." });
                        }
                    }
                    else
                    {
                        return Json(new { result = false, message = "No json file found in imported zip file." });
                    }


                    // This point is reached only after eInvoiceData has been set. Here response
                    // holds the text of the extracted JSON file.
                    if (string.IsNullOrWhiteSpace(response))
                    {
                        return Json(new { result = false, message = "No data found in imported file." });
                    }


                }
                else if (extension.Contains(".csv"))
                {
                    // This branch has no decoding step: the file must already be a JSON object
                    // with an eInvoice_Data under data.
                    response = System.IO.File.ReadAllText(eInvUrl);

                    if (!string.IsNullOrWhiteSpace(response))
                    {
                        signEInvoicedata = JsonConvert.DeserializeObject<Signed_eInvoiceData>(response);
                        if (signEInvoicedata != null)
                        {
                            eInvoiceData = signEInvoicedata.data;
                        }
                        else
                        {
                            return Json(new { result = false, message = "Deserialization failed." });
                        }
                    }
                    else
                    {
                        return Json(new { result = false, message = "No data found in imported file." });
                    }
                }
                else
                {
                    // Every other extension goes through the same SignedInvoice decoding as the
                    // JSON inside a zip.
                    response = System.IO.File.ReadAllText(eInvUrl);

                    var verifier = JsonConvert.DeserializeObject<VerifySignedInvoice>(response);
                    if (verifier.SignedInvoice == null)
                    {
                        return Json(new { result = false, message = "Please import valid e-Invoice json file." });
                    }
                    try
                    {
                        string[] result = EncryptDecrypt.Decode(verifier.SignedInvoice);
                        Items = result[1];
                    }
                    catch (Exception ex)
                    {
                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] EInvoiceImport : " + ex.Message.ToString());
                        return Json(new { result = false, message = "Please import valid e-Invoice json file." });
                    }

                    if (!string.IsNullOrWhiteSpace(Items))
                    {

                        var EInvJsondata = JsonConvert.DeserializeObject<Signed_eInvoice>(Items);
                        var data = JsonConvert.DeserializeObject<eInvoice_Data>(EInvJsondata.data);
                        signEInvoicedata.data = data;

                        if (signEInvoicedata != null)
                        {
                            if (signEInvoicedata.data != null)
                                eInvoiceData = signEInvoicedata.data;
                            else
                                return Json(new { result = false, message = "Please import valid e-Invoice json file." });
                        }
                        else
                        {
                            return Json(new { result = false, message = "Json deserialization failed." });
                        }
                    }
                    else
                    {
                        return Json(new { result = false, message = "No data found in imported file." });
                    }
                }

                string FileName = string.Empty;
                schemavalidate = new SchemaValidator();
                // resmessage is passed by reference and receives the validator's detail text,
                // which is logged below when it is non-empty.
                res = schemavalidate.ValidateEInvoiceSchema(eInvoiceData, ref resmessage);


                if (!res.result)
                {
                    // The validator's log file path is returned only when running inside an
                    // ASP.NET app domain; otherwise the error-code-4 message is empty.
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        FileName = res.logfilepath;
                    }

                    if (!string.IsNullOrEmpty(resmessage))
                    {
                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] EInvoiceImport : Validate EInvoice Schema Error : " + resmessage);
                    }
                    return Json(new { result = false, errorcode = 4, message = FileName });
                }
                else
                {

                    // html collects one status row per lookup, which the page shows on error code
                    // 5. html1 collects the checkbox selection tables shown on error code 6.
                    html = string.Empty;
                    html1 = string.Empty;

                    negative = false;
                    itempop = false;
                    accntcount = 0;
                    totitemcount = 0;

                    html += "<table class=\"table table-hover table-bordered pursal-tax-table\" style='overflow:auto!important;max-height:150px!important'>";
                    html += "<thead><tr>";
                    html += "<th>Json Data</th>";
                    html += "<th>Remark</th>";
                    html += "</tr></thead>";
                    // A non-zero iAccId means the account was already chosen on an earlier call,
                    // so the GSTIN lookup is skipped. That id is used as is.
                    if (iAccId == 0)
                    {
                        var lstAccounts = objBLEinv.GetAccountByGSTIN(iCompId, eInvoiceData.BuyerDtls.Gstin);

                        if (lstAccounts.Count() == 0)
                        {
                            html += "<tr>";
                            html += "<td>" + HttpUtility.HtmlEncode(eInvoiceData.BuyerDtls.Gstin) + "</td>";
                            html += "<td style='background: red;'>Vendor Account not found</td>";
                            html += "</tr>";
                            negative = true;
                        }
                        else
                        {
                            // Exactly one account with the buyer GSTIN is taken automatically. Two
                            // or more build a checkbox table whose values are the account ids, and
                            // set accntcount to 1 so the page knows an account choice is pending.
                            if (lstAccounts.Count() == 1)
                            {
                                html += "<tr>";
                                html += "<td>" + HttpUtility.HtmlEncode(eInvoiceData.BuyerDtls.Gstin) + "</td>";
                                html += "<td style='background: lightgreen;'>Account Verified</td>";
                                html += "</tr>";
                                iAccountId = lstAccounts[0].Id;
                            }
                            else
                            {
                                accntcount = 1;
                                itempop = true;
                                html1 += "<table class='table table-hover table-bordered pursal-tax-table'>";
                                html1 += "<thead> ";
                                html1 += "<tr> ";
                                html1 += "<th style='text-align-last: center;width: 44px;'><label class='control-label glabel'></label></th> ";
                                html1 += "<th style='text-align-last: left;'><label class='control-label glabel'>Accounts with GSTIN-" + HttpUtility.HtmlEncode(eInvoiceData.BuyerDtls.Gstin) + "</label></th> ";
                                html1 += "</tr> ";
                                html1 += "</thead> ";
                                html1 += "<tbody class='operation-params' id='tbAccountList'> ";


                                foreach (var item in lstAccounts)
                                {
                                    html1 += "<tr> ";
                                    html1 += "<td style='display:none'><input type='hidden' class='control-label glabel iAccountId' value='" + item.Id + "' /></td> ";
                                    html1 += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clsAccchkselection' value='" + item.Id + "' OnClick='AccountselectedCheckbox(this);' /></td> ";
                                    html1 += "<td><label class='control-label glabel sAccName' >" + HttpUtility.HtmlEncode(item.Name) + "</label></td> ";
                                    html1 += "<td style='display:none'><input type='hidden' class='control-label glabel iAcctype' value='" + HttpUtility.HtmlEncode(Convert.ToString(item.Tag)) + "' /></td> ";
                                    html1 += "</tr> ";
                                }

                                html1 += "</tbody> ";
                                html1 += "</table> ";
                            }
                        }
                    }
                    else
                    {
                        iAccountId = iAccId;
                    }

                    // A null SelectedItems, or an empty first entry, means no product choices have
                    // been made yet, so every item's HSN is looked up.
                    if (SelectedItems == null || SelectedItems[0].ToString() == "")
                    {
                        foreach (var list in eInvoiceData.ItemList)
                        {
                            EItems eInvoice_Items = new EItems();
                            // Each item is looked up on its own, so an HSN that occurs on two
                            // lines is checked twice and can produce two rows or tables.
                            var lstProduct = objBLEinv.GetProductByHSN(iCompId, list.HsnCd);

                            if (lstProduct.Count() == 0)
                            {
                                html += "<tr>";
                                html += "<td>HSN-" + HttpUtility.HtmlEncode(list.HsnCd) + "</td>";
                                html += "<td style='background: red;'>Product not found</td>";
                                html += "</tr>";
                                negative = true;
                            }
                            else
                            {
                                // A single product for the HSN is assigned to iMasterId at once.
                                // With several products the row still reads verified, iMasterId
                                // stays unset, and a selection table is added.
                                if (lstProduct.Count() == 1)
                                {
                                    eInvoice_Items.iMasterId = lstProduct[0].ID;
                                    html += "<tr>";
                                    html += "<td>HSN-" + HttpUtility.HtmlEncode(list.HsnCd) + "</td>";
                                    html += "<td style='background: lightgreen;'>Product Verified</td>";
                                    html += "</tr>";
                                }
                                else
                                {
                                    html += "<tr>";
                                    html += "<td>HSN-" + HttpUtility.HtmlEncode(list.HsnCd) + "</td>";
                                    html += "<td style='background: lightgreen;'>Product Verified</td>";
                                    html += "</tr>";
                                    itempop = true;
                                    totitemcount = 1;
                                    html1 += "<table class='table table-hover table-bordered pursal-tax-table'>";
                                    html1 += "<thead> ";
                                    html1 += "<tr> ";
                                    html1 += "<th style='text-align-last: center;width: 44px;'><label class='control-label glabel'></label></th> ";
                                    html1 += "<th style='text-align-last: left;'><label class='control-label glabel'>Products with HSN-" + HttpUtility.HtmlEncode(list.HsnCd) + "</label></th> ";
                                    html1 += "</tr> ";
                                    html1 += "</thead> ";
                                    // The tbody id ends with the HSN code, so the page can find
                                    // the candidate list for each HSN.
                                    html1 += "<tbody class='operation-params' id='tbItemList" + HttpUtility.HtmlEncode(list.HsnCd) + "'> ";
                                    itemcountc = 0;

                                    foreach (var item in lstProduct)
                                    {
                                        html1 += "<tr> ";
                                        // itemcountc is post-incremented per candidate, giving
                                        // hidden input ids such as ProductID8471 followed by 0, 1,
                                        // 2 for an HSN of 8471.
                                        html1 += "<td style='display:none'><input type='hidden' class='control-label glabel iItemId' id='ProductID" + HttpUtility.HtmlEncode(list.HsnCd) + itemcountc++ + "' value='" + item.ID + "' /></td> ";
                                        html1 += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection" + HttpUtility.HtmlEncode(Convert.ToString(item.Tag)) + "' id='selectionFields' value='" + item.ID + "' OnClick='ItemselectedCheckbox(this);' /></td> ";
                                        html1 += "<td><label class='control-label glabel sItemName' >" + HttpUtility.HtmlEncode(item.Name) + "</label></td> ";
                                        html1 += "<td style='display:none'><input type='hidden' class='control-label glabel iItemHSN' value='" + HttpUtility.HtmlEncode(Convert.ToString(item.Tag)) + "' /></td> ";
                                        html1 += "</tr> ";

                                    }
                                    html1 += "</tbody> ";
                                    html1 += "</table> ";

                                }
                            }

                            eInvoice_Items.HSN = list.HsnCd;
                            eInvoice_Items.Qty = list.Qty;
                            eInvoice_Items.UnitPrice = list.UnitPrice;

                            // A positive IGST amount marks an interstate line, which carries the
                            // full rate as IGST. Otherwise the rate is split evenly, so GstRt 18
                            // gives CGST 9 and SGST 9.
                            if (list.IgstAmt > 0.0M)
                            {
                                eInvoice_Items.IGST = list.GstRt;
                            }
                            else
                            {
                                eInvoice_Items.CGST = list.GstRt / 2;
                                eInvoice_Items.SGST = list.GstRt / 2;
                            }

                            eInvoice_Items.AssAmt = list.AssAmt;

                            eItemslist.Add(eInvoice_Items);
                        }
                    }
                    else
                    {
                        // With selections supplied, no product popup is raised. Items are built
                        // from the invoice lines alone, and the master ids come from
                        // SelectedItems.
                        itempop = false;
                        foreach (var list in eInvoiceData.ItemList)
                        {
                            EItems eInvoice_Items = new EItems();
                            eInvoice_Items.HSN = list.HsnCd;
                            eInvoice_Items.Qty = list.Qty;
                            eInvoice_Items.UnitPrice = list.UnitPrice;

                            if (list.IgstAmt > 0.0M)
                            {
                                eInvoice_Items.IGST = list.GstRt;
                            }
                            else
                            {
                                eInvoice_Items.CGST = list.GstRt / 2;
                                eInvoice_Items.SGST = list.GstRt / 2;
                            }

                            eInvoice_Items.AssAmt = list.AssAmt;

                            eItemslist.Add(eInvoice_Items);
                        }

                        // Each entry may hold several comma-separated "HSN-id" pairs. For
                        // ["8471-12,8528-15"], every item with HSN 8471 gets iMasterId 12 and
                        // every item with HSN 8528 gets 15. Items whose HSN is not listed keep
                        // their default id.
                        for (int item = 0; item < SelectedItems.Length; item++)
                        {
                            string[] valuesplit = SelectedItems[item].Split(',');

                            for (int i = 0; i < valuesplit.Length; i++)
                            {
                                string[] Data = valuesplit[i].Split('-');

                                foreach (var items in eItemslist)
                                {
                                    if (items.HSN == Data[0].ToString())
                                    {
                                        // Data[0] is the text before the first hyphen and Data[1]
                                        // the text after it up to the next hyphen. Convert.ToInt32
                                        // throws if that part is not numeric.
                                        items.iMasterId = Convert.ToInt32(Data[1].ToString());
                                    }
                                }
                            }
                        }
                    }
                    // The closing OK-button row and table end are added whether or not any row was
                    // marked red.
                    html += "<tr>";
                    html += "<td></td>";
                    html += "<td style='float: right;'><button type='button' class='btn btn-primaryGSTWeb' onclick='ClosePopup();'>OK</button></td>";
                    html += "</tr>";
                    html += "</table>";
                    // A missing account or product (error code 5) takes priority over a pending
                    // selection (error code 6), so the user sees the failures first.
                    if (negative)
                    {
                        return Json(new { result = false, errorcode = 5, message = html });
                    }

                    if (itempop)
                    {
                        return Json(new { result = false, errorcode = 6, message = html1, accntcount = accntcount, totitemcount = totitemcount });
                    }
                }
            }
            else
            {
                return Json(new { result = false, message = "Selected file not exist." });
            }

            // This point is reached only when the account and products resolved without needing a
            // choice. The document date string becomes a numeric date value.
            NewdDate = Convert.ToInt64(objBLDate.StringToIntDate(eInvoiceData.DocDtls.Dt));
            itemcount = eInvoiceData.ItemList.Count();
            lstEINVDetails = objBLEinv.GetEInvoiceSectionDetails(iCompId, iVoucherType, null, ref resmessage);
            // A null or empty mapping result is replaced with an empty list, so the loop below
            // simply adds nothing.
            if (!((lstEINVDetails != null) && (lstEINVDetails.Count > 0)))
            {
                lstEINVDetails = new List<EInvoiceMapping>();
            }
            //Adding extra
            colnames = string.Empty;
            lstmapping = new List<ExtraMapping>();
            ExtraMapping objadddet;
            foreach (var item in lstEINVDetails)
            {
                if (!string.IsNullOrWhiteSpace(item.sColumn))
                {
                    objadddet = new ExtraMapping();
                    // colnames builds a quoted, comma-separated list, so columns A and B give
                    // 'A','B'.
                    if (colnames == "")
                    {
                        colnames = "'" + item.sColumn + "'";
                    }
                    else
                    {
                        colnames = colnames + ",'" + item.sColumn + "'";
                    }
                    objadddet.sFocusMappedField = item.sColumn;
                    objadddet.sEInvoiceName = item.sEInvoiceName;
                    // Missing ship and dispatch sections are replaced with empty objects so the
                    // property reads below cannot throw. These replacements stay in eInvoiceData
                    // and are returned to the client.
                    if (eInvoiceData.ShipDtls == null)
                    {
                        eInvoiceData.ShipDtls = new ShipDtls();
                    }

                    // Names are matched exactly and case-sensitively. An unrecognised
                    // sEInvoiceName leaves JsonValue null, and the entry is dropped by the blank
                    // check below.
                    if (item.sEInvoiceName == "Ship to LegalName")
                    {
                        objadddet.JsonValue = eInvoiceData.ShipDtls.LglNm;
                    }
                    if (item.sEInvoiceName == "Trade Name")
                    {
                        objadddet.JsonValue = eInvoiceData.ShipDtls.TrdNm;
                    }
                    if (item.sEInvoiceName == "Ship to Address1")
                    {
                        objadddet.JsonValue = eInvoiceData.ShipDtls.Addr1;
                    }
                    if (item.sEInvoiceName == "Ship to Address2")
                    {
                        objadddet.JsonValue = eInvoiceData.ShipDtls.Addr2;
                    }
                    if (item.sEInvoiceName == "Ship to City")
                    {
                        objadddet.JsonValue = eInvoiceData.ShipDtls.Loc;
                    }
                    if (item.sEInvoiceName == "Ship to PIN")
                    {
                        objadddet.JsonValue = eInvoiceData.ShipDtls.Pin.ToString();
                    }
                    if (item.sEInvoiceName == "Ship to State")
                    {
                        objadddet.JsonValue = eInvoiceData.ShipDtls.Stcd;
                    }

                    if (eInvoiceData.DispDtls == null)
                    {
                        eInvoiceData.DispDtls = new DispDtls();
                    }

                    if (item.sEInvoiceName == "Dispatch from Name")
                    {
                        objadddet.JsonValue = eInvoiceData.DispDtls.Nm;
                    }
                    if (item.sEInvoiceName == "Dispatch from Address1")
                    {
                        objadddet.JsonValue = eInvoiceData.DispDtls.Addr1;
                    }
                    if (item.sEInvoiceName == "Dispatch from Address2")
                    {
                        objadddet.JsonValue = eInvoiceData.DispDtls.Addr2;
                    }
                    if (item.sEInvoiceName == "Dispatch from City")
                    {
                        objadddet.JsonValue = eInvoiceData.DispDtls.Loc;
                    }
                    if (item.sEInvoiceName == "Dispatch from PIN")
                    {
                        objadddet.JsonValue = eInvoiceData.DispDtls.Pin.ToString();
                    }
                    if (item.sEInvoiceName == "Dispatch from State")
                    {
                        objadddet.JsonValue = eInvoiceData.DispDtls.Stcd;
                    }


                    // Only mappings with a non-blank value from the invoice are kept, and mappings
                    // whose focus field is "1" are always left out.
                    if (!string.IsNullOrWhiteSpace(objadddet.JsonValue))
                    {
                        if (objadddet.sFocusMappedField != "1")
                            lstmapping.Add(objadddet);
                    }
                }
            }
            mid = 0;
            btachnmae = new List<string>();

            // mid becomes the iVType of the first mapping record for this voucher type, and stays
            // 0 when there is none.
            lstEInvoice = objBLPreferences.GetEInvoiceMappingDetails(iCompId, ref resmessage);

            if (lstEInvoice.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
            {

                mid = lstEInvoice.Where(x => x.iVoucherType == iVoucherType).ToList()[0].iVType;

            }


            // A mid of 4 or less, including 0 when no mapping exists, requires VendorAC; larger
            // values require Account instead. Date and PlaceofSupply are required in both cases.
            if (mid <= 4)
            {
                btachnmae = new List<string>()
                            {
                            "Date",
                            "PlaceofSupply",
                            "VendorAC"
                           };
            }
            else
            {
                btachnmae = new List<string>()
                            {
                            "Date",
                            "PlaceofSupply",
                            "Account"
                           };

            }


            // Mapped extra fields are appended after the three fixed names, for example Date,
            // PlaceofSupply, VendorAC, ColA.
            foreach (var item in lstmapping)
            {
                if (item.sFocusMappedField != "1")
                {
                    btachnmae.Add(item.sFocusMappedField);
                }
            }


            // A non-blank dispatch state code is parsed as an integer and replaced with the state
            // master id returned for it. A non-numeric code makes Convert.ToInt32 throw.
            if (eInvoiceData.DispDtls != null && !string.IsNullOrWhiteSpace(eInvoiceData.DispDtls.Stcd))
            {
                eInvoiceData.DispDtls.Stcd = Convert.ToString(objBLGen.GetPOSStateiMasterId(Convert.ToInt32(eInvoiceData.DispDtls.Stcd)));
            }

            // vendorname carries the whole invoice object, including the replaced dispatch state
            // and any empty ship or dispatch objects added above. cnt is the number of invoice
            // lines.
            return Json(new
            {
                result = true,
                iaccountid = iAccountId,
                vendorname = eInvoiceData,
                lstEItems = eItemslist,
                date = NewdDate,
                cnt = itemcount,
                getEINVDatails = lstmapping,
                mandatoryfields = btachnmae
            });
        }

        /// <summary>
        /// Returns a JSON Message that is empty when the e-invoice module is off or when
        /// TransTypeFieldsCheck returns nothing. Otherwise the message is a reason text, or an
        /// exception's message. Responses allow GET requests.
        /// </summary>
        public JsonResult EWBTransTypeFieldsCheck(int iCompanyId, int iVoucherType, int  iMultiTagVal, int iPOS,int iBook,int iShippingTagMasterid, int iStateName, int iGSTINState, int iTransType, int iSubLedger,int iExportType)
        {
            string Message = string.Empty;
            try
            {
                Session["CompanyId"] = iCompanyId;
                // An iEInvoiceId above zero is what marks the e-invoice module as turned on for
                // this company.
                GSTEInvoice objGSTEinvNew = objBLPreferences.GetEInvoiceDetails(iCompanyId, ref Message);

                if (objGSTEinvNew.iEInvoiceId > 0)
                {
                    //EInvoice Module " Is Turned ON"
                    if (objBLGen.IsPreferencesExists(iCompanyId))
                    {
                        // The voucher type must be mapped in preferences before the
                        // transaction-type field check runs. Its result becomes the returned
                        // message.
                        if (objBLGen.IsVoucherMapped(iVoucherType, ref Message))
                        { Message = objBLPreferences.TransTypeFieldsCheck(iCompanyId, iTransType, iVoucherType, iBook, iSubLedger, iExportType); }
                        else
                            return Json(new { Message = "Voucher does not mapped in preferences level." }, JsonRequestBehavior.AllowGet);
                    }
                    else
                        return Json(new { Message = "No data available in Preferences" }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    //EInvoice Module " Is Turned Off"
                    return Json(new { Message = "" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Only the action name is written to the log, while the exception text itself is
                // returned to the caller.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] EWBTransTypeFieldsCheck");
                Message = ex.Message;
            }
            return Json(new { Message = Message }, JsonRequestBehavior.AllowGet);
        }

        #region EInvoiceHlpPop
        /// <summary>
        /// Returns the default view for this action with no model, used for the e-invoice help
        /// popup.
        /// </summary>
        public ActionResult EWBEInvPopup()
        {
            return View();
        }
        #endregion
    }
}
