/*
 * Handles two login-window actions. The first asks the server for hidden companies, using the
 * typed user name and encrypted password, and merges them by Code into the company grid. The
 * second opens the database configuration dialog after admin authentication. The merge shares
 * m_objCompanyList, m_objhiddenCompanieslst and m_objhiddenCompanieslsttemp with the rest of the
 * window, so the previous call's hidden list is remembered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.Data.Common;
using Focus.Common.Extensions;
using System.Resources;
using System.Windows.Threading;
using Focus.Conn;
using GlobalPref = Focus.Conn.GlobalPref;
using Focus.Common.DataStructs;
using Focus.Common.Constants;
using Focus.Common;
using Focus.Company.DataStructs;
using Focus.ServerSetting.UI;
using Focus.Masters.DataStructs;
using FControls;

namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndNewLogin.xaml
    /// </summary>

    #region Public Class 'wndNewLogin'

    public partial class wndNewLogin : Window, INotifyPropertyChanged
    {
        #region Answers

        private void btnShowCompanies_Click(object sender, RoutedEventArgs e)
        {
            // Invalid input stops the handler before any server call.
            if (IsValidData() == false)
                return;
            Output outReturn = null;
            outReturn = Connection.CallServeRequest(
                (ServiceType)ServiceType.Company,
                (CompanyMethods)CompanyMethods.GetHiddenCompanyList,
                txtUserName.Text,
                (Encryption.Encrypt(txtPWD.Password.Trim().ToCharArray()))
            );

            string strError = outReturn.Message;
            m_objhiddenCompanieslst = (List<CompanyList>)outReturn.ReturnData;

            // The merge works on a copy; a null company array starts an empty list.
            List<CompanyList> objCompanyList = (m_objCompanyList != null) ? m_objCompanyList.ToList<CompanyList>() : new List<CompanyList>();

            if (m_objhiddenCompanieslst != null && strError == string.Empty)
            {
                if (m_objhiddenCompanieslst.Count == 0)
                {
                    // An empty answer removes the entries that the previous call's result added to
                    // the list.
                    if (m_objhiddenCompanieslsttemp.Count > 0)
                    {
                        for (int i = 0; i < m_objhiddenCompanieslsttemp.Count; i++)
                        {
                            objCompanyList.Remove(m_objhiddenCompanieslsttemp[i]);
                        }
                    }
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("AGK_NoHiddenCompaniesFound"), this.Title, MessageBoxButton.OK);
                }
                // Keeps this result so a later empty answer can strip these entries again.
                m_objhiddenCompanieslsttemp = m_objhiddenCompanieslst;
                for (int i = 0; i < m_objhiddenCompanieslst.Count; i++)
                {

                    // Skips a hidden company whose Code already appears, so a code already in the
                    // grid is never shown twice.
                    if ((from p in objCompanyList where p.Code == m_objhiddenCompanieslst[i].Code select p).Count() == 0)
                        objCompanyList.Add(m_objhiddenCompanieslst[i]);
                }
                m_objCompanyList = objCompanyList.ToArray();
                BindDataToCompanyGrid(objCompanyList.ToArray<CompanyList>());
            }
            else
            {
                // Runs when the return data is null or the message is non-empty.
                FMessageBox.Show(strError, this.Title, MessageBoxButton.OK);
            }

        }

        private object GetProtectedCompanies()
        {
            return null;
        }
        #endregion Answers

        #region Design Implementation

        // Set Database configuration
        private void btnDBCongiguration_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The configuration dialog opens only after admin authentication returns true, and the
            // application event is raised only when the dialog returns true.
            if (wndAdminLogin.OpenAdminAuthentication(false) == true)
            {
                wndDBConfigration wndDBConfigration = new wndDBConfigration();
                var result = wndDBConfigration.ShowDialog();
                if (result == true)
                {
                    GlobalPref.AppEvents.OnApplicationEvents(new ApplicationEventsArgs(AplicationEvents.FormClosed));
                }
            }
        }
        #endregion Design Implementation
    }
    #endregion Public Class 'wndNewLogin'
}
