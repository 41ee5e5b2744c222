/*
 * Shows one checkbox per filter field in the tree passed in, each ticked from the field's
 * IsDefault, and pairs every checkbox with its field and the IdNameTag to report. OK writes every
 * tick back into IsDefault and collects the ticked tags into ExistingScreenFields before closing
 * with Result true. Cancel closes with Result false and ExistingScreenFields still null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// wndLoadDefaultFilter for wndFilterAdvExt's tree of fields. A parent without its own field
    /// stands for its children: its first child is listed under the parent's title, later children
    /// under FilterCommon.GetMasterControlHeader. OK writes ExistingScreenFields entries in the
    /// form wndFilterAdvExt matches them: ID the field id, Tag the parent's id (the item's own id
    /// without a parent), Name the header.
    /// </summary>
    public partial class wndLoadDefaultFilterExt : Window
    {
        private List<ComboTreeViewModel> m_arrDataSource;
        /// <summary>
        /// Rows in display order, written only by AddRow. btnOk_Click reads each tuple's checkbox,
        /// field and prepared tag.
        /// </summary>
        private List<Tuple<CheckBox, FilterClass.DynamicFilterFields, IdNameTag>> m_lstRows =
            new List<Tuple<CheckBox, FilterClass.DynamicFilterFields, IdNameTag>>();

        public wndLoadDefaultFilterExt(List<ComboTreeViewModel> arrDataSource, wndFilterAdvExt objParent)
        {
            InitializeComponent();
            m_arrDataSource = arrDataSource;
            this.Owner = Window.GetWindow(objParent);
            foreach (ComboTreeViewModel ctvm in m_arrDataSource)
            {
                // A top item with no field of its own is a parent, and a parent with no children
                // adds nothing.
                if (ctvm.DynamicField == null)
                {
                    if (ctvm.Children == null || ctvm.Children.Count == 0)
                        continue;
                    // The first child's row gets the parent's title and the parent's own Id as its
                    // Tag. Its field isn't checked here, because AddRow drops null fields.
                    AddRow(ctvm.Children[0].DynamicField, ctvm.Title, ctvm.Id);
                    for (int j = 1; j < ctvm.Children.Count; j++)
                    {
                        ComboTreeViewModel child = ctvm.Children[j];
                        // Later children with no field are skipped.
                        if (child.DynamicField != null)
                            AddRow(child.DynamicField, FilterCommon.GetMasterControlHeader(ctvm.Title, child.DynamicField),
                                child.Parent == null ? child.Id : child.Parent.Id);
                    }
                }
                else
                    AddRow(ctvm.DynamicField, ctvm.DynamicField.FieldHeader, ctvm.Parent == null ? ctvm.Id : ctvm.Parent.Id);
            }
        }

        private void AddRow(FilterClass.DynamicFilterFields fld, string strHeader, int iTag)
        {
            // A parent whose first child has no field therefore lists only its later children.
            if (fld == null)
                return;
            CheckBox chk = new CheckBox();
            chk.Content = strHeader;
            chk.IsChecked = fld.IsDefault;
            chk.Margin = new Thickness(2);
            stkFields.Children.Add(chk);
            m_lstRows.Add(Tuple.Create(chk, fld, new IdNameTag(fld.Id, strHeader, iTag)));
        }

        public int ScreenId { get; set; }
        public bool Result { get; private set; }
        public List<IdNameTag> ExistingScreenFields { get; private set; }
        public List<ComboTreeViewModel> GetDataSource { get { return m_arrDataSource; } }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ExistingScreenFields = new List<IdNameTag>();
            foreach (var row in m_lstRows)
            {
                // Unticked rows clear IsDefault, so after OK the field objects in the tree held by
                // GetDataSource match the dialog.
                row.Item2.IsDefault = row.Item1.IsChecked == true;
                if (row.Item2.IsDefault)
                    ExistingScreenFields.Add(row.Item3);
            }
            // Only OK sets Result, so any other way of closing leaves it false.
            Result = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
