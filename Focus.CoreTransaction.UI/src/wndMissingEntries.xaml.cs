/*
 * Popup that lists bank data rows in a grid and lets the user raise a voucher for the current row.
 * Choosing a voucher type narrows the voucher picker through a filter. Raising fetches the general
 * voucher fields from the Transactions service, keeps the cheque-flagged ones, and opens a
 * transaction window prefilled with a header and one body line carrying the row's amount. Both
 * pickers read the same vouchers table for the company's current year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.ComponentModel;

using FControls;
using Focus.TranSettings.DataStructs;
using Focus.Common.DataStructs;
using Focus.Conn;

using Focus.Security.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;



namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndMissingEntries.xaml
    /// </summary>
    public partial class wndMissingEntries : FPopupWindow
    {
        List<IDName> lstVoucherTypes = new List<IDName>();
               

        public BankData[] arrBankData { get; set; }


        public wndMissingEntries(BankData[] arrBankData)
        {
            InitializeComponent();
            this.arrBankData = arrBankData;
            GetBankData();
        }

        private void GetBankData()
        {
            
            grdMEntries.ItemsSource = arrBankData;

            // The table name is the fixed prefix followed by the company's year ID.
            optVoucherTypes.TableView = "cCore_Vouchers_" + FConvert.GetYearId(GlobalPref.CompId);
            optVouchers.TableView = "cCore_Vouchers_" + FConvert.GetYearId(GlobalPref.CompId); 

            
        }

        /// <summary>
        /// Returns the enum value's DescriptionAttribute text, or its name when it has none. A
        /// combined flags value with no matching field makes GetField return null, and
        /// GetCustomAttribute then throws; the catch shows the message and returns an empty string.
        /// </summary>
        string GetEnumDescription(Enum Type)
        {
            try
            {

                System.ComponentModel.DescriptionAttribute attr =
                              Attribute.GetCustomAttribute(Type.GetType().GetField(Type.ToString()), typeof(DescriptionAttribute)) as DescriptionAttribute;

                if (attr != null)
                {
                    return attr.Description.ToString();
                }

                return Type.ToString();
            }
            catch (Exception e)
            {
                FMessageBox.Show(e.Message);
                return string.Empty;
            }
        }

         private void btnRaiseVoucher_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A voucher type ID of 0 passes this check, while the voucher check below requires
                // an ID above 0; either failure shows a message and stops.
                if (optVoucherTypes.SelectedID < 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoVType").ToString(), GlobalPref.GetResourceValueResx("msgMissingEntries").ToString(), MessageBoxButton.OK);
                    return;
                }
                 if (optVouchers.SelectedID <= 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoVchr").ToString(), GlobalPref.GetResourceValueResx("msgMissingEntries").ToString(), MessageBoxButton.OK);
                    return;
                }

               
                VWVoucherFields[] arrHeaderTags = null;



                // Any non-null Message in the reply is shown and stops the raise.
                Output hTags = Connection.CallServeRequest(ServiceType.Transactions, TransMethods.GetVoucherFields, VTTYPE.VTGENERAL, GlobalPref.CompId, GlobalPref.LogId);
                if (hTags.Message != null)
                {
                    FMessageBox.Show(hTags.Message);
                    return;
                }
                arrHeaderTags = (VWVoucherFields[])hTags.ReturnData;

                // Keeps only fields whose iFieldId shares a set bit with the Cheque flag.
                arrHeaderTags = (from p in arrHeaderTags where (p.iFieldId & (int)VCBIT.Cheque) > 0 select p).ToArray();

                // If the grid has no current row, nothing opens and no message is shown.
                BankData row = grdMEntries.CurrentItem as BankData;
                
              if(row!=null)
             {
               // Each kept field becomes an ID/name pair with an empty tag; these pairs form the
               // header extras.
               var val=  (from p in arrHeaderTags select new IdNamePair{ ID=p.iFieldId, Name=p.sFieldName,Tag = string.Empty}).ToList<IdNamePair>();

               global::Focus.Transactions.DataStructs.Transaction objTransaction = new global::Focus.Transactions.DataStructs.Transaction();

               // The selected voucher's ID becomes the header's VoucherType; if GetTransHeader
               // fails, the header is null.
               objTransaction.Header = GetTransHeader(optVouchers.SelectedID);

               objTransaction.HeaderExtra = val.ToArray();


               List<TransBody> lstBody = new List<TransBody>();

               // One body line holds the row amount and its negation, so the two sum to zero; for
               // example, 250 gives {250, -250}.
               lstBody.Add(new TransBody()
               {
                   Amounts = new decimal[2] { row.Amount, (-row.Amount) },
                   OriginalAmounts = new decimal[2] { row.Amount, (-row.Amount) },
               });

               objTransaction.BodyData = lstBody.ToArray<TransBody>();

               // The transaction view is hosted as the content of a new modal popup.
               FPopupWindow fp = new FPopupWindow();

               wndTransactions frm = new wndTransactions(objTransaction);
               fp.Content = frm;           
               fp.ShowDialog();
             }
                 

            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message); 
            }

        }

         /// <summary>
         /// Builds a header stamped with the current user's name and ID and today's date as an int
         /// in the configured calendar. On an exception it shows the message and returns null.
         /// </summary>
         private global::Focus.Transactions.DataStructs.TransHeader GetTransHeader(int iVoucherType)
         {
             try
             {
                 return new global::Focus.Transactions.DataStructs.TransHeader()
                 {

                     CreatedByUser = GlobalPref.UserName,
                     CreatedDate = (int)new Date().GetToday(GlobalPref.CalenderType),
                     VoucherType = iVoucherType,
                     EnteredBy = GlobalPref.UserId,
                 };
 
             }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgMissingEntries").ToString(), MessageBoxButton.OK);
                return null;
            }
             
         }






         /// <summary>
         /// Only a positive type ID applies a filter: it keeps vouchers whose iVoucherType masked
         /// with 0xff00 equals the selected ID. For example, ID 512 matches iVoucherType 515, since
         /// 515 &amp; 0xff00 is 512.
         /// </summary>
         private void optVoucherTypes_SelectionChanged(object sender, OptionArgs o)
         {
             try
             {
                 if (optVoucherTypes.SelectedID > 0)
                 {
                     optVouchers.Text = "";
                     // Resetting to -1 makes the raise check, which needs an ID above 0, fail
                     // until a new voucher is picked.
                     optVouchers.SelectedID = -1;
                     optVouchers.Filter = string.Format("iVoucherType&0xff00={0}", optVoucherTypes.SelectedID);
                 }
             }
             catch (Exception ex)
             {
                 FMessageBox.Show(ex.Message);
             }

         }

         private void btnClose_Click(object sender, RoutedEventArgs e)
         {
             this.Close();
         }
    }
}
