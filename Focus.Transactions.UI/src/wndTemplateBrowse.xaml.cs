/*
 * Lets the user pick one template from a list of IdNamePair entries, narrowing the list by a
 * search text, and on OK stores the chosen entry's ID in TemplateId with a true DialogResult. The
 * caller fills the list through AllDocSet and reads TemplateId once the dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.Transactions.DataStructs; 

namespace Focus.Transactions.UI
{
    public partial class wndTemplateBrowse : FControls.FPopupWindow
    {
        private List<IdNamePair> lstItems = new List<IdNamePair>();
        public IdNamePair[] AllDocSet
        {
            get { return lstItems.ToArray(); }
            // Each assignment appends to the entries already held rather than replacing them, then
            // rebinds the list to a fresh array of everything held so far.
            set
            {
                lstItems.AddRange(value);
                m_lstItems.ItemsSource = lstItems.ToArray();
            }
        }
        public int TemplateId { get; set; }
        public wndTemplateBrowse()
        {
            InitializeComponent();
            // At this point nothing has been assigned, so the list starts bound to an empty array.
            m_lstItems.ItemsSource = AllDocSet;
            m_lstItems.DisplayMemberPath = "Name";
            m_lstItems.SelectedValuePath = "Id";

        }
        private void txtSearch_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (txtSearch.Text.Length > 0)
            {
                IdNamePair[] allItems = AllDocSet;
                if (allItems != null)
                {
                    // The match is case-sensitive and can fall anywhere in the name, so "inv"
                    // finds "Sales invoice" but not "Invoice".
                    allItems = allItems.Where(p => p.Name.Contains(txtSearch.Text)).ToArray();
                    m_lstItems.ItemsSource = allItems.ToArray();
                }
            }
            else
                m_lstItems.ItemsSource = AllDocSet;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the dialog closes with DialogResult false and TemplateId
            // keeps its previous value.
            if (m_lstItems.SelectedItem != null)
            {
                this.TemplateId = (m_lstItems.SelectedItem as IdNamePair).ID;
                this.DialogResult = true;
            }
            else
                this.DialogResult = false;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
