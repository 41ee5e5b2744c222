/*
 * Modal sign-in dialog that renews a session. It prefills the stored user name and sends the
 * credentials, machine details and current company to the security service's ChangeCompanySession
 * method. On success, or on a disabled-login status, it stores the returned SessionId in the
 * application properties and closes with DialogResult true. Other statuses show a message looked
 * up in resources and keep the dialog open, while the close button shuts the whole application
 * down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;

namespace Focus.Conn
{
    /// <summary>
    /// Interaction logic for wndLogin.xaml
    /// </summary>
    public partial class wndLogin : FControls.FPopupWindow
    {
        public wndLogin()
        {
            InitializeComponent();
            
            // Convert.ToString turns a missing UserName into an empty string, so the caret line
            // below never reads null.
            txtUsername.Text = Convert.ToString(Application.Current.Properties["UserName"]);
            txtUsername.Focus();
            txtUsername.CaretIndex = txtUsername.Text.Length;

        }

        private void btnSign_in_Click(object sender, RoutedEventArgs e)
        {            
            lblError.Text = string.Empty;

            // The numbered arguments travel positionally in Params, so their order is part of the
            // call; only the user name is trimmed, and the password is sent as typed.
            global::Focus.Security.DataStructs.LoginStruct objstruct = (global::Focus.Security.DataStructs.LoginStruct)CallServeRequestSecurity(
                global::Focus.Common.DataStructs.SecurityMethods.ChangeCompanySession, //1
                txtUsername.Text.Trim(), //2
                txtPassword.Text, //3
                Environment.UserDomainName, //4
                Environment.MachineName, //5
                DateTime.Now, //6
                Convert.ToInt32(Application.Current.Properties["CompId"]) // 7
                ).ReturnData;
            if (objstruct.Status != Security.DataStructs.LoginStatus.LoginDisabled)
            {
                
            

                if (objstruct.Status == global::Focus.Security.DataStructs.LoginStatus.LoginSuccessfull)
                {
                    System.Windows.Application.Current.Properties["SessionId"] = objstruct.SessionId;

                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    // The resource key is built from the enum name, so a LoginPasswordInvalid
                    // status looks up msgLoginPasswordInvalid; a missing resource leaves the label
                    // empty.
                    lblError.Text = Convert.ToString(TryFindResource(string.Format("msg{0}", objstruct.Status)));
                }


            }


            // Runs after the message above and overwrites it, so on the final invalid-password
            // attempt only the last-attempt warning shows.
            if (objstruct.Status == global::Focus.Security.DataStructs.LoginStatus.LoginPasswordInvalid && objstruct.bLastAttempt)
                lblError.Text = Convert.ToString(this.TryFindResource("msgLastAttempt"));

            // A disabled status also stores the returned SessionId and closes with DialogResult
            // true, the same outcome as a successful login.
            if (objstruct.Status == global::Focus.Security.DataStructs.LoginStatus.LoginDisabled) 
            {
                System.Windows.Application.Current.Properties["SessionId"] = objstruct.SessionId;

                    this.DialogResult = true;
                    this.Close();
                
            }
           

        }

        private global::Focus.Common.DataStructs.Output CallServeRequestSecurity(params object[] arrParams)
        {
            Input objInput = new Input();
            objInput.Params = arrParams;

            return Connection.ServeRequest(global::Focus.Common.DataStructs.ServiceType.Security, objInput);

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not just this dialog.
            System.Windows.Application.Current.Shutdown();
        }
    }
}
