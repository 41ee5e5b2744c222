/*
 * Removes reverse-charge self-invoice entries when a source voucher is deleted. The posted JSON
 * voucher is split into a session header, header field values and body rows. Company preferences
 * are then checked in turn: RCM enabled, start date, sub-ledger and tag master. Body rows are
 * reduced to product, party and amount lists, and the product categories choose a monthly or a
 * daily path. The monthly path, and a daily total above 5000, remove this voucher's rows from the
 * existing self-invoice. A daily total within 5000 either deletes the self-invoice or returns the
 * remaining RCM rows to the client as Status 2. Every exit returns JSON with Status and Msg, and
 * exceptions are logged and returned as Status 1.
 */
using Focus.Common;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using System.Web.UI;

namespace NorvaRa.Controllers
{
 public partial class GSTTriggersController : Controller
 {
 /// <summary>
 /// Takes the voucher being deleted as a raw JSON string; ValidateInput(false) lets the markup-like
 /// JSON pass request validation. The returned Status is 0 when nothing applies, such as
 /// preferences switched off, and Msg is then empty. Status 1 carries an error text in Msg. Status
 /// 2 carries an RCMDeleteModel for the client to act on. DLResult.Created means the self-invoice
 /// was changed, deleted or needed no change.
 /// </summary>
 [HttpPost]
 [ValidateInput(false)]  public ActionResult ReverseChargeDelete(string objVoucher)
 {
 try
 {
 string ErrorMessage = string.Empty;
 int lNewVNODate = 0;
 InvoiceValidationW objIV = new InvoiceValidationW();
 BLPreferences blPref = new BLPreferences();
 List<VoucherMapping> _Data = new List<VoucherMapping>();
 BL_General objBLGeneral = new BL_General();
 BL_Registry objBL_Registry = new BL_Registry();
 List<IDName> idNamePairs = null;
 List<FCoreMaster> lstFCoreMasters = new List<FCoreMaster>();
 List<IDName> lstAccWis = new List<IDName>();
 // With NullValueHandling.Ignore, null JSON members are skipped, so the matching properties keep
 // their default values instead of being overwritten with null.
 var settings = new JsonSerializerSettings
 {
 NullValueHandling = NullValueHandling.Ignore
 };
 MetaDataVoucher jv = JsonConvert.DeserializeObject<MetaDataVoucher>(objVoucher, settings);
 if (jv != null)
 {
 // Element 0 of the header list holds the session context: company, login, language, voucher type
 // and abbreviation. The remaining non-null elements are name/value pairs for the voucher's header
 // fields. An empty header list throws here and ends in the catch block as Status 1.
 Header Headersdata = jv.data.header.ToList()[0];
 List<Header> AdditionalData = jv.data.header.ToList().Skip(1).ToList();
 AdditionalData = AdditionalData.ToList().Where(x => x != null).ToList();
 bool stdLite = Headersdata.LiteVersion;
 int iCompany = Headersdata.CompanyId;
 Session["CompanyId"] = iCompany;
 int iLogin = Headersdata.LoginId;
 int iLanguage = Headersdata.LanguageId;
 int iDate = Headersdata.AccountingDate;
 int voucherTypeId = Headersdata.iVoucherType;
 string strVoucherAbbreviation = Headersdata.sVoucherAbbreviation;
 string strAccType = string.Empty;
 // DocNo and Date must both be among the header fields. Indexing [0] on an empty match throws, and
 // the error is reported through the catch block.
 string sCurVNO = Convert.ToString(AdditionalData.ToList().Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);
 string sCurVNODate = Convert.ToString(AdditionalData.ToList().Where(x => x.sFieldName == "Date").ToList()[0].FieldValue);
 // If parsing fails, lNewVNODate stays 0. It then falls below any positive iRCMMonthlyAppDate, so
 // the call ends with Status 0.
 if (int.TryParse(sCurVNODate, out lNewVNODate))
 {
 }
 List<List<MetaDataRows>> rows = jv.data.body.rows;
 string strGSTIN = string.Empty;
 int iAccountingYear = 0;
 string strCustAccGSTIN = string.Empty;
 // Preferences are loaded for the company's current GST year, and every switch checked below comes
 // from that row.
 int iCurrentGSTYear = Focus.Common.DataStructs.FConvert.GetYearId(iCompany);
 objPref = objBLPreferences.GetPreferencesDetails(iCompany, iCurrentGSTYear, ref ErrorMessage);
 lstFCoreMasters = objBLGen.GetFConfigureMasters();
 if (idNamePairs == null)
 {
 idNamePairs = new List<IDName>();
 }
 // Collects the header fields whose iDataTypeId is 12 as name/value pairs, except the account and
 // location fields named below. Each pair is then matched to a configured master by caption, so
 // its ID becomes that master's type id.
 List<MetaDataHeader> _AllAutoComplete = Headersdata.MetaDataHeader.Where(x => x.iDataTypeId == 12).ToList();
 foreach (MetaDataHeader items in _AllAutoComplete)
 {
 if (items.sFieldName != "SalesAC" && items.sFieldName != "CustomerAC" && items.sFieldName != "VendorAC" && items.sFieldName != "PlaceofSupply" && items.sFieldName != "City" && items.sFieldName != "StateName")
 {
 List<Header> _MV = AdditionalData.Where(x => x.sFieldName == items.sFieldName && x.iFieldId == items.iFieldId).ToList();
 if (_MV.Count > 0)
 {
 IDName idNamePair = new IDName();
 idNamePair.Name = _MV[0].sFieldName;
 idNamePair.Tag = _MV[0].FieldValue;
 idNamePairs.Add(idNamePair);
 }
 }
 }
 if (idNamePairs.Count > 0)
 {
 for (int ind = 0; ind < idNamePairs.Count; ind++)
 {
 var item = idNamePairs[ind];
 // A pair whose name equals a master caption gets that master's iMasterTypeId as ID and keeps the
 // selected value in Tag. Unmatched pairs keep ID 0, so the tag lookup below never selects them.
 if (lstFCoreMasters.ToList().Where(x => x.sCaption == item.Name).Count() > 0)
 {
 item.ID = lstFCoreMasters.ToList().Where(x => x.sCaption == item.Name).ToList()[0].iMasterTypeId;
 item.Name = lstFCoreMasters.ToList().Where(x => x.sCaption == item.Name).ToList()[0].sCaption;
 item.Tag = idNamePairs[ind].Tag;
 }
 }
 }
 if (objPref != null)
 {
 // An iCDId of zero or less counts as no preferences row, and the call returns Status 0 with no
 // message.
 if (objPref.iCDId <= 0)
 {
 Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeDelete : " + "No data available in Preferences.");
 return Json(new { Status = 0, Msg = "" });
 }
 // At least one of the daily (bRCMCalculate) or monthly (bRCMMonthlycalculate) options must be on.
 // Which one is actually required is decided later by the product categories.
 if (objPref.bRCMCalculate == 0 && objPref.bRCMMonthlycalculate  == 0)
 {
 Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeDelete : " + "Self-Invoice data not enabled in Preferences level.");
 return Json(new { Status = 0, Msg = "" });
 }
 bool isvoucherMultiEntity = false;
 bool bSubledger = false;
 string MultipleEntityTag = string.Empty;
 string iTags = string.Empty;
 string cstTxn = string.Empty;
 string sSubledgerno = string.Empty;
 int iSubledgerno = 0;
 string strFromDate = "01-02-2019";
 Date FromDate = objBLDate.StringToDate(strFromDate);
 int iRCMMonthlyAppDate = objPref.iRCMMonthlyAppDate;
 // Both values are dates in the integer form, so vouchers dated before the configured RCM start
 // are ignored with Status 0.
 if (lNewVNODate < iRCMMonthlyAppDate)
 {
 Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeDelete : " + " The reverse charge mechanism should work only after selected date under Enable Self-Invoice posting for RCM services under Section 9(3)." + "");
 return Json(new { Status = 0, Msg = "" });
 }
 // With sub-ledgers enabled, the header field named by the SUBLEDGER master's caption must hold a
 // positive id, otherwise the client gets Status 1. That id later becomes both the party and
 // strAccType for the self-invoice lookup.
 if (objBLGen.IsSubLedgerEnabledOnGST(iCompany))
 {
 bSubledger = true;
 string strSubledgerMasterName = string.Empty;
 if (lstFCoreMasters.Where(x => x.iMasterTypeId == (int)CoreMasters.SUBLEDGER).Count() > 0)
 {
 strSubledgerMasterName = lstFCoreMasters.Where(x => x.iMasterTypeId == (int)CoreMasters.SUBLEDGER).ToList()[0].sCaption;
 }
 if (AdditionalData.Where(x => x.sFieldName == strSubledgerMasterName).Count() > 0)
 {
 sSubledgerno = Convert.ToString(AdditionalData.Where(x => x.sFieldName == strSubledgerMasterName).ToList()[0].FieldValue);
 }
 int outN1 = 0;
 if (int.TryParse(sSubledgerno, out outN1))
 {
 }
 if (outN1 > 0)
 {
 iSubledgerno = outN1;
 }
 else {
 return Json(new { Status = 1 , Msg = "Sub Legder is not selected" });
 }
 }
 // Each entry pairs a voucher type (ID) with a section (Tag). Nothing further happens unless a
 // SALES section exists, which gives the self-invoice voucher type. The deleted voucher's own type
 // must also be mapped, otherwise the call logs and returns Status 0.
 List<IdNameTag> objAddAccounting = blPref.GetRCMVouchersSections(iCompany, ref ErrorMessage);
 if (objAddAccounting != null)
 {
 if (objAddAccounting.Where(x => Convert.ToInt32(x.Tag) == (int)Sections.SALES).Count() > 0)
 {
 List<IdNameTag> objAdds = objAddAccounting.Where(x => x.ID == voucherTypeId).ToList();
 if (objAdds.Count > 0)
 {
 List<IDNameTag> objSelfInvoices = new List<IDNameTag>();
 List<IDNameTag> objSelfInvoices1 = new List<IDNameTag>();
 int iViewType = 0;
 string entityTag;
 List<IDName> _AddInvRow, _CondInvRow,productAmount;
 List<ValidateAccount> _ValidateAccounts;
 List<ValidateProduct> _ValidateProducts;
 // A positive iTag means GST is split by a tag master. The header value chosen for that master
 // becomes the tag that narrows every query below, and a missing value ends the call with Status
 // 1.
 if (objPref.iTag > 0)
 {
 isvoucherMultiEntity = true;
 string cTag = string.Empty;
 bool cstTxnexists = false;
 string cstGSTIN = string.Empty;
 int iResult = objTriggers.GetPlaceofSupply(iCompany, ref cstTxnexists, ref MultipleEntityTag, ref iTags, ref cstTxn);
 if (cstTxnexists )
 {
 if (cstTxnexists )
 {
 // MultipleEntityTag holds a master type id as text and is matched against the IDs assigned from
 // lstFCoreMasters above. The first match's Tag, kept in iAccountingYear, is the selected tag
 // value. Non-numeric text throws into the catch block.
 lstAccWis = idNamePairs.Where(x => x.ID == Convert.ToInt32(MultipleEntityTag)).ToList();
 }
 if (lstAccWis.Count > 0)
 {
 iAccountingYear = Convert.ToInt32(lstAccWis[0].Tag);
 }
 isvoucherMultiEntity = cstTxnexists;
 }
 if (iAccountingYear > 0)
 {
 string sGSTIN = string.Empty;
 string strTable = objBLGen.GetMasterTableName(iCompany, Convert.ToInt32(objPref.iTag), ref ErrorMessage);
 string EntityTag = objBLGen.GetRCMTagGSTIN(iAccountingYear, strTable, ref sGSTIN);
 if (string.IsNullOrEmpty(EntityTag))
 {
 int GroupID = objBLGen.GetGroupTagId(iAccountingYear, strTable);
 if (GroupID != 0)
 {
 EntityTag = objBLGen.GetRCMTagGSTIN(GroupID, strTable, ref sGSTIN);
 }
 }
 // Both strings are SQL fragments handed to the business layer. The first is a filter on
 // data.iFaTag, e.g. " AND data.iFaTag = 7" for tag 7. The second is a column aliased iTagValue.
 // Without a tag master, no filter is added and the column is an empty literal.
 strGSTIN = " AND data.iFaTag = " + iAccountingYear;
 strCustAccGSTIN = "d.iFaTag  iTagValue";
 }
 else
 {
 return Json(new { Status = 1, Msg = "FATag is not defined" });
 }
 }
 else
 {
 strCustAccGSTIN = " ''  iTagValue";
 }
 entityTag = string.Empty;
 _AddInvRow = new List<IDName>();
 _CondInvRow = new List<IDName>();
 productAmount = new List<IDName>();
 // The mapping's Tag chooses the row layout. With 0, rows are items whose party is the header
 // VendorAC account and whose value is Gross. With any other value, each row carries its own
 // Account and an Amount. Both layouts number rows from 1, and only positive amounts are kept for
 // the later total.
 if (Convert.ToInt32(objAdds[0].Tag) == 0)
 {
 int iVendor = 0;
 int iAccountInt = 0;
 string iAccount = Convert.ToString(AdditionalData.ToList().Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldValue);
 if (int.TryParse(iAccount, out iAccountInt))
 {
 }
 if (iAccountInt > 0)
 {
 iViewType = iAccountInt;
 iVendor = iAccountInt;
 }
 int iCindex = 0;
 foreach (var item in rows)
 {
 List<MetaDataRows> _Filters = item.ToList().Where(x => x != null).ToList();
 List<MetaDataRows> _Products = _Filters.ToList().Where(x => x.sFieldName == "Product" || x.sFieldName == "Item").ToList();
 if (_Products.Count > 0)
 {
 _AddInvRow.Add(new IDName() { ID = iCindex + 1, Name = Convert.ToString(_Products[0].FieldValue) });
 _CondInvRow.Add(new IDName() { ID = iCindex + 1, Name = Convert.ToString(iVendor) });
 }
 _Products = _Filters.ToList().Where(x => x.sFieldName == "Gross").ToList();
 if (_Products.Count > 0)
 {
 decimal gTotal = 0;
 if (decimal.TryParse(Convert.ToString(_Products[0].FieldValue), out gTotal))
 {
 }
 if (gTotal > 0)
 productAmount.Add(new IDName() { ID = iCindex + 1, Name = Convert.ToString(_Products[0].FieldValue) });
 }
 iCindex++;
 }
 }
 else
 {
 int iCindex = 0;
 foreach (var item in rows)
 {
 List<MetaDataRows> _Filters = item.ToList().Where(x => x != null).ToList();
 List<MetaDataRows> _Accounts = _Filters.ToList().Where(x => x.sFieldName == "Account").ToList();
 if (_Accounts.Count > 0)
 {
 // Only the first row's positive account sets iViewType, which later identifies the party to
 // DeleteRowSelfInvoicesVoucher.
 if (iCindex == 0)
 {
 int iAccount = 0;
 if (int.TryParse(Convert.ToString(_Accounts[0].FieldValue), out iAccount))
 {
 if (iAccount > 0)
 iViewType = iAccount;
 }
 }
 _CondInvRow.Add(new IDName() { ID = iCindex + 1, Name = Convert.ToString(_Accounts[0].FieldValue) });
 }
 _Accounts = _Filters.ToList().Where(x => x.sFieldName == "Product" || x.sFieldName == "Item").ToList();
 if (_Accounts.Count > 0)
 {
 _AddInvRow.Add(new IDName() { ID = iCindex + 1, Name = Convert.ToString(_Accounts[0].FieldValue) });
 }
 _Accounts = _Filters.ToList().Where(x => x.sFieldName == "Amount").ToList();
 if (_Accounts.Count > 0)
 {
 decimal gTotal = 0;
 if (decimal.TryParse(Convert.ToString(_Accounts[0].FieldValue), out gTotal))
 {
 }
 if (gTotal > 0)
 productAmount.Add(new IDName() { ID = iCindex + 1, Name = Convert.ToString(_Accounts[0].FieldValue) });
 }
 iCindex++;
 }             
 }
 _ValidateAccounts = new List<ValidateAccount>();
 _ValidateProducts = new List<ValidateProduct>();
 if (bSubledger)
 {
 iViewType = iSubledgerno;
 _ValidateAccounts = objBLGen.GetSubLedgerData(iCompany, Convert.ToString(iSubledgerno), ref ErrorMessage);
 if (_ValidateAccounts != null)
 {
 if (_ValidateAccounts.Where(x => String.IsNullOrEmpty(x.GSTIN.Trim())).Count() == 0)
 {
 return Json(new { Status = 1, Msg = "Selected customer GSTIN is defined while calculate GST" });
 }
 }
 strAccType = Convert.ToString(iSubledgerno);
 }
 else
 {
 if (_CondInvRow.Count > 0)
 {
 // Account ids are made distinct and comma-joined, e.g. rows with accounts 12, 12 and 40 give
 // "12,40". The same string is passed as strAccType to the self-invoice lookup. A non-numeric
 // account value throws here.
 string iAccountId = string.Join<int>(",", _CondInvRow.Select(x => Convert.ToInt32(x.Name)).Distinct().ToArray());
 _ValidateAccounts = objBLGen.GetAccountData(iCompany, iAccountId, ref ErrorMessage);
 if (_ValidateAccounts != null)
 {
 if (_ValidateAccounts.Where(x => String.IsNullOrEmpty(x.GSTIN.Trim())).Count() == 0)
 {
 return Json(new { Status = 1, Msg = "Selected customer GSTIN is defined while calculate GST" });
 }
 }
 strAccType = iAccountId;
 }                   
 }
 if (_AddInvRow.Count > 0)
 {
 // A voucher may hold only Reverse Charge products or only other products; a mix is rejected with
 // Status 1.
 string iAccountId = string.Join<int>(",", _AddInvRow.Select(x => Convert.ToInt32(x.Name)).ToArray());
 _ValidateProducts = objBLGen.GetProductData(iAccountId, ref ErrorMessage);
 if (_ValidateProducts.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0 && _ValidateProducts.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
 {
 return Json(new { Status = 1, Msg = "Enter separate invoice for Reverse Charge products" });
 }
 }
 bool bRCMEntity = false;
 // By default the search window is the single voucher date. Reverse Charge products widen it to
 // the whole calendar month below.
 int lFirstDayofMonth = lNewVNODate;
 int lLastDayofMonth = lNewVNODate;
 List<ClsRMCVoucherData> _Data1 = new List<ClsRMCVoucherData>();
 // Because mixed categories were rejected above, this is true only when every product is Reverse
 // Charge. That case takes the monthly path; all others take the daily path.
 if (_ValidateProducts.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0)
 {
 bRCMEntity = true;
 }
 if (bRCMEntity)
 {
 if (objPref.bRCMMonthlycalculate == 0)
 {
 Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeDelete : " + "Self-Invoice Monthly data not enabled in Preferences level.");
 return Json(new { Status = 0, Msg = "" });
 }
 DateTime dtVoucherDate = Convert.ToDateTime(objBLDate.IntToDateTime(lNewVNODate));
 // Builds the first and last day of the voucher's month as day-month-year strings and converts
 // both to the integer form. A voucher in a 30-day month, for example, gets day 01 and day 30 of
 // that month.
 string strDateFrom = "01" + "-" + dtVoucherDate.Month + "-" + dtVoucherDate.Year;
 lFirstDayofMonth = objBLDate.DateToInt(objBLDate.StringToDate(strDateFrom));
 int months = DateTime.DaysInMonth(dtVoucherDate.Year, dtVoucherDate.Month);
 string strDateTo = months + "-" + dtVoucherDate.Month + "-" + dtVoucherDate.Year;
 lLastDayofMonth = objBLDate.DateToInt(objBLDate.StringToDate(strDateTo));
 }
 else
 {
 if (objPref.bRCMCalculate == 0)
 {
 Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggerController] ReverseChargeDelete : " + "Self-Invoice Daily data not enabled in Preferences level.");
 return Json(new { Status = 0, Msg = "" });
 }
 }
 ErrorMessage = string.Empty;
 // Looks up the self-invoice already posted for this window, party list and tag. When there is
 // none, nothing needs reversing and the call reaches the final Created result.
 string VoucherNo = objBLGen.GetRCMSelfInvoiceExistsVoucherNo(iCompany,bRCMEntity,lFirstDayofMonth,lLastDayofMonth,strGSTIN,ref ErrorMessage, strAccType);
 if (!string.IsNullOrEmpty(VoucherNo))
 {
 TransVoucherW detailsVouchers = new TransVoucherW()
 {
 iLogId = 1,
 iCompId = iCompany,
 iLoginId = iLogin
 };
 if (bRCMEntity)//Monthly Entity
 {
 // Monthly path: the rows that came from this voucher are removed from the self-invoice,
 // identified by abbreviation and number joined with a colon, e.g. "PV:15". A result other than
 // Success falls through to the final Created result.
 List<IdNameTag> _Vouchers = objAddAccounting.Where(x => Convert.ToInt32(x.Tag) == (int)Sections.SALES).ToList();
 string strNewVNO = strVoucherAbbreviation + ":" + sCurVNO;
 int iSectionID = _Vouchers[0].ID;
 int iRemaining = blPref.DeleteRowSelfInvoicesVoucher(iCompany, iViewType, iSectionID, VoucherNo, strNewVNO, detailsVouchers, bSubledger);
 if (iRemaining == (int)DLResult.Success)
 {
 return Json(new { Status = (int)DLResult.Created , Msg = "" });
 }
 }
 else
 {
 int iTotalYears = 0;
 decimal fAmount = 0;
 decimal fAmount1 = 0;
 // Daily path: collects every stored RCM purchase row, then every payment row, in the window
 // across all mapped sections. iTotalYears only marks whether _Data1 has been assigned yet: the
 // first call replaces the list and later calls append to it.
 List<IdNameTag> objSectionDetails = objAddAccounting.Where(x => Convert.ToInt32(x.Tag) == (int)Sections.PURCHASE).ToList();
 if (objSectionDetails.Count > 0)
 {
 for (int i = 0; i < objSectionDetails.Count; i++)
 {
 string employeeTag = string.Empty;
 string mulEmployeeTag = string.Empty;
 int TotalRecsectionDetails = blPref.GetRMCSectionDetailsColumnVlaues(iCompany, objSectionDetails[i].ID, ref employeeTag, ref  mulEmployeeTag,ref ErrorMessage);
 if (iTotalYears == 0)
 {
 _Data1 = blPref.GetRCMExistPurchaseVoucherData(iCompany, objSectionDetails[i].ID, lFirstDayofMonth, lLastDayofMonth, employeeTag, mulEmployeeTag, isvoucherMultiEntity, strCustAccGSTIN, strGSTIN, bRCMEntity, 0, "");
 iTotalYears = 1;
 }
 else
 {
 List<ClsRMCVoucherData> xcs = new List<ClsRMCVoucherData>();
 xcs = blPref.GetRCMExistPurchaseVoucherData(iCompany, objSectionDetails[i].ID, lFirstDayofMonth, lLastDayofMonth, employeeTag, mulEmployeeTag, isvoucherMultiEntity, strCustAccGSTIN, strGSTIN, bRCMEntity, 0, "");
 _Data1.AddRange(xcs);
 }
 }
 }
 iTotalYears = 0;
 List<IdNameTag> objSectionDetails1 = objAddAccounting.Where(x => Convert.ToInt32(x.Tag) == (int)Sections.PAYMENT).ToList();
 if (objSectionDetails1.Count > 0)
 {
 for (int i = 0; i < objSectionDetails1.Count; i++)
 {
 string employeeTag = string.Empty;
 int TotalRecsectionDetails = blPref.GetRMCSectionDetailsColumns(iCompany, objSectionDetails1[i].ID, ref employeeTag,ref ErrorMessage);
 if (iTotalYears == 0)
 {
 // If the purchase sections already filled _Data1, payment rows are appended instead of replacing
 // them.
 if (_Data1.Count > 0)
 {
 List<ClsRMCVoucherData> xcs = new List<ClsRMCVoucherData>();
 xcs = blPref.GetRCMExistPaymentVoucherData(iCompany, objSectionDetails1[i].ID, lFirstDayofMonth, lLastDayofMonth, employeeTag, isvoucherMultiEntity, strCustAccGSTIN, strGSTIN, bRCMEntity, 0, "");
 _Data1.AddRange(xcs);
 iTotalYears = 1;
 }
 else
 {
 _Data1 = blPref.GetRCMExistPaymentVoucherData(iCompany, objSectionDetails1[i].ID, lFirstDayofMonth, lLastDayofMonth, employeeTag, isvoucherMultiEntity, strCustAccGSTIN, strGSTIN, bRCMEntity, 0, "");
 iTotalYears = 1;
 }
 }
 else
 {
 List<ClsRMCVoucherData> xcs = new List<ClsRMCVoucherData>();
 xcs = blPref.GetRCMExistPaymentVoucherData(iCompany, objSectionDetails1[i].ID, lFirstDayofMonth, lLastDayofMonth, employeeTag, isvoucherMultiEntity, strCustAccGSTIN, strGSTIN, bRCMEntity, 0, "");
 _Data1.AddRange(xcs);
 }
 }
 }
 // The stored total is reduced by this voucher's own positive amounts. Example: stored rows
 // summing 6200 minus a deleted gross of 1500 gives 4700, which is within 5000.
 if (productAmount.Count > 0)
 fAmount1 = productAmount.Sum(x => Convert.ToDecimal(x.Name));
 fAmount = _Data1.Sum(x => x.Amount);
 fAmount = fAmount - fAmount1;
 // Within the limit, a single stored row means the whole self-invoice voucher is deleted. More
 // rows are sent back with Status 2 so the client can clear their taxes. Above the limit, only
 // this voucher's rows are removed from the self-invoice.
 if (fAmount <= 5000)
 {
 if (_Data1.Count == 1)
 {
 int iSectionID = objAddAccounting.Where(x => Convert.ToInt32(x.Tag) == (int)Sections.SALES).ToList()[0].ID;
 if (iSectionID > 0 && !string.IsNullOrEmpty(VoucherNo))
 {
 Focus.Transactions.BL.Transactions obBlTransactions = new Focus.Transactions.BL.Transactions();
 // The delete uses the SALES section's voucher type. Its outcome is only logged, and Created is
 // returned either way.
 Focus.Transactions.DataStructs.VoucherDeleteStatus transResult = obBlTransactions.DeleteVoucher(iSectionID, VoucherNo, detailsVouchers.iLogId, detailsVouchers.iCompId, detailsVouchers.iLoginId);
 if (transResult.Deleted)
 {
 Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ReverseChargeDelete : " + "Self Invoices data updated successfully.");
 }
 else {
 Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ReverseChargeDelete : " + "Self Invoices data updated failed - " + transResult.Errors[0].ToString());

 }
 return Json(new { Status = (int)DLResult.Created, Msg = "" });
 }

 }
 else
 {
 // Drops the rows that belong to the deleted voucher, matched on voucher type and number, before
 // the rest go back with the self-invoice number and type.
 _Data1 = _Data1.Where(x => x.iVoucherType != voucherTypeId || x.sVNO != sCurVNO).ToList();
 RCMDeleteW rCMDeleteModel = new RCMDeleteW()
 {
 VoucherData = jv,
 RCMData = _Data1,
 RCMVType = objAddAccounting.Where(x => Convert.ToInt32(x.Tag) == (int)Sections.SALES).ToList()[0].ID,
 SelfInvoiceNo = VoucherNo
 };
 return Json(new { Status = 2, RCMDeleteModel = rCMDeleteModel, Msg = "Your daily exemption of 5000 limit is reduced, system will clear all the calculate taxes" });
 }
 }
 else
 {
 List<IdNameTag> _Vouchers = objAddAccounting.Where(x => Convert.ToInt32(x.Tag) == (int)Sections.SALES).ToList();
 string strNewVNO = strVoucherAbbreviation + ":" + sCurVNO;
 int iSectionID = _Vouchers[0].ID;
 int iRemaining = blPref.DeleteRowSelfInvoicesVoucher(iCompany, iViewType, iSectionID, VoucherNo, strNewVNO, detailsVouchers, bSubledger);
 if (iRemaining == (int)DLResult.Success)
 {
 return Json(new { Status = (int)DLResult.Created, Msg = "" });
 }
 }
 }
 }
 }
 else
 {
 Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ReverseChargeDelete : " + "Vouchers mapping not found.");
 return Json(new { Status = 0, Msg = "" });
 }
 }
 }
 }
 }
 return Json(new { Status = (int)DLResult.Created, Msg = "" });
 }
 catch (Exception ex)
 {
 // Any exception, such as a missing header field or a failed number conversion, is logged and
 // returned as Status 1 with its message.
 Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] ReverseChargeDelete : " + ex.Message);
 return Json(new { Status = 1, Msg = ex.Message });
 }
 }
 }
}
