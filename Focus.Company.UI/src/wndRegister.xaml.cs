/*
 * Registers a product id against a disc id by sending plain HTTP GET requests to a registration
 * web service. Submitting runs three requests in order. It first checks that the server's product
 * id for the disc matches the one given to the constructor, then checks the server date against
 * the stored disc expiry, then sends the registration and maps the numeric reply to a resource
 * message. The disc id comes from a CDID object in application properties when one is present,
 * otherwise from the text box. Regenerating asks the server to write a new file for the typed disc
 * id, then downloads and shows a file from a fixed path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Net;
using System.IO;

using FControls;
using Focus.Common.DataStructs;

namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndRegister.xaml
    /// </summary>
    public partial class wndRegister : FPopupWindow
    {
        public wndRegister(string strProductId)
        {
            // The field is set before InitializeComponent and then copied into the product id box,
            // which the register request later reads back.
            m_strProductId = strProductId;
            InitializeComponent();
            this.txtProductId.Text = m_strProductId;

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Private variables

        /// <summary>
        /// Product id supplied by the caller. Submit compares the server's trimmed reply for the
        /// disc id against it exactly, so surrounding spaces here cause a mismatch.
        /// </summary>
        private string m_strProductId = string.Empty;

        #endregion

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            HttpWebResponse response = null;
            string Pagesource = string.Empty;
            // This is a direct cast, so the property must hold a CDID or null; anything else
            // throws InvalidCastException.
            Focus.Common.DataStructs.CDID oCDID = (Common.DataStructs.CDID)Application.Current.Properties["CDID"];
            string CDID = txtCompactDiscId.Text;
            // Without a stored CDID object the window sets its dialog result to false and closes.
            // If OpenComp is false the application is shut down and the handler returns; if it is
            // true, execution falls through and the typed disc id is used for all three requests.
            // Casting OpenComp to bool throws if the property is missing.
            if (oCDID == null)
            {
                DialogResult = false;
                this.Close();
                if (!(bool)Application.Current.Properties["OpenComp"])
                {
                    Application.Current.Shutdown();
                    return;
                }
            }
            else
            {
                // A stored CDID overrides whatever was typed into the disc id box.
                CDID = oCDID.CDIDValue;
            }

            // Get Prod Id for CD-Id
            response = (WebRequest.Create(string.Format(@"http://www.registration.example:6000/focus/servlet/focus.newregister2?type=getprodid&cdid={0}",
                ((CDID.Length > 0) ? CDID : "DEFAULT_CDID"))) as HttpWebRequest).GetResponse() as HttpWebResponse;
            // GetResponse throws WebException for error status codes instead of returning, so the
            // status checks in these blocks only see replies the framework treats as successful.
            using (response)
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string strRes = new StreamReader(((HttpWebResponse)response).GetResponseStream()).ReadToEnd();
                    // A mismatch warns and may shut down the application, but no return follows,
                    // so the expiry and registration requests still run. A match just displays the
                    // reply.
                    if (strRes.Trim() != m_strProductId)
                    {
                        MessageBox.Show("CDID and ProductId doesn't match.");
                        if (!(bool)Application.Current.Properties["OpenComp"])
                        {
                            Application.Current.Shutdown();
                        }
                    }
                    else
                    {
                        MessageBox.Show(strRes);
                    }
                }
            }

            // Check for Expiry date
            response = (WebRequest.Create(string.Format(@"http://www.registration.example:6000/focus/servlet/focus.newregister2?type=getdate")) as HttpWebRequest).GetResponse() as HttpWebResponse;
            using (response)
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string strRes = new StreamReader(((HttpWebResponse)response).GetResponseStream()).ReadToEnd();
                    // The server date is expected as three dash-separated parts in day-month-year
                    // order. Fewer than three parts make the indexing throw, and non-numeric parts
                    // make Convert.ToInt32 throw.
                    string[] splitres = strRes.Split('-');
                    // For a reply with parts 'dd', 'mm' and 'yyyy', the date is built with year
                    // splitres[2], month splitres[1] and day splitres[0]. It is moved one day
                    // forward, converted with Date.DateToInt and compared to the stored expiry
                    // value. The check is skipped when no CDID object is stored, since there is
                    // then no expiry to compare.
                    if (oCDID != null && Date.DateToInt(new DateTime(Convert.ToInt32(splitres[2]), Convert.ToInt32(splitres[1]), Convert.ToInt32(splitres[0])).AddDays(1)) > oCDID.Expiry.Value)
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("msgCdIdLicencehasexpired"));
                        // This shutdown does not depend on OpenComp, unlike the other two exits.
                        Application.Current.Shutdown();
                    }
                }
            }

            // Register
            string strCdidPwd = txtCdidPwd.Text;
            // An empty disc id or password, or a product id that is empty after trimming, is
            // replaced by a fixed literal in the query. The product id itself is sent untrimmed.
            string strProductId = txtProductId.Text;

            response=(WebRequest.Create(string.Format(@"http://www.registration.example:6000/focus/servlet/focus.newregister2?type=register&RequestFrom=exe&cdid={0}&pass={1}&prodid={2}",
                ((CDID.Length>0)?CDID:"DEFAULT_CDID")
                ,((strCdidPwd.Length>0)?strCdidPwd:"DEFAULT_PASSWORD")
                ,((strProductId.Trim().Length > 0) ? strProductId : "DEFAULT_PRODUCT_ID")
                )) as HttpWebRequest).GetResponse() as HttpWebResponse;
            using(response)
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string strRes = new StreamReader(((HttpWebResponse)response).GetResponseStream()).ReadToEnd();
                    // The raw reply is shown first, then its trimmed code selects a localized
                    // message, so each known code produces two message boxes. Any other reply
                    // shows only the raw text.
                    MessageBox.Show(strRes);
                    switch(strRes.Trim())
                    {
                        case "101": // Invalid Login Name or password
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgInvalidLoginNameorPassword"));
                            break;
                        case "102": // Login name already existing.
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgLoginNamealreadyExisting"));
                            break;
                        case "103": // CDID is invalid or not existing.
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgCdIdisInvalidornotExisting"));
                            break;
                        case "104": // The Registration of this CDID is already done
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgTheRegistrationofthisCdIdisalreadydone"));
                            break;
                        case "105": // Invalid password
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgInvalidPassword"));
                            break;
                        case "106": // CDID has been Disabled
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgTheCdIdisDisabled"));
                            break;
                        case "107": // CDID is Valid but, Not registered
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgTheCdIdisValidbutnotregisteredpleaseclickonregistertoregistertheCdId"));
                            break;
                        case "108": // Productid is already issued to other CDID
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgTheProductIdisalreadyIssued"));
                            break;
                        case "109": // When the password not matching of the existing user
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgInvalidPassword"));
                            break;
                        case "110": // Successfully ProductId is generated
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgInfgeneratedsuccessully"));
                            // After a successful generation, a second request fetches the file
                            // from a fixed path that does not depend on the disc id used above,
                            // and shows its contents.
                            using (HttpWebResponse  response2 = (WebRequest.Create(string.Format(@"http://www.registration.example/NewInfs/SAMPLE_CDID/focusreg.fif")) as HttpWebRequest).GetResponse() as HttpWebResponse)
                            {
                                if (response2.StatusCode == HttpStatusCode.OK)
                                {
                                    string strInfFile = new StreamReader(response2.GetResponseStream()).ReadToEnd();
                                    MessageBox.Show("Inf Downloaded:"+strInfFile);
                                }
                            }
                            break;
                        case "111": // Successfully logged in:
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgSuccessfullyLoggedIn"));
                            break;
                        case "112": // "The CDID or ProductId or Uninstallcode is invalid";
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgTheCdIdorProductIdorUninstallcodeisinvalid"));
                            break;
                        case "113": // Successfully Uninstalled
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgSuccessfullyUninstalled"));
                            break;
                        case "114":
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgLoginSuccessfullyCreated"));
                            break;
                        case "115":
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgHaveSpecialRightsandProductIdalreadyExists"));
                            break;
                        case "116": // Inf not generated
                            MessageBox.Show(GlobalPref.GetResourceValueResx("msgInfnotGenerated"));
                            break;
                    }
                }
            }

        }

        private void btnRegenerate_Click(object sender, RoutedEventArgs e)
        {
            HttpWebResponse response = null;
            string Pagesource = string.Empty;
            // Unlike submit, this handler always uses the typed disc id and ignores any CDID
            // object in application properties.
            string CDID = txtCompactDiscId.Text;
            // Any exception from creating, sending or reading the requests is caught and
            // discarded, so a failure ends the handler with no message.
            try
            {
                response = (WebRequest.Create(string.Format(@"http://www.registration.example:6000/focus/servlet/focus.createInf3?Type=writeInf&CdId={0}&RequestFrom=Application",
                ((CDID.Length > 0) ? CDID : "DEFAULT_CDID"))) as HttpWebRequest).GetResponse() as HttpWebResponse;
                using (response)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        string strRes = new StreamReader(((HttpWebResponse)response).GetResponseStream()).ReadToEnd();

                        MessageBox.Show(strRes);

                        // downadload inf file
                        if (strRes != null)
                        {
                            // The download path is fixed and does not include the disc id sent in
                            // the first request.
                            using (HttpWebResponse response2 = (WebRequest.Create(string.Format(@"http://www.registration.example/NewInfs/SAMPLE_CDID/focusreg.fif")) as HttpWebRequest).GetResponse() as HttpWebResponse)
                            {
                                if (response2.StatusCode == HttpStatusCode.OK)
                                {
                                    string strInfFile = new StreamReader(response2.GetResponseStream()).ReadToEnd();
                                    // The resource text is used as a prefix, and the whole file
                                    // content is appended to it in one message box.
                                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgInfDownloaded") + strInfFile);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
