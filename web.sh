#!/usr/bin/env bash
# The web part (029's transaction services, 190's security service, 205's option service, 241's masters services, 032's GST controllers): builds the site folder and serves it
# with Mono's FastCGI server behind nginx, both on 127.0.0.1.
#   ./web.sh start   build the site into $SITE and start both (nginx on 127.0.0.1:$PORT)
#   ./web.sh stop    stop the two servers that start began
#   ./web.sh check   start, request GST controller actions and the transaction service, stop; fails unless they answered
set -eu
cd "$(dirname "$0")"
ROOT=$(pwd)
SITE=${SITE:-$ROOT/.web/site}
RUN=${RUN:-$ROOT/.web/run}
PORT=${PORT:-8014}
FCGI_PORT=${FCGI_PORT:-9014}
PKG=${NUGET_PACKAGES:-$HOME/.nuget/packages}

build() {
  dotnet build NorvaRa.Controllers/NorvaRa.Controllers.csproj -v q -nologo -clp:ErrorsOnly
  dotnet build Focus.Transactions.Web/Focus.Transactions.Web.csproj -v q -nologo -clp:ErrorsOnly
  dotnet build Focus.Security.Web/Focus.Security.Web.csproj -v q -nologo -clp:ErrorsOnly
  dotnet build Focus.Common.Web/Focus.Common.Web.csproj -v q -nologo -clp:ErrorsOnly
  dotnet build Focus.Masters.Web/Focus.Masters.Web.csproj -v q -nologo -clp:ErrorsOnly
  rm -rf "$SITE" && mkdir -p "$SITE/bin" "$RUN"
  cp WebSite/Web.config WebSite/Global.asax WebSite/Transaction.svc WebSite/Transaction.asmx WebSite/Security.svc WebSite/OptionService.svc WebSite/MasterServices.svc WebSite/PosService.svc WebSite/Scheduler.svc "$SITE/"
  # DradeVel.UI's classes (ClsDradeVel, …) are compiled into 004's Focus.Company.UI.exe, which 032 references
  cp NorvaRa.Controllers/bin/Debug/net48/*.dll NorvaRa.Controllers/bin/Debug/net48/Focus.Company.UI.exe "$SITE/bin/"
  cp -n Focus.Transactions.Web/bin/Debug/net48/*.dll "$SITE/bin/"
  cp -n Focus.Security.Web/bin/Debug/net48/*.dll "$SITE/bin/"
  cp -n Focus.Common.Web/bin/Debug/net48/*.dll "$SITE/bin/"
  cp -n Focus.Masters.Web/bin/Debug/net48/*.dll "$SITE/bin/"
  cp "$PKG"/microsoft.aspnet.mvc/5.2.6/lib/net45/System.Web.Mvc.dll \
     "$PKG"/microsoft.aspnet.webpages/3.2.6/lib/net45/System.Web.WebPages*.dll \
     "$PKG"/microsoft.aspnet.webpages/3.2.6/lib/net45/System.Web.Helpers.dll \
     "$PKG"/microsoft.aspnet.razor/3.2.6/lib/net45/System.Web.Razor.dll "$SITE/bin/"
  sed -e "s|@RUN@|$RUN|g" -e "s|@SITE@|$SITE|g" -e "s|@PORT@|$PORT|g" -e "s|@FCGI_PORT@|$FCGI_PORT|g" \
      WebSite/nginx.conf > "$RUN/nginx.conf"
}

start() {
  build
  fastcgi-mono-server4 /applications=/:"$SITE"/ /socket=tcp:127.0.0.1:$FCGI_PORT >"$RUN/fastcgi.log" 2>&1 &
  echo $! > "$RUN/fastcgi.pid"
  for _ in $(seq 1 60); do
    (echo >/dev/tcp/127.0.0.1/$FCGI_PORT) 2>/dev/null && break
    sleep 1
  done
  nginx -p "$RUN" -c "$RUN/nginx.conf"
  echo "site on http://127.0.0.1:$PORT/ (folder $SITE)"
}

stop() {
  [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
  [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
  rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid"
}

# Requests one URL (bounded; POSTs the form data when given) and checks that the answer holds the given text.
expect() {
  local body
  body=$(curl -s --max-time 120 ${3:+-d "$3"} "http://127.0.0.1:$PORT$1" || true)
  if printf '%s' "$body" | grep -qF "$2"; then echo "ok: $1"; else echo "FAILED: $1"; printf '%s\n' "$body" | head -20; return 1; fi
}

# Sends one request to a WCF service's ServeRequest (…/X.svc/<endpoint>, SOAP 1.2 with WS-Addressing, as
# Focus.Conn's client sends it under the contract's name): the Input (the method code and arguments, a C#
# expression) packed as Focus.Common.DataStructs' Compression packs it, by Mono's C# shell with the site's own
# assembly; the Output answered is unpacked the same way as "Status=<status> Message=<message>", which must hold
# the given text.
serve() {
  local ns=Focus.Common.DataStructs cs="csharp -r:$SITE/bin/Focus.Common.DataStructs.dll" data body answer
  data=$($cs -e "System.Console.Write(System.Convert.ToBase64String($ns.Compression.Convert(new $ns.Input { Params = new object[] { $3 } }).Data));")
  body=$(curl -s --max-time 120 -H 'Content-Type: application/soap+xml; charset=utf-8' --data-binary @- "http://127.0.0.1:$PORT$1" <<EOF || true
<s:Envelope xmlns:s="http://www.w3.org/2003/05/soap-envelope" xmlns:a="http://www.w3.org/2005/08/addressing"><s:Header><a:Action s:mustUnderstand="1">http://tempuri.org/$2/ServeRequest</a:Action><a:MessageID>urn:uuid:$(cat /proc/sys/kernel/random/uuid)</a:MessageID><a:ReplyTo><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand="1">http://127.0.0.1:$PORT$1</a:To></s:Header><s:Body><ServeRequest xmlns="http://tempuri.org/"><Params xmlns:d="http://schemas.datacontract.org/2004/07/$ns"><d:Data>$data</d:Data></Params><strSessionId></strSessionId></ServeRequest></s:Body></s:Envelope>
EOF
)
  answer=$(printf '%s' "$body" | grep -o 'Data>[A-Za-z0-9+/=]*<' | head -1 | sed 's/^Data>//; s/<$//')
  [ -n "$answer" ] && answer=$($cs -e "var o = ($ns.Output)$ns.Compression.DeConvert(new $ns.Param { Data = System.Convert.FromBase64String(\"$answer\") }); System.Console.Write(\"Status=\" + o.Status + \" Message=\" + o.Message);")
  if printf '%s' "$answer" | grep -qF "$4"; then echo "ok: $1 ($3)"; else echo "FAILED: $1 ($3)"; printf '%s\n' "$body" | head -c 2000; echo; return 1; fi
}

check() {
  start
  trap stop EXIT
  # GSTTriggersController.ReverseChargeExceed (032) returns its view; the part ships no views, so
  # MVC answers that the view the action asked for was not found.
  expect /GSTTriggers/ReverseChargeExceed "~/Views/GSTTriggers/ReverseChargeExceed.cshtml"
  # GSTController.GetMonthOrQuarter (032, POST only) lists the GSTR-2B return months through DradeVel.BL's
  # BL_General.BindGSTR2BMonth; with no SQL Server the company's GST preferences are not found (the BL
  # logs the error), so the list starts at the first month, August 2021.
  expect /GST/GetMonthOrQuarter '"Name":"August 2021"' 'iCompId=1&value=Monthly'
  # GSTTriggersController.GetGetTaxPayerAPIData (032) asks the GST access point (Focus.GSTN.API) whether
  # credits can be bought online; the access point is not reachable here (status 0), so the account
  # counts as active without reading the credits.
  expect /GSTTriggers/GetGetTaxPayerAPIData '"IsaccountActive":true' 'iCompId=1&iFocusCDID=0'
  # GSTController.ReconciliationSettings (032) draws the reconciliation tolerances of a return as an HTML
  # table from DradeVel.BL's BLReconciliationSettings; with no SQL Server the settings are not found (the
  # BL logs the error), so every tolerance shows 0.00.
  expect /GST/ReconciliationSettings "id='txtTxVal' type='text' class='form-control input-sm gtextbox' value=0.00" 'iCompanyId=1&Name=GSTR2A'
  # GSTController.GetVoucherPreview (032) compares a voucher with the return's invoice from the
  # reconciliation kept in the session; a new session holds none.
  expect /GST/GetVoucherPreview '"Message":"Session expired."' 'InvNo=1&VType=1&GSTIN=&JsonBillNo='
  # GSTController.Dashboard (032) asks the GST access point for the e-invoice credits (not reachable here: no
  # charts) and returns its view with them; the part ships no views, so MVC reports the view it looked for.
  expect '/GST/Dashboard?iCompId=1&iFocusCDID=5' "~/Views/GST/Dashboard.cshtml"
  # GSTController.AboutGST (032) reads the company's GST preferences (with no SQL Server the BL logs the
  # error) and the version of the site's Focus.Company.UI.exe (which holds DradeVel.UI's classes), and returns
  # its view; the part ships no views.
  expect '/GST/AboutGST?iCompId=1' "~/Views/GST/AboutGST.cshtml"
  # GSTController.LoadSettingsview (032, piece SettingsViews), the GST preferences' general tab: the product version and the
  # company logo (piece TagDropDownLogoAndUserLog's GetCompanyLogo) are not found with no SQL Server (empty logo), then its partial view;
  # the part ships no views.
  expect '/GST/LoadSettingsview?id=1&iCompanyID=1' "~/Views/GST/_General.cshtml"
  # GSTTriggersController.GenerateOnlinePrint (032) draws the e-way bill posted to it as HTML: with a
  # mode of transport the full bill with its QR code, the bill number also as a Code128 barcode.
  expect /GSTTriggers/GenerateOnlinePrint "<strong style='font-size: 16px;'>e-Way Bill</strong>" 'EWay_Bill_no=331001234567&Mode=Road&Entered_By=29AAACE1234F1Z5&EWay_Bill_Date=01/04/2026&HSNCode=998'
  # GSTTriggersController.BindCurrentVouchersData (032) draws the RCM vouchers posted to it as the read-only
  # rows of the RCM screen, numbered from 1, the bill date (packed year/month/day) day-first.
  # GSTController.GetMasterfields (032) lists the master fields of a voucher field for the e-invoice mapping
  # through DradeVel.BL's BLEInvoice.GetVoucherFields; with no SQL Server only the fixed fields stand (the
  # BL logs the error), so master 5 is none of the voucher's fields and the answer is an empty text.
  expect '/GST/GetMasterfields?iCompId=1&iVoucherType=1&iMasterId=5' '""'
  # GSTTriggersController.GetVoucherMappingRateFields (032) reads the tax rate captions of a voucher's GST
  # mapping only for a company with GST preferences (DradeVel.BL's BL_General.IsPreferencesExists); with no
  # SQL Server none are found (the BL logs the error), so the answer is success false.
  expect /GSTTriggers/GetVoucherMappingRateFields '{"success":false}' 'iCompanyId=1&iVoucherType=1'
  # GSTController.GetQueraterFromYear (032) lists a year's return quarters through 016's
  # BLGeneralW.BindQuarterChange (made with the controller from the session's company); 2017, the
  # first GST year, has only the quarters from July.
  expect '/GST/GetQueraterFromYear?sYear=2017' '"Text":"Jul-Sep"'
  # GSTTriggersController.ValidateReturnsData (032, piece LogsAndReturnsValidation) checks a credit/debit note's return fields for a
  # company with GST preferences; with no SQL Server none are found (the BL logs the error), so the answer
  # (a one-value tuple, 230's ff<>) carries no message.
  expect /GSTTriggers/ValidateReturnsData '{"Item1":""}' 'CompID=1&bFocusVersion=true&iVoucherType=1&DocNo=1&iDate=1&sInvNo=&iInvDate=0&dInvValue=0'
  # GSTController.SaveReturnsVoucherType (032, piece ReturnsVoucherTypesAndOTP) saves the returns voucher types through DradeVel.BL's
  # BLPreferences.SaveReturnsVoucherType; with no company database the save fails and the answer (230's t<,>)
  # is false with the BL's reason.
  expect /GST/SaveReturnsVoucherType '{"Item1":false,"Item2":"' 'iCompId=1&lstVT[0].iVoucherTypeId=1&lstVT[0].iVType=2'
  # GSTController.GetCreditLedgerAPIData (032, piece CreditLedger) reads the returns credentials (DradeVel.BL's
  # BLPreferences.GetReturnsCredentials) before it asks the GST access point for the credit ledger; with no
  # company database there are none and the page answers the BL's reason. Without a program id
  # (iFocusCDID 0) the blocked-balance page (piece BlockedBalanceDataAndDateOptions) refuses before it reads anything.
  expect /GST/GetCreditLedgerAPIData '{"success":false,"errormessage":"' 'iCompId=1&iFocusCDID=5&tagname=&iDeptTag=0&fromdt=01/04/2024&todt=30/04/2024&Output=0'
  expect /GST/GetReturnBlockedbalanceAPIData '"message":"Error in GetReturnliabilitiesAPIData"' 'iCompId=1&iFocusCDID=0&tagname=&iDeptTag=0&fromdt=01/04/2024&todt=30/04/2024&Output=0'
  # GSTController.UnRecoNotifyMail (032, piece GSTR2BUnreconciledData) mails the suppliers from the GSTR-2B unreconciled vouchers
  # its report kept in the session; a new session holds none. FileGSTR1 (piece GSTR1FilingSummary) reads the GSTR-1 summary
  # through the GST network session, which only the OTP sign-in's request opens.
  expect /GST/UnRecoNotifyMail '"Message":"Session expired."' 'iCompId=1&iMultiTag=0&sellarGSTIN=&DateOption=&StartDate=&EndDate='
  expect /GST/FileGSTR1 '"message":"Invalid client details."' 'CompanyId=1&sMonth=April 2024&gstin=29AAACB1234B1Z5'
  # Transaction.ServeRequest (029, the WCF transaction service the WPF client calls) answers TestConnection
  # without a session: an Output with Status true.
  serve /Transaction.svc/wsHttpTrans ITransaction Focus.Common.DataStructs.TransMethods.TestConnection 'Status=True'
  # GSTTriggersController.ReferenceJSON (032, piece GridRowAndLookups) totals a voucher's reference lines posted to it: new and
  # against-bill references (types 0, 1) add up their bill amounts, an advance (type 2) gives its amount.
  expect /GSTTriggers/ReferenceJSON '"decBATD":14.5,"isBATD":true,"isAAID":true,"decAAID":7' 'strReference=[{"iRefType":0,"mBATDBaseCurrency":10.5},{"iRefType":1,"mBATDBaseCurrency":4},{"iRefType":2,"mAAIDBaseCurrency":7}]'
  expect /GSTTriggers/BindCurrentVouchersData '<tr><td>2</td>' 'lstRCMPurPmtVoucherData[0].sVNO=P1&lstRCMPurPmtVoucherData[0].iBillDate=132645903&lstRCMPurPmtVoucherData[1].sVNO=P2&lstRCMPurPmtVoucherData[1].iBillDate=132645903'
  # GSTTriggersController.IsPlaceofSupply (032, piece PlaceOfSupply) checks a voucher's place of supply against the
  # company's GST preferences (016's ClsTriggersW.GetPlaceofSupply); with no SQL Server there are none.
  expect '/GSTTriggers/IsPlaceofSupply?iCompId=1&iCustVendId=1&iFATag=0&iInvTag=0&iPOS=1&iVoucherType=1&iShippingTagMasterid=0&iState=1' '"ErrorMsg":"No data available in Preferences"'
  # GSTTriggersController.PostRctPmtsTaxReload (032, piece PlaceOfSupply), the advance receipt's tax rows: without GST
  # preferences it answers no rows and "Stop".
  expect /GSTTriggers/PostRctPmtsTaxReload '"ird":[],"states":[],"products":[],"err":"Stop"' 'bFocusVersion=true&iCompanyId=1&iVoucherType=1&InvoiceNo=1&iVDate=1&bAdvRec=true'
  # GSTTriggersController.PostRefundPaymentsTax (032, piece RefundPaymentsTax): a refund voucher with no data posts nothing.
  expect /GSTTriggers/PostRefundPaymentsTax '{"Item1":"success","Item2":""}' 'objVoucher='
  # GSTTriggersController.EInvoiceAPIW (032, piece EInvoiceAndEWayBillDelete) and EWayBillAPIW (pieces EInvoiceAPICall/EWayBillAPICall), the e-invoice and
  # e-way bill portal calls: with no API kind (0) nothing is sent and the status is 0.
  expect /GSTTriggers/EInvoiceAPIW '{"status":0,"data":"' 'iCompanyId=1&eInvoiceAPIType=0&eInvoiceAPI=&eWaybillAPI='
  expect /GSTTriggers/EWayBillAPIW '{"Item1":0,"Item2":""}' 'CompID=1&eWayBillAPIType=0&eWayBillAPI='
  # GSTTriggersController.EInvoiceView (032, piece EWayBillAPICall) returns its view; the part ships no views.
  expect '/GSTTriggers/EInvoiceView?status=1&message=done' "~/Views/GSTTriggers/EInvoiceView.cshtml"
  # GSTController.DeleteClientServerTriggers (032, piece StockChecksAndTriggerDelete) asks DradeVel.BL's UpdateDatabase.TriggersCount
  # whether the company holds the other host's GST triggers; with no company database there are none.
  expect /GST/DeleteClientServerTriggers '{"Success":false}' 'CompanyId=1'
  # GSTController.DeleteEInvCredentials (032, piece CredentialGridsAndNatureOfDocument) deletes a tag master's e-invoice credentials through
  # DradeVel.BL's BLPreferences.DeleteEInvoiceCredentials; with no company database the delete fails and the
  # answer carries the BL's reason and no grid.
  expect /GST/DeleteEInvCredentials '{"status":false,"message":"' 'iCompanyId=1&iTagMasterId=3'
  # GSTController.SaveMastersData (032, piece NotifyListAndUpdateMaster) adds HSN/SAC, port and PIN codes through DradeVel.BL's
  # BLPreferences.SaveAddUpdateMastersData; a PIN that is not six digits is refused before anything is saved.
  expect /GST/SaveMastersData '"Item6":"Enter a valid PIN code."' 'iCompId=1&LoginId=1&_UpdateExternalMaster.bPinCode=true&_UpdateExternalMaster.iPincode=56001&_UpdateExternalMaster.sState=Goa'
  # GSTController.GenerateOnlinePrint (032, piece EWayBillPrintAndJson) draws the e-way bill posted to it as HTML with its QR code.
  expect /GST/GenerateOnlinePrint "<img style='width:115px;' src='data:image/png;base64," 'EWay_Bill_no=331001234567&Mode=Road&Entered_By=29AAACE1234F1Z5&EWay_Bill_Date=01/04/2026'
  # GSTTriggersController.GenerateEWB (032, piece EWayBillGenerationAndSMS) builds a document's e-way bill (016's
  # ClsTriggersW.GetJsonFilePath) and sends it online; with no company database the document's e-invoice
  # data is not read and the action reports its own error.
  expect /GSTTriggers/GenerateEWB '{"valError":"An error occured while Generating EWay Bill..","status":1}' 'iCompanyId=1&iVoucherType=3328&sDocNumber=1&iBookNo=0&iSubLedger=0'
  # GSTTriggersController.AuthEWBEInvPopupdata (032, piece AuthEWBEInvPopupData) checks a voucher's e-invoice/e-way bill data
  # posted from the voucher screen before the popup opens; with no voucher posted it answers success false.
  expect /GSTTriggers/AuthEWBEInvPopupdata '{"success":false,"Errmsg":""}' 'objVoucher='
  # GSTController.RemoveLogo (032, piece LogoUpdateAndTagActivation) clears the company's logo through DradeVel.BL's BL_Registry.GetExecute;
  # with no company database nothing is updated and the answer (230's GSTC.Two) is false with the reason.
  expect /GST/RemoveLogo '{"Item1":false,"Item2":"' 'iCompanyId=1'
  # GSTTriggersController.RCMExceed (032, piece RCMExceed), the RCM self-invoice check of a saved voucher: with no
  # voucher posted nothing is checked and it answers Result 0.
  expect /GSTTriggers/RCMExceed '{"Result":0,"msg":""}' 'objVoucher=&bEditing=false'
  # GSTController.EwayBillAPIPosting (032, piece EWayBillAPIPosting), the e-way bill grid's portal requests (consolidated
  # bills through 160's ConsolidateEWayBill/RegenConsolEWB): it first reads the GSTWriteLog setting, which
  # this site does not set, and answers the error it met with aaa 1.
  expect /GST/EwayBillAPIPosting '"aaa":1}' 'CompanyId=1&FromDate=&Todate=&ChkProductName=false&iBtnType=0&iTagVal=0'
  # GSTController.Savevoucher (032, piece VoucherMappingSave) checks a voucher type's GST section against the sections mapped
  # (DradeVel.BL's BLPreferences.GetSectionsData) before it saves the mapping; with no company database there
  # are none to check and the action answers its own error.
  expect /GST/Savevoucher '{"Error":"Error"}' 'CompId=1&VoucherType=3328&txtvoucher=Sales&BusinessType=B2B&Businesstypeval=1&NatureOfDoc=1&rbBusinessTypefromVoucher=0&chkExFldDiffTab=false&chkEwayBill=false&chkValidatePurGSTIN=false&rbBTVoucherfields=false&rbBTCV=false'
  # GSTTriggersController.CheckGSTInvoice (032, piece GSTInvoiceCheck), the GST checks of a voucher before it is saved: a
  # voucher posted without the program's id (iFocusCDID 0, not the lite version) is refused before any check.
  expect /GSTTriggers/CheckGSTInvoice '{"data":"failure","msg":"Error in CheckGSTInvoice"}' 'iFocusCDID=0&bHomePage=false&bEditing=false&bSuspend=false&objVoucher={"data":{"header":[{"CompanyId":1,"iVoucherType":3328},{"sFieldName":"DocNo","FieldValue":"1"},{"sFieldName":"Date","FieldValue":"1"}]}}'
  # GSTController.EwbCheckValidity (032, piece BulkEWayBillJsonAndExcel) checks an e-way bill's valid-upto date (day/month/year, or
  # year-month-day before a time) against today's date.
  expect /GST/EwbCheckValidity '{"certficateExpiry":false,"strErrorMessage":"Selected E-Way bill validity period is expired."}' 'Validupto=2020-1-5 10:00:00'
  # GSTTriggersController.LoginCall (032, base piece) offers the web part's patch when the published version
  # (GSTNConstants.GST_PatchVersionweb, on the access point) is newer; the access point is not reachable here, so
  # no update is offered.
  expect /GSTTriggers/LoginCall '{"Item1":false,"Item2":"","Item3":""}' 'iCompId=1&sessionid=x'
  # GSTTriggersController.IsIGSTPOSDataNew (032, base piece), a voucher's IGST/place-of-supply check: with no
  # company database the company has no GST preferences (BL_General.IsPreferencesExists) and nothing is checked.
  expect /GSTTriggers/IsIGSTPOSDataNew '{"Item1":0,"Item2":-1,"Item3":""}' 'iCompanyId=1&iVoucherType=3328&iMultiTagVal=0&iPOS=1&iBook=1&iShippingTagMasterid=0&iStateName=1&iGSTINState=1&iDocDate=1&iSubLedger=0'
  # GSTTriggersController.PostReturnsValues (032, piece PostReturnsValues), a note's returns values: the sales invoice class 3328
  # is a sales voucher (iVType 1, BL_General.GetTypeOfVoucher); with no voucher posted there are no rows.
  expect /GSTTriggers/PostReturnsValues '{"lstDetails":[],"sInvNo":"","iInvDate":0,"dInvValue":0,"PostId":0,"iVType":1,' 'CompID=1&iVoucherType=3328&iPOS=1&sInvNo=&iInvDate=0&dInvValue=0&iMultiTagVal=0&iBook=0&objVoucher='
  # GSTTriggersController.ReverseChargeDelete (032, piece ReverseChargeDelete), the RCM self-invoice of a deleted voucher: a voucher
  # posted without its body rows and field list fails, and the action answers the error it met (Status 1).
  expect /GSTTriggers/ReverseChargeDelete '{"Status":1,"Msg":"' 'objVoucher={"data":{"header":[{"CompanyId":1,"iVoucherType":3328},{"sFieldName":"DocNo","FieldValue":"1"},{"sFieldName":"Date","FieldValue":"1"}]}}'
  # GSTTriggersController.GenerateEInvoice (032, piece EInvoiceGeneration), GenerateEWayBillByIRN (piece EWayBillByIRN) and QRCodeforB2C
  # (piece B2CQRCodeAndGSTINState) read the company's GST preferences first; with no company database there are none and nothing is
  # generated (status 0; the QR code's answer 1 with no message).
  expect /GSTTriggers/GenerateEInvoice '{"Item1":0,"Item2":""}' 'InvType=0&objVoucher={"data":{"header":[{"CompanyId":1,"iVoucherType":3328},{"sFieldName":"DocNo","FieldValue":"1"},{"sFieldName":"Date","FieldValue":"1"}]}}'
  expect /GSTTriggers/GenerateEWayBillByIRN '{"status":0,"message":""}' 'objVoucher={"data":{"header":[{"CompanyId":1,"iVoucherType":3328},{"sFieldName":"DocNo","FieldValue":"1"},{"sFieldName":"Date","FieldValue":"1"}]}}'
  expect /GSTTriggers/QRCodeforB2C '{"Item1":1,"Item2":""}' 'objVoucher={"data":{"header":[{"CompanyId":1,"iVoucherType":3328},{"sFieldName":"DocNo","FieldValue":"1"},{"sFieldName":"Date","FieldValue":"1"}]}}'
  # GSTTriggersController.Get_GSTINDetails (032, piece GSTINDetails) validates an account's GSTIN with the portal only for a
  # customer or vendor (BL_General.IsCustomerVendor); with no company database it is neither and nothing is asked.
  expect /GSTTriggers/Get_GSTINDetails '{"status":1,"msg":"","data":""}' 'MasterTypeId=1&iMasteridG=1&SName=&ICompId=1&sCDID=&GSTIN=29AAACE1234F1Z5&sCode=A1'
  # GSTTriggersController._GSTINPopup (032, piece GSTINDetails) reads the portal's GSTIN details (160's GetGSTINDetails) for
  # its partial view; the part ships no views, so MVC reports the view it looked for.
  expect '/GSTTriggers/_GSTINPopup?itype=0&GSTINDetails=%7B%7D' "~/Views/GSTTriggers/_GSTINPopup.cshtml"
  # GSTTriggersController.EInvoiceImport (032, piece EInvoiceImport) reads an uploaded e-invoice (its signed invoice through
  # 160's EncryptDecrypt.Decode) into a voucher's items; a request with no file is refused.
  expect /GSTTriggers/EInvoiceImport '{"result":false,"message":"Selected file not exist."}' 'iCompId=1&iVoucherType=3328'
  # GSTController.RCMSelfInvoiceCreation (032, piece ProvAsstEditAndRCMSelfInvoice) creates the RCM self-invoices of the voucher types mapped
  # for RCM (BLPreferences.GetRCMVouchersSections); with no company database none are mapped and it says so.
  expect /GST/RCMSelfInvoiceCreation '"Message":"RCM vouchers are not mapped, first map the RCM vouchers."' 'iCompanyId=1&bRCMMonthly=false'
  # GSTController.ReconciliationSettings2B (032, piece GSTR2BRecoSettingsAndNotify) draws the GSTR-2B reconciliation tolerances as an HTML
  # table of drop-downs (BLReconciliationSettings.GetReconciliationSettings2B; with no company database none kept).
  expect /GST/ReconciliationSettings2B "<select id = 'ddCGST' class='form-control'" 'iCompId=1&Name=GSTR2B'
  # GSTController.Preference (032, piece PreferenceSave) saves the company's GST preferences through DradeVel.BL's
  # BLPreferences.SavePreferencesDetails, which first reads the kept ones; with no company database none are read,
  # the save fails and the action answers the BL's reason.
  expect /GST/Preference '{"Error":"' 'iAccountYear=0&iCompId=1&iLoginId=1&PIN=&bEcom_etinSeparateMaster=false&bEcom_etinExtranField=false&rcm=false&bReportUOM=false&ValideInvoicenumber=false&chkeWayBillShowContent=false&chkeWayBillVouchers=false&rbeWayBillSendSMS=false&rbeWayBillOnline=false&iExpImpPointPIN=0&IsEinvoiceEnabled=false&bAttachJson=false&DispatchCompDetails_checked=false&DispatchdetailsSepMas_checked=false&IsMultiEntityChecked=false'
  # GSTController.BindEInvoiceFieldsMapping (032, piece EInvoiceFieldsMapping), a voucher's e-invoice field mapping grid, is drawn only
  # for a company with GST preferences (BLPreferences.GetPreferencesDetails); with no company database there are
  # none and it answers the session as expired.
  expect /GST/BindEInvoiceFieldsMapping '{"Message":"Session expired"}' 'iCompId=1&iVoucherType=3328&bEdit=false'
  # GSTController.Ret1ANX2HSNWiseGridCreation (032, piece Anx2AndSahajAnx1Tables), a document's HSN lines of the ANX-2 table summary kept
  # in the session (016's NewGSTReturnsBLW column names): without a voucher type nothing is drawn.
  expect /GST/Ret1ANX2HSNWiseGridCreation '{"status":1,"data":"VoucherType Value Cannot be 0;"}' 'sDocNumber=1&sDocDate=&iVoucherType=0&irowindex=1'
  # GSTController.RecoRet1Anx2 (032, piece Anx2AndSahajAnx1Tables), the ANX-2 reconciliation of an uploaded GSTR-2 zip: with no file
  # posted the matching-result tables are empty.
  expect /GST/RecoRet1Anx2 '{"status":true,"data":"","data1":""}' 'iCompanyID=1'
  # GSTController.SahajAnx1SummarySubGrid (032, piece Anx2AndSahajAnx1Tables) draws a Sahaj annexure-1 row's document types from the
  # summary kept in the session; a new session holds none, and it answers the error it met (status 1).
  expect /GST/SahajAnx1SummarySubGrid '{"status":1,"data":"' 'rowindex=1'
  # GSTController.RequestForOTP (032, piece SummaryExcelAndOTPRequest), the GST network sign-in before a return is filed: the GSTIN and user
  # come from DradeVel.BL's BL_General.GetGSTNDetails; with no company database there is none and it says so.
  # ExportAPISummaryDataToExcel (piece SummaryExcelAndOTPRequest) writes the GSTR-1 upload's API summary to Excel: with no rows it refuses.
  expect /GST/RequestForOTP '{"success":false,"Msg":"GSTIN number is mandatory."}' 'CompanyId=1&bFileEsign_DSC=false&sMonth=April 2024&iMultiTagId=0&iFormType=1&iReqType=1'
  expect /GST/ExportAPISummaryDataToExcel '{"success":false,"Msg":"No focus data found to export"}' 'CompanyId=1&sReturnPeriod=042024&sAPISummaryJson='
  # GSTController.PreferenceSettings (032, piece AttachJsonAndPreferencesPage), the GST preferences page: the invoice-validation sections
  # (BLPreferences.GetSectionsDataforInvoiceValidation) and the terms-and-conditions triggers (016's
  # PreferenceVM.InsertTermsAndConditionsTrigger) before its view; the part ships no views.
  expect '/GST/PreferenceSettings?CompanyId=1' "~/Views/GST/PreferenceSettings.cshtml"
  # GSTTriggersController.CheckGSTReturns (032, piece GSTReturnsCheck), the vendor's returns filing check before a voucher is saved,
  # reads the company's GST preferences without a null check (as written): with no company database there are none
  # and it answers the error it met. ResetGSTFlag (piece GSTReturnsCheck) clears a voucher's returns filing status through
  # DradeVel.BL's BLReturnsFiling.ResetGSTFilingStatus and answers 1; GetGSTPreferenceTagNames (piece GSTReturnsCheck) names the
  # preferences' place-of-supply, item category and sub-ledger masters only for a company with GST preferences.
  expect /GSTTriggers/CheckGSTReturns '{"result":"failure","message":"' 'iFocusCDID=5&bHomePage=false&bEditing=false&bSuspend=false&objVoucher={"data":{"header":[{"CompanyId":1,"iVoucherType":3328},{"sFieldName":"DocNo","FieldValue":"1"},{"sFieldName":"Date","FieldValue":"1"}]}}'
  expect /GSTTriggers/ResetGSTFlag '{"iReturn":1,"sErrorMsg":""}' 'bEditing=false&bSuspend=false&objVoucher={"data":{"header":[{"CompanyId":1,"iVoucherType":3328},{"sFieldName":"DocNo","FieldValue":"1"},{"sFieldName":"Date","FieldValue":"1"}]}}'
  expect '/GSTTriggers/GetGSTPreferenceTagNames?iCompanyId=1' '{"poslist":"","merchantlist":"","itemlist":"","errmsg":""}'
  # GSTTriggersController.IsVMappingExists (032, piece GSTReturnsCheck) lists a voucher type's GST section mapping (016's
  # ClsTriggersW.GetVoucherMapping); with no company database none is read.
  expect '/GSTTriggers/IsVMappingExists?iCompId=1&iVoucherType=3328&sBusinessType=B2B' '{"valmapping":null,'
  # GSTTriggersController.CheckSMSCount (032, piece AlertAndVersionChecks) sends a voucher's SMS to its customer or vendor when the voucher
  # type's settings enable it (016's ClsTriggersW.IsSMSEnableForVoucher: PreferenceVM.GETGSTVoucherSettings); with no
  # company database SMS is not enabled and it returns its view (the part ships no views). GetTermsandConditionValue
  # (piece AlertAndVersionChecks) reads the voucher type's terms and conditions (ClsTriggersW.GetTandCsValue): none kept, msg 1.
  expect /GSTTriggers/CheckSMSCount "~/Views/GSTTriggers/CheckSMSCount.cshtml" 'iCompanyId=1&sSessionId=x&iVtype=3328&iAccountId=1&sAccountName=A&sDocNo=1&iDocDate=132645903'
  expect /GSTTriggers/GetTermsandConditionValue '{"msg":1,"SPCResult":""}' 'iCompanyId=1&iVoucherType=3328&sTermsAndConditions='
  # GSTTriggersController.JGTASKforModifyBeforeSave (032, piece AlertAndVersionChecks) asks whether the return's JSON of a voucher was
  # generated (BL_General.CheckJSONGenerated) only for a company with GST preferences: none here, so no error.
  expect '/GSTTriggers/JGTASKforModifyBeforeSave?CompID=1&iVoucherTypeNo=3328&sDocumentno=1' '{"bSaveError":false,"ErrmsgFilePath":""}'
  # GSTController.ImportSettings (032, piece ImportMapping) reads the web import's settings (016's DataImportExportW.GetImportSettings,
  # mGST_ImpExpSettings); with no company database the read fails, is dropped, and the empty settings are answered.
  expect /GST/ImportSettings '{"success":true,"errorregister":"","data":{"iSId":0,' 'iCompId=1'
}

case "${1:-start}" in
  start) start ;;
  stop) stop ;;
  check) check ;;
  *) echo "usage: $0 start|stop|check" >&2; exit 2 ;;
esac
