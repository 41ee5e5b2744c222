using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.Masters.DataStructs;
using GlobalPref = Focus.Conn.GlobalPref;

namespace Focus.Company.UI.MIgration
{
    /// <summary>
    /// Migrates a company of the older program: the older program's company list (its companies
    /// file, read as companies) shows the companies, and the one picked is migrated by the
    /// masters service (MastersMethods.MigrateCompany with the company and the folder of the
    /// file; the company goes as the masters' MigrationCompanyList). objCompany is the migrated
    /// company.
    /// </summary>
    public partial class wndMigration : Window
    {
        public wndMigration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The company that was migrated.
        /// </summary>
        public company objCompany { get; private set; }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog objDialog = new System.Windows.Forms.OpenFileDialog())
            {
                objDialog.Filter = "XML (*.xml)|*.xml";
                if (objDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                lblError.Text = string.Empty;
                try
                {
                    using (StreamReader objReader = new StreamReader(objDialog.FileName))
                        tvCompanies.ItemsSource = ((companies)new XmlSerializer(typeof(companies)).Deserialize(objReader)).company;
                    txtCompanyFile.Text = objDialog.FileName;
                }
                catch (Exception ex)
                {
                    lblError.Text = ex.Message;
                }
            }
        }

        private void btnMigrate_Click(object sender, RoutedEventArgs e)
        {
            company objSelected = tvCompanies.SelectedItem as company;
            if (objSelected == null)
            {
                lblError.Text = GlobalPref.GetResourceValueResx("msgSelectCompany");
                return;
            }
            try
            {
                // The folder ends with its separator: the migration names the files exported beside
                // the companies file (UserDetails.xml, SettingToXML.xml) by appending them.
                Output objOutput = Connection.CallServeRequest(ServiceType.Master, MastersMethods.MigrateCompany, ToMigrationCompany(objSelected),
                    Path.GetDirectoryName(txtCompanyFile.Text) + Path.DirectorySeparatorChar);
                if (!string.IsNullOrEmpty(objOutput.Message))
                {
                    lblError.Text = objOutput.Message;
                    return;
                }
                objCompany = objSelected;
                DialogResult = true;
            }
            catch (Exception ex)
            {
                lblError.Text = ex.Message;
            }
        }

        /// <summary>
        /// The company of the companies file as the migration takes it: its code, accounting date,
        /// first day of the week, currencies by name and its tag names as the masters to create
        /// (the name also its alias).
        /// </summary>
        internal static MigrationCompanyList ToMigrationCompany(company objCompany)
        {
            return new MigrationCompanyList
            {
                CompanyCode = objCompany.CompanyCode,
                CalType = CalendarType.Gregorian,
                AccountingDate = objCompany.AccountingDate,
                iDayOfWeek = (short)objCompany.WeekStartsOn,
                Currencies = (objCompany.Currencies ?? new Currency[0]).Select(p => p.Name).ToArray(),
                MasterName = (objCompany.TagNames?.TabNames ?? new List<string>()).Select((p, i) => new IdNamePair(i, p, "")).ToArray(),
                bMaintainInForeign = objCompany.bMaintainInForeign
            };
        }
    }
}
