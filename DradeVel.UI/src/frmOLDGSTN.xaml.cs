/*
 * Popup for editing an OLDGSTINDetails record, which holds an old GSTIN and an old state picked
 * from a state lookup. The constructor loads GST preferences for the current company and year and
 * closes the window if they are missing or unsaved. Otherwise it sets up the state lookup and
 * fills both fields from the passed object. Losing focus on the GSTIN box and changing the state
 * selection check input as it is entered, accepting only a GSTIN starting "25" and state ID 25. OK
 * writes the values back into the same object the caller passed, so the caller reads the results
 * from its own reference after the window closes.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for frmOLDGSTN.xaml
    /// </summary>
    public partial class frmOLDGSTN : FPopupWindow
    {
        BussinessEntities objBE = new BussinessEntities();
        BLPreferences objBLPref = new BLPreferences();
        public OLDGSTINDetails olddetails = new OLDGSTINDetails();
        string sError = string.Empty;
        public frmOLDGSTN(OLDGSTINDetails _olddetails)
        {
            InitializeComponent();
            int iYearId = GetiYearID.iYearID;
            int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
            // Preferences come back null on failure, with the reason left in sError through the
            // ref argument and shown in the else branch.
            GSTPreferences PrefDetails = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
            if (PrefDetails != null)
            {
                // An iCDId below 1 means preferences exist but were never saved; the return skips
                // the lookup setup and the assignment of olddetails at the end.
                if (PrefDetails.iCDId < 1)
                {
                    MessageBox.Show("First save GST Preferences.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.Close();
                    return;
                }
                foldState.TableView = String.Format("vmCore_State");
                foldState.Filter = String.Format("(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0");

                this.ftxtoldGSTIN.Text = _olddetails.oldgstin;
                // A null, empty or blank stored code selects ID 0, i.e. nothing; a non-numeric
                // code makes Convert.ToInt32 throw a FormatException.
                this.foldState.SelectedID = Convert.ToInt32(String.IsNullOrWhiteSpace(_olddetails.oldstatecd) ? "0" : _olddetails.oldstatecd);
            }
            else
            {
                MessageBox.Show(sError, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
            }
            this.olddetails = _olddetails;
        }

        /// <summary>
        /// Blank text is left alone. An invalid GSTIN is reported and cleared, which leaves length
        /// 0, so the prefix check below is skipped. A valid 15-character GSTIN whose first two
        /// characters are not "25" is also cleared.
        /// </summary>
        private void ftxtTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.ftxtoldGSTIN.Text))
            {
                if (!objBE.IsValidGSTIN(this.ftxtoldGSTIN.Text))
                {
                    MessageBox.Show("Invalid GSTIN.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.ftxtoldGSTIN.Clear();
                }
                if (this.ftxtoldGSTIN.Text.Length == 15)
                {
                    string sOld = this.ftxtoldGSTIN.Text.Substring(0, 2);
                    if (sOld != "25")
                    {
                        MessageBox.Show("Select proper GSTIN (i.e GSTIN contains Daman and Diu Territory only)", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                        this.ftxtoldGSTIN.Clear();
                    }
                }
            }
        }

        private void foptState_SelectedIDChanged(object sender, OptionArgs o)
        {
            if (foldState.SelectedID > 0)
            {
                // The first MandatoryValues entry of the selected row is shown as the state code
                // before the ID is checked, and it is cleared again if the ID is not 25.
                this.ftxtoldStateCode.Text = ((string[])foldState.MandatoryValues)[0].ToString();

                if (Convert.ToInt32(foldState.SelectedID) != 25)
                {
                    MessageBox.Show("Select proper State (i.e State name contains Daman and Diu Territory only)", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                    foldState.SelectedID = 0;
                    this.ftxtoldStateCode.Text = "";
                }
            }
            else
            {
                ftxtoldStateCode.Text = string.Empty;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sOldgstin = string.Empty;
                string OldState = string.Empty;
                string OldStateCode = string.Empty;

                // OK keeps only values that pass the same rules as the live checks: state ID
                // exactly 25, and a GSTIN of 15 characters starting "25". Anything else counts as
                // empty, so a 14-character GSTIN is treated as no GSTIN.
                if (Convert.ToInt32(foldState.SelectedID) == 25)
                {
                    // State name and state code both store the ID as text, so a valid selection
                    // gives "25" for each.
                    OldState = Convert.ToString(foldState.SelectedID);
                    OldStateCode = Convert.ToString(foldState.SelectedID);
                }
                if (this.ftxtoldGSTIN.Text.Length == 15)
                {
                    string sOld = this.ftxtoldGSTIN.Text.Substring(0, 2);
                    if (sOld == "25")
                    {
                        sOldgstin = this.ftxtoldGSTIN.Text;
                    }
                }

                // If exactly one side is filled, the entry is rejected and the window stays open;
                // both empty or both filled pass.
                if (sOldgstin != "" && OldStateCode == "")
                {
                    MessageBox.Show("Old State Name mandatory.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (sOldgstin == "" && OldStateCode != "")
                {
                    MessageBox.Show("Old GSTIN is mandatory.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }


                this.olddetails.oldgstin = sOldgstin;
                // Empty values are stored as "0", so clearing both gives oldgstin "" with state
                // name and code "0", which matches the constructor's "0" default for a blank code.
                this.olddetails.oldstatename = OldState == "" ? "0" : OldState;
                this.olddetails.oldstatecd = OldStateCode == "" ? "0" : OldStateCode;

                this.Close();
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
