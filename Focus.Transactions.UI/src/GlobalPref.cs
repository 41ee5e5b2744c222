/*
 * Turns a loaded Transaction into display and print values for register and report columns. It
 * relies on session state held in Application.Current.Properties and on blocking server calls made
 * through Connection.ServeRequest. GetHeaderValue and GetBodyValue map a numeric field id to a
 * header, footer or body-row value. They then pass raw numbers through ConvertValue or
 * GetMasterValue to get dates, times, list text or master names. The static flags
 * IsDontConvertField and IsMasterCode are shared by all of these calls and change their output
 * globally, so callers set them before reading values. The other members wrap server calls per
 * service type, load print layouts and default columns, resolve localized labels and describe
 * stock reservations.
 */
using Focus.Common.DataStructs;
using Focus.Company.DataStructs;
using Focus.Conn;
using Focus.RD.DataStructs;
using Focus.Transactions.DataStructs;
using WelneTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Focus.Security.DataStructs;
using FControls;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI
{
    public partial class GlobalPref
    {

        #region Variables
        /// <summary>
        /// One TextBlock is reused by every GetResourceValueResx call. Each call replaces its
        /// binding, so it only ever holds the text of the latest key.
        /// </summary>
        static TextBlock resourceText = new TextBlock();
        /// <summary>
        /// When true, ConvertValue returns raw values, except that a date of "0" becomes an empty
        /// string. GetMasterValue then returns the numeric id as text unless its caller passes
        /// bConvert.
        /// </summary>
        public static bool IsDontConvertField;
        /// <summary>
        /// When true, GetMasterValue returns the Tag of the looked-up IdNamePair instead of its
        /// Name.
        /// </summary>
        public static bool IsMasterCode;
        #endregion
        #region GetResourceValueResx
        /// <summary>
        /// Finds a display label for strKey. Gross and Net get fixed replacements for the country
        /// codes USA, CA and CAN. Every other key is resolved by binding a TextBlock to the
        /// property path strKey on the application resource named "Resource" and reading the text
        /// back. An empty result or any exception returns strKey unchanged; this includes a missing
        /// company entry, which makes the Country getter throw inside the try.
        /// </summary>
        public static string GetResourceValueResx(string strKey)
        {
            try
            {
                // The country checks run before the resource lookup, so for these countries the
                // resource entry for Gross or Net is never read.
                if (strKey == "Gross")
                {
                    if (GlobalPref.Country == "USA" || GlobalPref.Country == "CA" || GlobalPref.Country == "CAN")
                    {
                        return "Amount";
                    }
                }
                if (strKey == "Net")
                {
                    if (GlobalPref.Country == "USA" || GlobalPref.Country == "CA" || GlobalPref.Country == "CAN")
                    {
                        return "Total";
                    }
                }

                // The binding path is the key itself. If the resource object has no such property,
                // the text stays empty and the key is returned below.
                Binding newBinding = new Binding(strKey);
                newBinding.Source = Application.Current.TryFindResource("Resource");
                resourceText.SetBinding(TextBlock.TextProperty, newBinding);

                if (resourceText.Text.Length > 0)
                    return resourceText.Text.ToString();
                else
                    return strKey;
            }
            catch (Exception ex)
            {
                return strKey;
            }
        }
        #endregion

        #region Clone Method
        /// <summary>
        /// Makes a shallow copy: it creates a new instance of obj's runtime type through its
        /// parameterless constructor, then copies each public property value across. Array values
        /// are cloned so the copy gets its own array, but array elements and all other
        /// reference-type properties are shared with the source. The type needs a public
        /// parameterless constructor, and every public property must be readable and writable
        /// without an index, or Activator or SetValue throws. A null obj throws at GetType.
        /// </summary>
        public static object CloneObject(object obj)
        {
            object cpy = System.Activator.CreateInstance(obj.GetType());

            System.Reflection.PropertyInfo[] pis = cpy.GetType().GetProperties().ToArray();

            for (int i = 0; i < pis.Length; i++)
            {
                object val = pis[i].GetValue(obj, null);
                // Array.Clone copies only the array itself. An int[] becomes independent, but an
                // array of objects still points at the same objects.
                if (val is Array)
                {
                    val = ((Array)val).Clone();
                    pis[i].SetValue(cpy, val, null);
                }
                else
                    pis[i].SetValue(cpy, val, null);
            }

            return cpy;
        }
        #endregion

        #region ServeRequest Methods

        /// <summary>
        /// Sends the same request as CallServeRequest, but the blocking ServeRequest call runs on a
        /// thread-pool thread, so a UI caller can await it without freezing the window.
        /// </summary>
        static public async Task<Output> CallServeRequestAsync(params Object[] arrParams)
        {
            Input objInput = new Input();
            objInput.Params = arrParams;
            return await Task.Run(() => Connection.ServeRequest(ServiceType.Transaction, objInput));
        }
        /// <summary>
        /// Wraps the arguments in an Input and sends them to the Transaction service. In the calls
        /// made from this class, the first argument is the method selector (for example
        /// TransMethods.GetMasterValue) and the rest are that method's parameters.
        /// </summary>
        static public Output CallServeRequest(params Object[] arrParams)
        {
           
                Input objInput = new Input();
                objInput.Params = arrParams;
                return Connection.ServeRequest(ServiceType.Transaction, objInput);
        }

        /// <summary>
        /// Sends to the RD service and returns only ReturnData. LoadLayoutId and LoadLayout cast
        /// that to the type their RDMethods entry returns.
        /// </summary>
        static public object CallServeRequestRD(params Object[] arrParams)
        {
            Input objInput = new Input();
            objInput.Params = arrParams;
            return Connection.ServeRequest(ServiceType.RDService, objInput).ReturnData;
        }
        /// <summary>
        /// Same wrapping as CallServeRequest, aimed at the common service. The whole Output is
        /// returned so the caller can inspect more than ReturnData.
        /// </summary>
        static public Output CallServeRequestCommon(params Object[] arrParams)
        {
            Input objInput = new Input();
            objInput.Params = arrParams;
            return Connection.ServeRequest(ServiceType.CommonService, objInput);
        }

        /// <summary>
        /// Same wrapping, aimed at the organization group service; the full Output is returned.
        /// </summary>
        static public Output CallServeRequestOrganization(params Object[] arrParams)
        {
            Input objInput = new Input();
            objInput.Params = arrParams;
            return Connection.ServeRequest(ServiceType.OrgGroup, objInput);
        }

        /// <summary>
        /// Same wrapping, aimed at the database maintenance service; the full Output is returned.
        /// </summary>
        static public Output CallServeRequestDB(params Object[] arrParams)
        {
            Input objInput = new Input();
            objInput.Params = arrParams;
            return Connection.ServeRequest(ServiceType.DBMnt, objInput);
        }

        /// <summary>
        /// Master-service variant that, like CallServeRequestRD, returns only ReturnData.
        /// </summary>
        static public object CallServeRequestMasters(params Object[] arrParams)
        {
            Input objInput = new Input();
            objInput.Params = arrParams;
            return Connection.ServeRequest(ServiceType.Master, objInput).ReturnData;
        }
        #endregion

        #region Getting parameter from environment properties
        /// <summary>
        /// The session values below are read from Application.Current.Properties on every access
        /// and are stored elsewhere; nothing here caches them. StatusBar is a plain cast, so it is
        /// null when no entry is stored.
        /// </summary>
        public static FStatusControl StatusBar
        {
            get { return (FStatusControl)(Application.Current.Properties["StatusBar"]); }

        }

        public static FAlertPopup Alerts
        {
            get { return (FAlertPopup)(Application.Current.Properties["AlertPopup"]); }

        }
        /// <summary>
        /// Convert.ToInt32 turns a missing entry (null) into 0, so iUserId and the other int
        /// properties read 0 rather than throw when their key is absent.
        /// </summary>
        public static int iUserId
        {
            get
            { return Convert.ToInt32(Application.Current.Properties["UserId"]); }

        }
        public static int iAccoutingDate
        {
            get
            { return Convert.ToInt32(Application.Current.Properties["AccountingDate"]); }

        }
        public static int iClosingDate
        {
            get
            { return Convert.ToInt32(Application.Current.Properties["ClosingDate"]); }

        }
        public static int iCompId
        {
            get
            { return Convert.ToInt32(Application.Current.Properties["CompId"]); }

        }
        /// <summary>
        /// ToString on a missing entry throws NullReferenceException, so LoginAbbr, strUserName and
        /// strSessionId all require their key to be set.
        /// </summary>
        public static string LoginAbbr
        {
            get
            { return Application.Current.Properties["LoginAbbr"].ToString(); }

        }

        public static string strUserName
        {
            get
            { return Application.Current.Properties["UserName"].ToString(); }

        }

        public static string strSessionId
        {
            get
            { return Application.Current.Properties["SessionId"].ToString(); }

        }


        /// <summary>
        /// Unlike the other properties, a missing entry gives a fresh default DefaultCurrency, so
        /// callers need no null check. That instance is not stored back, so each such read returns
        /// a new object.
        /// </summary>
        public static DefaultCurrency DefaultCurrency
        {
            get
            {
                if (Application.Current.Properties["DefaultCurrency"] == null)
                {
                    return new DefaultCurrency();
                }
                else
                {
                    return (DefaultCurrency)Application.Current.Properties["DefaultCurrency"]; ;
                }
            }

        }
        public static int LogId
        {
            get
            { return Convert.ToInt32(Application.Current.Properties["LogId"]); }

        }

        public static int LanguageId
        {
            get
            { return Convert.ToInt32(Application.Current.Properties["LanguageId"]); }

        }

        /// <summary>
        /// Pref, Masters, Preferences and UserVals are direct casts. They yield null when unset and
        /// throw InvalidCastException if another type is stored under the key.
        /// </summary>
        public static GeneralPreference Pref
        {
            get { return ((GeneralPreference)(Application.Current.Properties["Pref"])); }
        }
        public static IdNamePair[] Masters
        {
            get { return ((IdNamePair[])(Application.Current.Properties["Masters"])); }
        }
        public static Focus.TranSettings.DataStructs.CompanyPreferences Preferences
        {
            get { return ((CompanyPreferences)(Application.Current.Properties["Preference"])); }
        }

        public static double[] UserVals
        {
            get { return ((double[])(Application.Current.Properties["UserVals"])); }
        }

        /// <summary>
        /// Passes strError as both message arguments to the status bar, with the error image. It
        /// throws if no StatusBar entry is registered.
        /// </summary>
        public static void TraceError(string strError)
        {
            FStatusControl.ImageType errorType = FStatusControl.ImageType.Error;
            StatusBar.SetMessage(errorType, strError, strError);
        }

        public static Focus.Common.DataStructs.AppEvents AppEvents
        {
            get { return (Focus.Common.DataStructs.AppEvents)(Application.Current.Properties["EventObject"]); }
        }

        public static CDID CDID
        {
            get { return (CDID)(Application.Current.Properties["CDID"]); }
        }

        public static BatchCodeGeneration[] BatchSeries
        {
            get { return (BatchCodeGeneration[])Application.Current.Properties["BatchSeries"]; }
        }

        public static TaxRates[] TaxRate
        {
            get { return (TaxRates[])Application.Current.Properties["TaxRate"]; }
        }

        /// <summary>
        /// Upper-cases the country code of the stored company, so "usa" becomes "USA", the form
        /// GetResourceValueResx compares against. A missing or non-CompanyStruct entry makes the
        /// as-cast null and the access throws.
        /// </summary>
        public static string Country
        {
            get { return ((Application.Current.Properties["Company"]) as CompanyStruct).CountryPair.Code.ToUpper(); }
        }
        #endregion

        #region GetRegisterColumnsAndWidth

        #region GetHeaderValue
        /// <summary>
        /// Returns the value of one header-level column for a transaction. Named field ids are
        /// handled case by case. Any other id is looked up in order among tag masters, HeaderExtra
        /// and Footer, and null is returned when nothing matches. objType tells ConvertValue how to
        /// format the raw value, and iMasterType names the master list for list-typed values. Cases
        /// that read BodyData use the first body row, because iIndex is still 0 there, and they
        /// need a non-empty BodyData.
        /// </summary>
        public static object GetHeaderValue(int iFieldId, MasterDataType objType, int iMasterType, Transaction objTran)
        {
            int iIndex = 0;
            switch ((VTFIELDID)iFieldId)
            {
                
                case VTFIELDID.VTFIELDID_PRINTCOUNT:
                    return objTran.Header.PrintCount;
                case VTFIELDID.VTFIELDID_EMAILCOUNT:
                    return objTran.Header.EmailCount;
                case VTFIELDID.VTFIELDID_STATUS:
                    // The result is Authorized only when every AuthData entry has Status 1. With
                    // no AuthData, every body row must be _AuthStatus.Authorized instead. A single
                    // exception gives an empty string: statuses 1,1,0 give empty, while 1,1 give
                    // Authorized.
                    if (objTran.AuthData != null && objTran.AuthData.Length > 0)
                    {
                        for (iIndex = 0; iIndex < objTran.AuthData.Length; iIndex++)
                        {
                            if (objTran.AuthData[iIndex].Status != 1)
                            {
                                return string.Empty;
                            }
                        }
                    }
                    else if (objTran.BodyData != null)
                    {
                        for (iIndex = 0; iIndex < objTran.BodyData.Length; iIndex++)
                        {
                            if (objTran.BodyData[iIndex].AuthStatus != _AuthStatus.Authorized)
                            {
                                return string.Empty;
                            }
                        }
                    }
                    // This line is also reached when there is no authorization data and BodyData
                    // is null.
                    return "Authorized";
                case VTFIELDID.VTFIELDID_STATUSDATE:
                    // Uses the same approval test on AuthData as the status case, without the
                    // body-row fallback. When approved, or when there is no AuthData at all, the
                    // last modified date is shown as the status date.
                    if (objTran.AuthData != null && objTran.AuthData.Length > 0)
                    {
                        for (iIndex = 0; iIndex < objTran.AuthData.Length; iIndex++)
                        {
                            if (objTran.AuthData[iIndex].Status != 1)
                            {
                                return string.Empty;
                            }
                        }
                    }
                    return ConvertValue(objTran.Header.ModifiedDate, objType, iMasterType);
                case VTFIELDID.VTFIELDID_VERSION:

                    // The number of stored versions, or 0 when the array is null or empty.
                    return objTran.Header.Versions != null && objTran.Header.Versions.Length > 0 ? objTran.Header.Versions.Length : 0;
                case VTFIELDID.VTFIELDID_DOCNO: //1
                    return objTran.Header.DocNo;
                case VTFIELDID.VTFIELDID_VOUCHERDATE: //2
                    return ConvertValue(objTran.Header.Date, objType, iMasterType);
                case VTFIELDID.VTFIELDID_NETAMOUNT: //171
                    return objTran.Header.Net;
                case VTFIELDID.VTFIELDID_ENTBY://47
                case VTFIELDID.VTFIELDID_CREATEDBY:
                    return GetMasterValue((int)MasterTypes.Users, objTran.Header.EnteredBy);
                case VTFIELDID.VTFIELDID_ENTDATE://79
                    return ConvertValue(objTran.Header.CreatedDate, objType, iMasterType);
                case VTFIELDID.VTFIELDID_ENTTIME://80
                    return ConvertValue(objTran.Header.CreatedTime, objType, iMasterType);
                case VTFIELDID.VTFIELDID_MODBY://78
                case VTFIELDID.VTFIELDID_UPDATEDBY:
                    return GetMasterValue((int)MasterTypes.Users, objTran.Header.ModifiedBy);
                case VTFIELDID.VTFIELDID_MODDATE://81
                    return ConvertValue(objTran.Header.ModifiedDate, objType, iMasterType);
                case VTFIELDID.VTFIELDID_MODTIME://82
                    return ConvertValue(objTran.Header.ModifiedTime, objType, iMasterType);
                case VTFIELDID.VTFIELDID_NARRATION: //4
                    // iIndex is 0 here, so this case and the following body-based cases read the
                    // first body row.
                    return GetMasterValue((int)MasterTypes.Mst_Book, objTran.BodyData[iIndex].Book);
                case VTFIELDID.VTFIELDID_ACCOUNTCODE: //3
                    return GetMasterValue((int)MasterTypes.Mst_Book, objTran.BodyData[iIndex].Code);
                case VTFIELDID.VTFIELDID_USERREFERENCE: //5
                    return objTran.BodyData[iIndex].InvTag;
                case VTFIELDID.VTFIELDID_DUEDATE: //6
                    return ConvertValue(objTran.BodyData[iIndex].DueDate, objType, iMasterType);
                case VTFIELDID.VTFIELDID_CURRENCY: //10
                    return objTran.BodyData[iIndex].CurrencyId;
                case VTFIELDID.VTFIELDID_EXCHANGERATE: //11
                    return objTran.BodyData[iIndex].ExchangeRate;
                case VTFIELDID.VTFIELDID_UPDATEINVENTORY: //20
                    return ConvertValue(objTran.Header.Flags.UpdateInv, objType, iMasterType);
                case VTFIELDID.VTFIELDID_UPDATEFIXEDASSETS: //40
                    return ConvertValue(objTran.Header.Flags.UpdateFA, objType, iMasterType);
                case VTFIELDID.VTFIELDID_LC: //29
                    return GetMasterValue((int)MasterTypes.LC, objTran.Header.LC);
                case VTFIELDID.VTFIELDID_PAYEMENTTERM://32
                    return GetMasterValue((int)MasterTypes.PaymentTermType, objTran.Header.PmtTerm);
                case VTFIELDID.VTFIELDID_INVTAG: //86
                    return GetMasterValue(CurrentData.Instance.GetPreferenceValue(PreferenceCategories.General_Com_Outlook, (int)GeneralPref.TagHeader), objTran.BodyData[iIndex].InvTag);
                case VTFIELDID.VTFIELDID_ACCOUNTNAME: //87
                    // Counts AccountSale rows, moves to the middle of them, then reads the row
                    // after that. With 4 such rows, iIndex becomes 2 (since 2 < 4) and row 3's
                    // InvTag is used. With 0 such rows, the test 0 < 0 fails, iIndex stays 0, and
                    // row 1 is used if it exists; the final fallback keeps the index inside
                    // BodyData.
                    int iValue = objTran.BodyData.Where(p => p.RowType == _RowType.AccountSale).Count();
                    iIndex = iValue / 2 + iIndex < iValue ? iValue / 2 + iIndex : iIndex;
                    return GetMasterValue(CurrentData.Instance.GetPreferenceValue(PreferenceCategories.General_Com_Outlook, (int)GeneralPref.TagHeader), iIndex + 1 < objTran.BodyData.Length ? objTran.BodyData[iIndex + 1].InvTag : objTran.BodyData[iIndex].InvTag);
                case VTFIELDID.VTFIELDID_ROWTYPE:
                    // The sign of the first body row's quantity picks the label, and zero counts
                    // as Receipts. That row must have Sales.
                    if (objTran.BodyData[iIndex].Sales.Quantity < 0)
                        return "Issues";
                    else
                        return "Receipts";
                case VTFIELDID.VTFIELDID_PROD_ORDER_ID:
                    return GetMasterValue((int)MasterTypes.ProdOrder, objTran.Header.ProdOrderId);

                case VTFIELDID.VTFIELDID_PROD_SIZE:
                    return objTran.Header.ProductionSize;

                case VTFIELDID.VTFIELDID_PROCESSID:
                    return GetMasterValue((int)MasterTypes.Process, objTran.Header.ProcessId);

                default:
                    // The masked low 24 bits (iFieldId & 0xffffff) are what gets compared with
                    // master type ids. For this flag, the master matching the TagHeader preference
                    // reads InvTag and the one matching TagFixedAsset reads FATag. Any other
                    // master is searched in the first body row's Tags.
                    if ((iFieldId & (int)VTFIELDFLAG.VTFIELDFLAG_MASTER_ADDITIONAL_COST) > 0)
                    {
                        if (CurrentData.Instance.GetPreferenceValue(PreferenceCategories.General_Com_Outlook, (int)GeneralPref.TagHeader) == (iFieldId & 0xffffff))
                            return GetMasterValue((iFieldId & 0xffffff), objTran.BodyData[iIndex].InvTag);
                        else if (CurrentData.Instance.GetPreferenceValue(PreferenceCategories.General_Com_Outlook, (int)GeneralPref.TagFixedAsset) == (iFieldId & 0xffffff))
                            return GetMasterValue((iFieldId & 0xffffff), objTran.BodyData[iIndex].FATag);
                        else if (objTran.BodyData[0].Tags != null && objTran.BodyData[0].Tags.Length > 0)
                        {
                            // iIndex is reused as the tag position here; the HeaderExtra and
                            // Footer loops below reset it before use. Each Tag is converted to
                            // Int32, so it must hold a number.
                            for (iIndex = 0; iIndex < objTran.BodyData[0].Tags.Length; iIndex++)
                            {
                                if (objTran.BodyData[0].Tags[iIndex].ID == (iFieldId & 0xffffff))
                                    return GetMasterValue((iFieldId & 0xffffff), Convert.ToInt32(objTran.BodyData[0].Tags[iIndex].Tag));
                            }
                        }
                    }
                    // Reached when no tag matched or the flag is clear. HeaderExtra matches the
                    // full id, flag bits included. With iMasterType -1, the masked id serves as
                    // the master type for list conversion.
                    if (objTran.HeaderExtra != null)
                    {
                        for (iIndex = 0; iIndex < objTran.HeaderExtra.Length; iIndex++)
                        {
                            if (objTran.HeaderExtra[iIndex].ID == iFieldId)
                                return ConvertValue(objTran.HeaderExtra[iIndex].Tag, objType, iMasterType == -1 ? (iFieldId & 0xffffff) : iMasterType);
                        }
                    }
                    // Each footer entry is checked in turn, and a FieldId equal to the masked id
                    // returns its value converted to double. For user-defined fields, the masked
                    // id minus VTFIELDID_USERDEFINED (or minus VTFIELDID_COLUMN2) gives a footer
                    // position. At that position, the first footer sharing its ColMap supplies
                    // Account1 (or Account2), shown as a MasterTransaction name when it is
                    // positive. For example, a masked id of VTFIELDID_USERDEFINED + 2 resolves at
                    // iIndex 2.
                    if (objTran.Footer != null)
                    {
                        for (iIndex = 0; iIndex < objTran.Footer.Length; iIndex++)
                        {
                            if (objTran.Footer[iIndex].FieldId == (iFieldId & 0xffffff))
                                return ConvertValue(Convert.ToDouble(objTran.Footer[iIndex].Value), objType, iMasterType);
                            // The test requires every bit of VTFIELDFLAG_USERDEFINED to be set,
                            // not just one of them.
                            if ((iFieldId & Convert.ToInt32(VTFIELDFLAG.VTFIELDFLAG_USERDEFINED)) == Convert.ToInt32(VTFIELDFLAG.VTFIELDFLAG_USERDEFINED))
                            {
                                if (((iFieldId & 0xffffff) - (int)VTFIELDID.VTFIELDID_USERDEFINED) == iIndex)
                                {
                                    // The filter matches entry iIndex itself, so ftData has at
                                    // least one element. ftData[0] is the earliest footer with
                                    // that ColMap, which can come before iIndex.
                                    FooterData[] ftData = objTran.Footer.Where(p => p.ColMap == objTran.Footer[iIndex].ColMap).ToArray();
                                    if (ftData.Length > 0 && ftData[0].Account1 > 0)
                                        return GetMasterValue((int)MasterTypes.MasterTransaction, ftData[0].Account1);
                                }
                                else if (((iFieldId & 0xffffff) - (int)VTFIELDID.VTFIELDID_COLUMN2) == iIndex)
                                {
                                    FooterData[] ftData = objTran.Footer.Where(p => p.ColMap == objTran.Footer[iIndex].ColMap).ToArray();
                                    if (ftData.Length > 0 && ftData[0].Account2 > 0)
                                        return GetMasterValue((int)MasterTypes.MasterTransaction, ftData[0].Account2);
                                }
                            }
                        }
                    }
                    break;
            }


            // Reached for unmatched ids and for user-defined footer fields whose account is not
            // positive.
            return null;
        }
        #endregion

        /// <summary>
        /// Returns the value of one column for body row iRowIndex. It returns null when BodyData is
        /// null, when the row is past the end, or when the field yields nothing. Named ids read row
        /// or Sales fields directly, and other ids fall through to tags, BodyExtra and
        /// Sales.ScreenData. iBinIndex together with iOrderByBins &gt; 0 selects one bin for
        /// bin-by-bin printing; otherwise bin fields cover all bins. iRowIndex must not be
        /// negative, because only its upper bound is checked.
        /// </summary>
        static public object GetBodyValue(int iFieldId, MasterDataType objType, int iMasterType, Transaction objTran, int iRowIndex, int iBinIndex = 0, int iOrderByBins = 0)
        {
            int iIndex = 0;
            string strValue = null;
            if (objTran.BodyData != null && iRowIndex < objTran.BodyData.Length)
            {
                switch ((VTFIELDID)iFieldId)
                {
                   
                    case VTFIELDID.VTFIELDID_STOCKTYPE:
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BinsData != null
                           && objTran.BodyData[iRowIndex].Sales.BinsData.Length > iBinIndex)
                        {
                            // Translates the flag of the selected bin. No Sales, no bins, an
                            // out-of-range bin index or an unknown flag all give Available.
                            switch (objTran.BodyData[iRowIndex].Sales.BinsData[iBinIndex].Flag)
                            {
                                case (int)BinCase.Available:
                                    return "Available";
                                case (int)BinCase.Inspection:
                                    return "Inspection";
                                case (int)BinCase.Hold:
                                    return "Hold";
                                case (int)BinCase.Damaged:
                                    return "Damaged";

                            }
                        }
                        else
                        {
                            return "Available";
                        }
                        return "Available";
                    case VTFIELDID.VTFIELDID_ACCOUNTCODE:
                    case VTFIELDID.VTFIELDID_LEDGERNAME:
                        return GetMasterValue((int)MasterTypes.Mst_Book, objTran.BodyData[iRowIndex].Code);
                    case VTFIELDID.VTFIELDID_NARRATION:
                    case VTFIELDID.VTFIELDID_NARRATIONLEDGER:
                        return GetMasterValue((int)MasterTypes.Mst_Book, objTran.BodyData[iRowIndex].Book);
                    case VTFIELDID.VTFIELDID_DUEDATE:
                        return ConvertValue(objTran.BodyData[iRowIndex].DueDate, objType, iMasterType);
                    case VTFIELDID.VTFIELDID_EXCHANGERATE:
                        return objTran.BodyData[iRowIndex].ExchangeRate;
                    case VTFIELDID.VTFIELDID_BATCHNO:
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BatchNo != null)
                            return objTran.BodyData[iRowIndex].Sales.BatchNo.BatchNo;
                        break;

                    case VTFIELDID.VTFIELDID_CURRENCY:
                        return GetMasterValue((int)MasterTypes.Currency, objTran.BodyData[iRowIndex].CurrencyId);
                    case VTFIELDID.VTFIELDID_EXCHANGERATE2:
                        return objTran.BodyData[iRowIndex].ExchangeRate;
                    case VTFIELDID.VTFIELDID_ORIGAMT:
                        // OriginalAmounts must hold at least one element.
                        return objTran.BodyData[iRowIndex].OriginalAmounts[0];
                    case VTFIELDID.VTFIELDID_MORE_TRANSFER_AMOUNT:
                        // iMasterType doubles as a selector here. -2 reads the second
                        // local-currency amount, or 0 when LocalCurrencyData is absent or of
                        // another type. -1 reads the second entry of Amounts, and any other value
                        // reads the first OriginalAmounts entry.
                        if (iMasterType == -2)
                        {
                            if ((objTran.BodyData[iRowIndex].LocalCurrencyData as LocalCurrency) != null)
                                return objTran.BodyData[iRowIndex].LocalCurrencyData.Amounts[1];
                            else
                                return 0;
                        }

                        if (iMasterType == -1)
                        {
                            return objTran.BodyData[iRowIndex].Amounts[1];
                        }

                        return objTran.BodyData[iRowIndex].OriginalAmounts[0];

                    case VTFIELDID.VTFIELDID_CREDITAMOUNT:
                    case VTFIELDID.VTFIELDID_DEBITAMOUNT:
                        // Credit and debit share one rule: OriginalAmounts {-5, 10} gives 10, and
                        // {5, 10} gives 0. Fewer than two entries falls through to null.
                        if (objTran.BodyData[iRowIndex].OriginalAmounts != null && objTran.BodyData[iRowIndex].OriginalAmounts.Length > 1)
                        {
                            if (objTran.BodyData[iRowIndex].OriginalAmounts[0] < 0)
                                return objTran.BodyData[iRowIndex].OriginalAmounts[1];
                            else
                                return 0;
                        }
                        break;
                    case VTFIELDID.VTFIELDID_AMOUNT:
                        // Amount follows the mirror rule: the first entry is returned only when
                        // the second is negative, so {7, -7} gives 7 and {7, 0} gives 0.
                        if (objTran.BodyData[iRowIndex].OriginalAmounts != null && objTran.BodyData[iRowIndex].OriginalAmounts.Length > 1)
                        {
                            if (objTran.BodyData[iRowIndex].OriginalAmounts[1] < 0)
                                return objTran.BodyData[iRowIndex].OriginalAmounts[0];
                            else
                                return 0;
                        }
                        break;
                    case VTFIELDID.VTFIELDID_RSV_REFERENCE:
                        // The reservation text comes from PrintReservationDetails and may be an
                        // empty string.
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.Reservation != null)
                            return PrintReservationDetails(objTran.BodyData[iRowIndex].Sales.Reservation);
                        break;
                    case VTFIELDID.VTFIELDID_RELEASE_SALESORDER:
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.StockToRelease != null)
                            return objTran.BodyData[iRowIndex].Sales.StockToRelease.Quantity;
                        break;
                    case VTFIELDID.VTFIELDID_PRODUCT:
                        if (objTran.BodyData[iRowIndex].Sales != null)
                            return GetMasterValue((int)MasterTypes.Product, objTran.BodyData[iRowIndex].Sales.Product);
                        break;
                    case VTFIELDID.VTFIELDID_QUANTITYUNIT:
                        if (objTran.BodyData[iRowIndex].Sales != null)
                            return GetMasterValue((int)MasterTypes.Unit, objTran.BodyData[iRowIndex].Sales.Unit);
                        break;
                    case VTFIELDID.VTFIELDID_RFID:
                        if (objTran.BodyData[iRowIndex].Sales != null)
                            return objTran.BodyData[iRowIndex].Sales.RFID;
                        break;
                    case VTFIELDID.VTFIELDID_THEO_WGHT:
                        if (objTran.BodyData[iRowIndex].Sales != null)
                        {
                            // The bin quantity is used only in bin-by-bin mode with a valid bin
                            // index; otherwise the row's total quantity is returned.
                            if (objTran.BodyData[iRowIndex].Sales.BinsData != null && iBinIndex < objTran.BodyData[iRowIndex].Sales.BinsData.Length && iOrderByBins > 0)
                                return objTran.BodyData[iRowIndex].Sales.BinsData[iBinIndex].Quantity;
                            return objTran.BodyData[iRowIndex].Sales.Quantity;
                        }
                        break;
                    case VTFIELDID.VTFIELDID_ALTQUANTITY:
                        if (objTran.BodyData[iRowIndex].Sales != null)
                            return objTran.BodyData[iRowIndex].Sales.AlternateQuantity;
                        break;

                    case VTFIELDID.VTFIELDID_REFERENCE_VNO:
                    case VTFIELDID.VTFIELDID_REFERENCE_VNO_NO_PREFIX:
                        // The low 16 bits of iMasterType name the linked voucher type, and the
                        // first link of that type supplies the number. The no-prefix variant drops
                        // everything up to the first colon: "AB:15" becomes "15", while "15" (no
                        // colon) and "AB:" (nothing after it) stay as they are. No matching link
                        // gives an empty string, not null.
                        strValue = string.Empty;
                        if (objTran.BodyData[iRowIndex].Links != null && objTran.BodyData[iRowIndex].Links.Length > 0)
                        {
                            for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].Links.Length; iIndex++)
                            {
                                if ((iMasterType & 0xffff) == objTran.BodyData[iRowIndex].Links[iIndex].VoucherType)
                                {
                                    strValue = objTran.BodyData[iRowIndex].Links[iIndex].VoucherNo;
                                    if (iFieldId == (int)VTFIELDID.VTFIELDID_REFERENCE_VNO_NO_PREFIX && !string.IsNullOrEmpty(strValue))
                                    {
                                        // IndexOf returns -1 when there is no colon, so
                                        // iStartIndex becomes 0 and the check below leaves the
                                        // text whole.
                                        int iStartIndex = strValue.IndexOf(":") + 1;
                                        int iVoucherNoLength = strValue.Length;
                                        if (iStartIndex > 0 && iVoucherNoLength > iStartIndex)
                                            strValue = strValue.Substring(iStartIndex, iVoucherNoLength - iStartIndex);
                                    }
                                    break;
                                }
                            }
                        }
                        return strValue;
                        
                    case VTFIELDID.VTFIELDID_BATNO_MFGDATE:
                        // No zero check or month/year preference applies to the manufacturing
                        // date, unlike the expiry date below.
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BatchNo != null)
                            return objTran.BodyData[iRowIndex].Sales.BatchNo.MfgDate.ToString();

                        break;
                    case VTFIELDID.VTFIELDID_BATNO_EXPDATE:
                        // Only a positive expiry value is printed. With the MRP preference set,
                        // the text becomes month/year built from ExpDate's Month and Year, without
                        // zero padding.
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BatchNo != null && objTran.BodyData[iRowIndex].Sales.BatchNo.ExpDate.Value > 0)
                        {
                            var expDate = objTran.BodyData[iRowIndex].Sales.BatchNo.ExpDate.ToString();
                            if (Convert.ToBoolean(CurrentData.Instance.GetPreferenceValue(PreferenceCategories.MRP_TransactionDefaults, (int)MRPPreferences.PrintBatchMfgExpDateAsMonthYear)))
                                expDate = objTran.BodyData[iRowIndex].Sales.BatchNo.ExpDate.Month + "/" + objTran.BodyData[iRowIndex].Sales.BatchNo.ExpDate.Year;
                            return expDate;
                        }
                        break;
                    case VTFIELDID.VTFIELDID_BATNO_BATCHRATE:
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BatchNo != null)
                            return objTran.BodyData[iRowIndex].Sales.BatchNo.BatchRate;
                        break;
                    case VTFIELDID.VTFIELDID_RMA:
                        // RMA numbers are joined with a comma and a space; an empty list gives an
                        // empty string.
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.RMANos != null)
                            return string.Join(", ", objTran.BodyData[iRowIndex].Sales.RMANos);
                        break;
                    case VTFIELDID.VTFIELDID_ORIGGROSS:
                        if (objTran.BodyData[iRowIndex].Sales != null)
                            return objTran.BodyData[iRowIndex].Sales.OrigGross;
                        break;
                    case VTFIELDID.VTFIELDID_ORIGRATE:
                        if (objTran.BodyData[iRowIndex].Sales != null)
                            return objTran.BodyData[iRowIndex].Sales.OrigRate;
                        break;
                    case VTFIELDID.VTFIELDID_BILLWISE:
                        if (objTran.BodyData[iRowIndex].BillwiseData != null)
                        {
                            // Each bill-wise entry becomes one label. Reference type 0 prints New
                            // Reference, 1 prints On Account, and any other type prints its own
                            // sReference; the labels are joined with a comma and a space.
                            List<string> lstBillwise = new List<string>();
                            for (int i = 0; i < objTran.BodyData[iRowIndex].BillwiseData.Length; i++)
                            {
                                if (objTran.BodyData[iRowIndex].BillwiseData[i].iRefType == 0)
                                {
                                    lstBillwise.Add("New Reference");
                                }
                                else if (objTran.BodyData[iRowIndex].BillwiseData[i].iRefType == 1)
                                {
                                    lstBillwise.Add("On Account");
                                }
                                else
                                {
                                    lstBillwise.Add(objTran.BodyData[iRowIndex].BillwiseData[i].sReference);
                                }
                            }
                            return string.Join(", ", lstBillwise.ToArray());
                        }
                        break;
                    case VTFIELDID.VTFIELDID_BINS:
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BinsData != null)
                        {
                            strValue = String.Empty;
                            // In bin-by-bin mode, only the bin at iBinIndex is named; otherwise
                            // all bin names are joined with commas. bConvert true makes
                            // GetMasterValue resolve names even when IsDontConvertField is set, at
                            // the cost of one server request per bin.
                            if (iBinIndex < objTran.BodyData[iRowIndex].Sales.BinsData.Length && iOrderByBins > 0)
                                strValue = GetMasterValue((int)MasterTypes.Bins, objTran.BodyData[iRowIndex].Sales.BinsData[iBinIndex].BinId, true);
                            else
                            {
                                for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].Sales.BinsData.Length; iIndex++)
                                {
                                    if (iIndex > 0)
                                        strValue += ",";
                                    strValue += GetMasterValue((int)MasterTypes.Bins, objTran.BodyData[iRowIndex].Sales.BinsData[iIndex].BinId, true);
                                }
                            }
                            return strValue;
                        }
                        break;
                    case VTFIELDID.VTFIELDID_BINSPRINT:
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BinsData != null)
                        {
                            strValue = String.Empty;
                            // Makes the same choice as the Bins case, but each entry is
                            // name:quantity. The quantity is rounded to a whole number by
                            // Convert.ToInt32 and its sign is dropped, so -2.4 gives 2. Entries
                            // are separated by a space and a line break for printing.
                            if (iBinIndex < objTran.BodyData[iRowIndex].Sales.BinsData.Length && iOrderByBins > 0)
                                strValue = string.Format("{0}:{1}", GetMasterValue((int)MasterTypes.Bins, objTran.BodyData[iRowIndex].Sales.BinsData[iBinIndex].BinId, true), Math.Abs(Convert.ToInt32(objTran.BodyData[iRowIndex].Sales.BinsData[iBinIndex].Quantity)));
                            else
                            {
                                for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].Sales.BinsData.Length; iIndex++)
                                {
                                    if (iIndex > 0)
                                        strValue += " \r\n";
                                    strValue += string.Format("{0}:{1}", GetMasterValue((int)MasterTypes.Bins, objTran.BodyData[iRowIndex].Sales.BinsData[iIndex].BinId, true), Math.Abs(Convert.ToInt32(objTran.BodyData[iRowIndex].Sales.BinsData[iIndex].Quantity)));
                                }
                            }
                            return strValue;
                        }
                        break;
                    case VTFIELDID.VTFIELDID_SkidNo:
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BinsData != null)
                        {
                            strValue = String.Empty;
                            {
                                // Lists the skid ids of all bins, comma separated, regardless of
                                // iBinIndex.
                                for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].Sales.BinsData.Length; iIndex++)
                                {
                                    if (iIndex > 0)
                                        strValue += ",";
                                    strValue += objTran.BodyData[iRowIndex].Sales.BinsData[iIndex].SkidId.ToString();
                                }
                            }
                            return strValue;
                        }
                        break;
                    case VTFIELDID.VTFIELDID_BINSTOCK: // For Stock Transfer, Transfer Note
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.BinsData != null)
                        {
                            strValue = String.Empty;
                            // Reads bins from the row that lies half the AccountSale count further
                            // on within those rows, wrapping to the first such row when past the
                            // end. With 6 AccountSale rows, row 1 maps to 4, and row 3 maps to 6,
                            // which wraps to 0. The guard above tested the original row, so the
                            // mapped row must also have Sales and BinsData, and at least one
                            // AccountSale row must exist.
                            TransBody[] tranBody = objTran.BodyData.Where(p => p.RowType == _RowType.AccountSale).ToArray();
                            iRowIndex = tranBody.Length / 2 + iRowIndex;
                            if (iRowIndex >= tranBody.Length)
                                iRowIndex = 0;

                            for (iIndex = 0; iIndex < tranBody[iRowIndex].Sales.BinsData.Length; iIndex++)
                            {
                                if (iIndex > 0)
                                    strValue += ",";
                                strValue += GetMasterValue((int)MasterTypes.Bins, tranBody[iRowIndex].Sales.BinsData[iIndex].BinId, true);
                            }
                            return strValue;
                        }
                        break;
                    case VTFIELDID.VTFIELDID_ACCOUNTNAME: //87
                        // For transfer vouchers, the row index shifts by half the AccountSale
                        // count and wraps to 0 past it: with 4 such rows, row 1 becomes 3 and row
                        // 2 becomes 0. The shifted index is then applied to the whole BodyData.
                        // Both branches resolve InvTag in the master type set by the TagHeader
                        // preference.
                        if (Common.DataStructs.FConvert.IsItTransfer(objTran.Header.VoucherType))
                        {
                            int iValue = objTran.BodyData.Where(p => p.RowType == _RowType.AccountSale).Count();
                            iRowIndex = iValue / 2 + iRowIndex;
                            if (iRowIndex >= iValue)
                                iRowIndex = 0;

                            return GetMasterValue(CurrentData.Instance.GetPreferenceValue(PreferenceCategories.General_Com_Outlook, (int)GeneralPref.TagHeader), objTran.BodyData[iRowIndex].InvTag);
                        }
                        else
                            return GetMasterValue(CurrentData.Instance.GetPreferenceValue(PreferenceCategories.General_Com_Outlook, (int)GeneralPref.TagHeader), objTran.BodyData[iRowIndex].InvTag);

                    case VTFIELDID.VTFIELDID_ROWTYPE:
                        // The row must have Sales, and a zero quantity counts as Receipts.
                        if (objTran.BodyData[iRowIndex].Sales.Quantity < 0)
                            return "Issues";
                        else
                            return "Receipts";

                    default:
                        // Unmatched ids go through tags, BodyExtra and ScreenData in that order,
                        // and the first hit is returned. The flag path works like
                        // GetHeaderValue's, but on this row, and tag ids may match either the
                        // masked or the full field id.
                        if ((iFieldId & (int)VTFIELDFLAG.VTFIELDFLAG_MASTER_WITHOUT_MASTERCODE) > 0)
                        {
                            if (CurrentData.Instance.GetPreferenceValue(PreferenceCategories.General_Com_Outlook, (int)GeneralPref.TagHeader) == (iFieldId & 0xffffff))
                                return GetMasterValue((iFieldId & 0xffffff), objTran.BodyData[iRowIndex].InvTag);
                            else if (CurrentData.Instance.GetPreferenceValue(PreferenceCategories.General_Com_Outlook, (int)GeneralPref.TagFixedAsset) == (iFieldId & 0xffffff))
                                return GetMasterValue((iFieldId & 0xffffff), objTran.BodyData[iRowIndex].FATag);
                            else if (objTran.BodyData[iRowIndex].Tags != null && objTran.BodyData[iRowIndex].Tags.Length > 0)
                            {
                                // Each Tag is converted to Int32, so it must hold a number.
                                for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].Tags.Length; iIndex++)
                                {
                                    if (objTran.BodyData[iRowIndex].Tags[iIndex].ID == (iFieldId & 0xffffff) || objTran.BodyData[iRowIndex].Tags[iIndex].ID == iFieldId)
                                        return GetMasterValue((iFieldId & 0xffffff), Convert.ToInt32(objTran.BodyData[iRowIndex].Tags[iIndex].Tag));

                                }
                            }
                        }
                        if (objTran.BodyData[iRowIndex].BodyExtra != null)
                        {
                            for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].BodyExtra.Length; iIndex++)
                            {
                                if (objTran.BodyData[iRowIndex].BodyExtra[iIndex].ID == iFieldId)
                                    return ConvertValue(objTran.BodyData[iRowIndex].BodyExtra[iIndex].Tag, objType, iMasterType == -1 ? (iFieldId & 0xffffff) : iMasterType);
                            }
                        }
                        // A negative field id selects a screen field by its positive counterpart
                        // and returns the stored Value; a positive id returns Input instead. For
                        // example, -5 matches FieldId 5 and yields Value, while 5 matches FieldId
                        // 5 and yields Input.
                        if (objTran.BodyData[iRowIndex].Sales != null && objTran.BodyData[iRowIndex].Sales.ScreenData != null)
                        {

                            for (iIndex = 0; iIndex < objTran.BodyData[iRowIndex].Sales.ScreenData.Length; iIndex++)
                            {
                                if (iFieldId < 0)
                                {
                                    if (objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].FieldId == (-iFieldId & 0xffffff) || objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].FieldId == -iFieldId)
                                        return ConvertValue(objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].Value, objType, iMasterType);
                                }
                                else
                                {
                                    if (objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].FieldId == (iFieldId & 0xffffff) || objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].FieldId == iFieldId)
                                        return ConvertValue(objTran.BodyData[iRowIndex].Sales.ScreenData[iIndex].Input, objType, iMasterType);
                                }

                            }
                        }
                        break;
                }
            }
            return null;
        }

        #region ConvertValue
        /// <summary>
        /// Formats a raw stored value for display according to oDataType. Dates and date-times use
        /// the calendar from CalType, and times go through FConvert.IntToStringTime. Master lists
        /// become master names, string lists map a stored entry to the entry after it, and booleans
        /// are rewritten by FConvert.PrintBooleanAs using the report Print preference. Other data
        /// types come back unchanged, and any exception is swallowed, so the value is returned as
        /// it stands at that point.
        /// </summary>
        static private object ConvertValue(object oValue, MasterDataType oDataType, int iMasterType)
        {
            bool bYes = false;
            if (IsDontConvertField)
            {
                // Even in raw mode, a zero date prints as blank rather than "0".
                if (oDataType == MasterDataType.DateType && Convert.ToString(oValue) == "0")
                    return string.Empty;
                return oValue;
            }
            try
            {
                switch (oDataType)
                {
                    case MasterDataType.DateType:
                        oValue = new Date(Convert.ToInt32(oValue), CalType).ToString();
                        break;
                    case MasterDataType.TimeType:
                        oValue = FConvert.IntToStringTime(Convert.ToInt32(oValue));
                        break;
                    case MasterDataType.FDateTimeType:
                        oValue = new FDateTime(Convert.ToInt64(oValue), CalType);
                        break;
                    case MasterDataType.MasterListType:
                        oValue = GetMasterValue(iMasterType, Convert.ToInt32(oValue));
                        break;
                    case MasterDataType.StringListType:
                        // The list text is split on commas, and the entry right after the first
                        // one equal to the value is returned. With "1,Open,2,Closed" and oValue 2,
                        // the result is "Closed". A value absent from the list, or one matching
                        // only the last entry, stays as it was.
                        foreach (string str in GetMasterValue((int)MasterTypes.StringList, iMasterType).Split(','))
                        {
                            if (bYes)
                            {
                                oValue = str;
                                break;
                            }
                            if (str == Convert.ToString(oValue))
                                bYes = true;
                        }
                        break;
                    case MasterDataType.BooleanType:
                        FConvert.PrintBooleanAs((int)CurrentData.Instance.GetPreferenceValue(PreferenceCategories.ReportDesigns_Common, (int)ReportPref.Print), ref oValue, null);
                        break;
                }
            }
            catch
            {
            }
            return oValue;
        }
        #endregion

        #region  CalType
        /// <summary>
        /// This is a plain enum cast, so a missing CalendarType entry throws.
        /// </summary>
        public static CalendarType CalType
        {
            get
            {
                return (CalendarType)Application.Current.Properties["CalendarType"];
            }
        }
        #endregion
        /// <summary>
        /// Resolves a master id to display text with a blocking Transaction-service request that
        /// passes language 0. In raw mode without bConvert, the id is returned as text and no
        /// request is made. If the call returns nothing, an empty IdNamePair is used, so the result
        /// is that pair's default Name or Tag. IsMasterCode picks Tag over Name.
        /// </summary>
        public static string GetMasterValue(int iMasterTypeId, long iMasterId, bool bConvert = false)
        {
            if (IsDontConvertField && !bConvert)
                return Convert.ToString(iMasterId);
            IdNamePair objIDNamePair = new IdNamePair();
            // The argument order is master id, master type, then language.
            Output objOutput = CallServeRequest(TransMethods.GetMasterValue, iMasterId, iMasterTypeId, 0);
            if (objOutput != null)
            {
                if (objOutput.ReturnData != null)
                    objIDNamePair = (IdNamePair)objOutput.ReturnData;
            }
            if (!IsMasterCode)
                return objIDNamePair.Name;
            else
                return Convert.ToString(objIDNamePair.Tag);
        }

        /// <summary>
        /// Does the same lookup as GetMasterValue, but with an explicit language id and no raw-mode
        /// shortcut. The language also picks the result: Name for a positive id and Tag for 0 or
        /// less, regardless of IsMasterCode.
        /// </summary>
        public static string GetMasterCode(int iMasterTypeId, int iMasterId, int iLanguageId)
        {
            IdNamePair objIDNamePair = new IdNamePair();
            Output objOutput = CallServeRequest(TransMethods.GetMasterValue, iMasterId, iMasterTypeId, iLanguageId);
            if (objOutput != null)
            {
                if (objOutput.ReturnData != null)
                    objIDNamePair = (IdNamePair)objOutput.ReturnData;
            }

            if (iLanguageId > 0)
                return objIDNamePair.Name;
            else
                return Convert.ToString(objIDNamePair.Tag);
        }

        #region GetDefaultColumns
        /// <summary>
        /// These three methods differ only in the LinkType passed to
        /// RDDefault.GetTransactionColumns. The doc number is the link field unless
        /// GetLinkDefaultColumns is given another one.
        /// </summary>
        public static ReportColumn[] GetDefaultColumns()
        {
            RDDefault objRdDefault = new RDDefault();
            return objRdDefault.GetTransactionColumns(0, (int)LinkType.Block, (int)VTFIELDID.VTFIELDID_DOCNO);
        }

        public static ReportColumn[] GetLinkDefaultColumns(int iLinkField = (int)VTFIELDID.VTFIELDID_DOCNO)
        {
            RDDefault objRdDefault = new RDDefault();
            return objRdDefault.GetTransactionColumns(0, (int)LinkType.Link, iLinkField);
        }

        public static ReportColumn[] GetPendingLinkStatusColumns()
        {
            RDDefault objRdDefault = new RDDefault();
            return objRdDefault.GetTransactionColumns(0, (int)LinkType.PendingLinkStatus, (int)VTFIELDID.VTFIELDID_DOCNO);
        }
        #endregion

        #endregion

        #region Load Layout Records
        /// <summary>
        /// Picks the print layout for a voucher type and sub-report for the current user. Without a
        /// positive voucher type, or with no layouts, it returns 0. Otherwise the first layout
        /// whose Tag has bit 1 set (value 2) wins, falling back to the first layout. For example,
        /// Tags 0, 3, 2 select the second layout, since 3 &gt;&gt; 1 &amp; 1 is 1.
        /// </summary>
        static public int LoadLayoutId(int iVoucherType, int iSubReportId)
        {
            int iIndex = 0;
            int iLayoutId = 0;
            IdNamePair[] arrLayout = null;
            if (iVoucherType > 0)
            {
                // UserId comes from CurrentData rather than iUserId. The UInt32 conversion cannot
                // fail here because the voucher type was checked to be positive.
                arrLayout = (IdNamePair[])CallServeRequestRD(RDMethods.GetReportByVoucherTypeAndSubReportWithMaster, Convert.ToUInt32(iVoucherType), iSubReportId, CurrentData.Instance.UserId);
            }

            if (arrLayout != null && arrLayout.Length > 0)
            {
                iLayoutId = arrLayout[0].ID;
                for (iIndex = 0; iIndex < arrLayout.Length; iIndex++)
                {
                    if (((Convert.ToInt64(arrLayout[iIndex].Tag) >> 1) & 1) == 1)
                    {
                        iLayoutId = arrLayout[iIndex].ID;
                        break;
                    }
                }
            }
            return iLayoutId;
        }

        /// <summary>
        /// Fetches the report for a layout id such as one from LoadLayoutId. An id of 0 or less
        /// skips the request and returns null.
        /// </summary>
        static public _Reports LoadLayout(int iLayoutId, int iVoucherType)
        {
            _Reports objReports = null;
            if (iLayoutId > 0)
                objReports = (_Reports)CallServeRequestRD(RDMethods.GetReport, Convert.ToUInt32(iVoucherType), iLayoutId);
            return objReports;

        }
        #endregion
        /// <summary>
        /// Builds a short text describing a row's reservation. The reservation's type and its
        /// ReserveByBatch, ReserveByBin and ReserveByRMA flags decide which list subtype the object
        /// is cast to. The object must really be that subtype, or the as-cast yields null and the
        /// access throws. Empty lists, the batch-bin-RMA and bin-RMA combinations, and unknown
        /// types all give an empty string.
        /// </summary>
        private static string PrintReservationDetails(Reservations objReservations)
        {
            if (objReservations.ReserveType == (int)ReserveType.StockReservation)
            {
                if ((objReservations as StockReservationList).StockList.Count > 0)
                {
                    // string.Format receives already concatenated text, so it returns it as is:
                    // "Stock:" followed by the sum of all stock ReserveQty values.
                    return string.Format("Stock:" + (objReservations as StockReservationList).StockList.Sum(p => p.ReserveQty));
                }
            }
            else if (objReservations.ReserveType == (int)ReserveType.BatchReservation)
            {
                if (objReservations.ReserveByBatch)
                {
                    if (objReservations.ReserveByBin)
                    {
                        if (objReservations.ReserveByRMA)
                        {
                            // With batch, bin and RMA all set, the count is read but nothing is
                            // printed; the inner braces hold only the return.
                            int iCount = (objReservations as BatchReservationList).BatchList.Count;
                            {
                                return string.Empty;
                            }
                        }
                        else
                        {
                            if ((objReservations as BatchReservationList).BatchList.Count > 0)
                            {
                                // Entries with zero or negative ReserveQty are skipped. The comma
                                // is added by list position, not by whether text was already
                                // written, so when entry 0 is skipped the result reads like
                                // "Batch-Bin:,B2-X:5".
                                System.Text.StringBuilder strReserve = new System.Text.StringBuilder();
                                strReserve.Append("Batch-Bin:");
                                for (int i = 0; i < (objReservations as BatchReservationList).BatchList.Count; i++)
                                {
                                    if ((objReservations as BatchReservationList).BatchList[i].ReserveQty > 0.00m)
                                    {
                                        if (i > 0)
                                            strReserve.Append(",");
                                        strReserve.Append((objReservations as BatchReservationList).BatchList[i].BatchNo + "-");
                                        strReserve.Append((objReservations as BatchReservationList).BatchList[i].Bins + ":");
                                        strReserve.Append((objReservations as BatchReservationList).BatchList[i].ReserveQty);
                                    }
                                }
                                return strReserve.ToString();
                            }
                        }
                    }
                    else
                    {
                        if (objReservations.ReserveByRMA)
                        {
                            if ((objReservations as RMAReservationList).RMAList.Count > 0)
                            {
                                // Lists the selected RMA numbers, comma separated after "RMA:".
                                // Unselected entries are left out, but commas follow the same
                                // position rule as the batch-bin case.
                                System.Text.StringBuilder strReserve = new System.Text.StringBuilder();
                                strReserve.Append("RMA:");
                                for (int i = 0; i < (objReservations as RMAReservationList).RMAList.Count; i++)
                                {

                                    if ((objReservations as RMAReservationList).RMAList[i].Selected)
                                    {
                                        if (i > 0)
                                            strReserve.Append(",");
                                        strReserve.Append((objReservations as RMAReservationList).RMAList[i].RMANo);
                                    }
                                }
                                return strReserve.ToString();
                            }
                        }
                        else
                        {
                            if ((objReservations as BatchReservationList).BatchList.Count > 0)
                            {
                                // Writes BatchNo:Qty entries for positive quantities only, after
                                // the "Batch:" prefix.
                                System.Text.StringBuilder strReserve = new System.Text.StringBuilder();
                                strReserve.Append("Batch:");
                                for (int i = 0; i < (objReservations as BatchReservationList).BatchList.Count; i++)
                                {
                                    if ((objReservations as BatchReservationList).BatchList[i].ReserveQty > 0.00m)
                                    {
                                        if (i > 0)
                                            strReserve.Append(",");
                                        strReserve.Append((objReservations as BatchReservationList).BatchList[i].BatchNo + ":");
                                        strReserve.Append((objReservations as BatchReservationList).BatchList[i].ReserveQty);
                                    }
                                }
                                return strReserve.ToString();
                            }

                        }
                    }
                }
                else
                {
                    if (objReservations.ReserveByBin)
                    {
                        if (objReservations.ReserveByRMA)
                        {
                            return string.Empty;
                        }
                        else
                        {

                            if ((objReservations as BinReservationList).BinList.Count > 0)
                            {
                                // Writes Bins:Qty entries for positive quantities only, after the
                                // "Bin:" prefix.
                                System.Text.StringBuilder strReserve = new System.Text.StringBuilder();
                                strReserve.Append("Bin:");
                                for (int i = 0; i < (objReservations as BinReservationList).BinList.Count; i++)
                                {
                                    if ((objReservations as BinReservationList).BinList[i].ReserveQty > 0.00m)
                                    {
                                        if (i > 0)
                                            strReserve.Append(",");
                                        strReserve.Append((objReservations as BinReservationList).BinList[i].Bins + ":");
                                        strReserve.Append((objReservations as BinReservationList).BinList[i].ReserveQty);
                                    }
                                }
                                return strReserve.ToString();
                            }
                        }
                    }
                    else
                    {
                        // With neither batch nor bin set, the object is treated as an RMA list
                        // whether or not ReserveByRMA is set.
                        if ((objReservations as RMAReservationList).RMAList.Count > 0)
                        {
                            System.Text.StringBuilder strReserve = new System.Text.StringBuilder();
                            strReserve.Append("RMA:");
                            for (int i = 0; i < (objReservations as RMAReservationList).RMAList.Count; i++)
                            {

                                if ((objReservations as RMAReservationList).RMAList[i].Selected)
                                {
                                    if (i > 0)
                                        strReserve.Append(",");
                                    strReserve.Append((objReservations as RMAReservationList).RMAList[i].RMANo);
                                }
                            }
                            return strReserve.ToString();
                        }
                    }
                }
            }
            // Reached for types other than stock or batch reservations, and for any branch whose
            // list was empty.
            return string.Empty;
        }
    }
}
