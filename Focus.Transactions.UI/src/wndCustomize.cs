/*
 * The selected list starts with the existing layout's columns, and each item keeps its original
 * _Column in Tag. The available list is filled only when the window loads, because DefaultFields
 * and TransactionFields are set after construction. The buttons move fields between the lists and
 * reorder them, and AddColumn stops duplicates and the group heading from getting in. OK turns the
 * selected items into _Column entries, writes them into the report, saves it through the report
 * service and stores the returned id in LayoutId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using FControls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The column layout of a report as the links screen customises it: the columns picked
    /// from the report's default fields and the voucher's fields, in order, under a layout name;
    /// OK saves the layout through the report service (RDMethods.SaveReportLayout) and keeps the
    /// id it answers in LayoutId.
    /// </summary>
    public class wndCustomize : FPopupWindow
    {
        private readonly ListBox lstAvailable = new ListBox();
        private readonly ListBox lstSelected = new ListBox();
        private readonly TextBox txtName = new TextBox();
        private readonly _Reports m_objReport;

        public wndCustomize(_Reports objReport)
        {
            // A null report is replaced by an empty one, so the writes to Name and Layout in
            // btnOk_Click always have an object to work on.
            m_objReport = objReport ?? new _Reports();
            Title = "Customize";
            Width = 560;
            Height = 420;

            // The grid has three rows: the name, the two lists, and the buttons. The middle
            // auto-width column holds the move buttons between the lists.
            Grid grdMain = new Grid();
            grdMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdMain.RowDefinitions.Add(new RowDefinition());
            grdMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdMain.ColumnDefinitions.Add(new ColumnDefinition());
            grdMain.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grdMain.ColumnDefinitions.Add(new ColumnDefinition());

            DockPanel pnlName = new DockPanel { Margin = new Thickness(4) };
            pnlName.Children.Add(new TextBlock { Text = "Layout name ", VerticalAlignment = VerticalAlignment.Center });
            // As the last child of the DockPanel, the text box fills the width left over after the
            // label.
            pnlName.Children.Add(txtName);
            Grid.SetColumnSpan(pnlName, 3);
            grdMain.Children.Add(pnlName);

            lstAvailable.Margin = lstSelected.Margin = new Thickness(4);
            lstAvailable.DisplayMemberPath = lstSelected.DisplayMemberPath = "Name";
            Grid.SetRow(lstAvailable, 1);
            Grid.SetRow(lstSelected, 1);
            Grid.SetColumn(lstSelected, 2);
            grdMain.Children.Add(lstAvailable);
            grdMain.Children.Add(lstSelected);

            StackPanel pnlMove = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            pnlMove.Children.Add(NewButton(">", (s, e) => AddColumn(lstAvailable.SelectedItem as IdNamePair)));
            pnlMove.Children.Add(NewButton("<", (s, e) => lstSelected.Items.Remove(lstSelected.SelectedItem)));
            pnlMove.Children.Add(NewButton("Up", (s, e) => MoveSelected(-1)));
            pnlMove.Children.Add(NewButton("Down", (s, e) => MoveSelected(1)));
            Grid.SetRow(pnlMove, 1);
            Grid.SetColumn(pnlMove, 1);
            grdMain.Children.Add(pnlMove);

            StackPanel pnlButtons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            pnlButtons.Children.Add(NewButton("OK", btnOk_Click));
            pnlButtons.Children.Add(NewButton("Cancel", (s, e) => Close()));
            Grid.SetRow(pnlButtons, 2);
            Grid.SetColumnSpan(pnlButtons, 3);
            grdMain.Children.Add(pnlButtons);
            Content = grdMain;

            txtName.Text = m_objReport.Name;
            if (m_objReport.Layout != null && m_objReport.Layout.Columns != null)
            {
                foreach (_Column objColumn in m_objReport.Layout.Columns)
                    lstSelected.Items.Add(new IdNamePair(objColumn.FieldId, objColumn.AliasName, objColumn.DataTypeId) { Tag = objColumn });
            }
            // Filled on Loaded so that properties set after the constructor are already in place.
            Loaded += (s, e) => FillAvailable();
        }

        public uint ReportId { get; set; }

        public int SubReportId { get; set; }

        public int LayoutId { get; set; }

        public ReportType ReportType { get; set; }

        /// <summary>
        /// The report's own fields (id, name, data type).
        /// </summary>
        public IdNamePair[] DefaultFields { get; set; }

        public string ReportName { get; set; }

        /// <summary>
        /// The heading the voucher's fields are listed under.
        /// </summary>
        public string GroupTitle { get; set; }

        /// <summary>
        /// The voucher's fields (CVArrSource.GetDocFieldsForHome).
        /// </summary>
        public IdNamePair[] TransactionFields { get; set; }

        /// <summary>
        /// The name a new layout is saved under.
        /// </summary>
        public string LayoyutName
        {
            get { return txtName.Text; }
            set { txtName.Text = value; }
        }

        /// <summary>
        /// Starts a new layout with all the report's columns that are not hidden.
        /// </summary>
        public void AddAllDefualtColumns(ReportColumn[] arrColumns)
        {
            lstSelected.Items.Clear();
            // arrColumns must not be null. Going through AddColumn means columns with a duplicate
            // ID or ID 0 are skipped.
            foreach (ReportColumn objColumn in arrColumns.Where(p => !p.Hidden))
                AddColumn(new IdNamePair(objColumn.FieldId, objColumn.Name, objColumn.DataType));
        }

        private void FillAvailable()
        {
            if (!string.IsNullOrEmpty(ReportName))
                Title = "Customize - " + ReportName;
            lstAvailable.Items.Clear();
            foreach (IdNamePair objField in DefaultFields ?? new IdNamePair[0])
                lstAvailable.Items.Add(objField);
            if (TransactionFields != null && TransactionFields.Length > 0)
            {
                // The heading gets ID 0, which AddColumn refuses, so it can never become a column.
                lstAvailable.Items.Add(new IdNamePair(0, "-- " + GroupTitle + " --"));
                foreach (IdNamePair objField in TransactionFields)
                    lstAvailable.Items.Add(objField);
            }
        }

        private void AddColumn(IdNamePair objField)
        {
            // Each field ID appears at most once. Fields that came from the existing layout count
            // toward this as well.
            if (objField == null || objField.ID == 0 || lstSelected.Items.Cast<IdNamePair>().Any(p => p.ID == objField.ID))
                return;
            lstSelected.Items.Add(objField);
        }

        private void MoveSelected(int iStep)
        {
            int iIndex = lstSelected.SelectedIndex;
            // A move off either end does nothing. For example, with 3 items, index 2 and step +1
            // gives 3, which is not below 3.
            if (iIndex < 0 || iIndex + iStep < 0 || iIndex + iStep >= lstSelected.Items.Count)
                return;
            object objItem = lstSelected.Items[iIndex];
            lstSelected.Items.RemoveAt(iIndex);
            lstSelected.Items.Insert(iIndex + iStep, objItem);
            // Reselecting the item lets repeated Up or Down clicks keep moving the same item.
            lstSelected.SelectedIndex = iIndex + iStep;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A blank name or an empty selection leaves the window open and saves nothing.
            if (string.IsNullOrWhiteSpace(txtName.Text) || lstSelected.Items.Count == 0)
                return;
            List<_Column> lstColumns = new List<_Column>();
            foreach (IdNamePair objField in lstSelected.Items)
            {
                // New columns get width 100 and use the field name for both name and alias. Their
                // data type comes from Tag only when Tag holds a MasterDataType; otherwise the
                // default is used.
                _Column objColumn = objField.Tag as _Column ?? new _Column
                {
                    FieldId = objField.ID,
                    ColumnName = objField.Name,
                    AliasName = objField.Name,
                    ColumnWidth = 100,
                    DataTypeId = objField.Tag is MasterDataType ? (MasterDataType)objField.Tag : default(MasterDataType)
                };
                lstColumns.Add(objColumn);
            }
            m_objReport.Name = txtName.Text;
            m_objReport.ReportId = (int)ReportId;
            m_objReport.Layout = new _ReportLayout { SubReportId = SubReportId, Columns = lstColumns.ToArray() };
            // The current LayoutId and the current user's id are passed together with the report.
            object objId = GlobalPref.CallServeRequestRD(RDMethods.SaveReportLayout, ReportId, SubReportId, LayoutId, (int)ReportType, m_objReport, global::Focus.TranSettings.DataStructs.CurrentData.Instance.UserId);
            // An id that is null or not positive leaves the window open. The report object still
            // keeps the new name and layout that were written above.
            if (objId == null || Convert.ToInt32(objId) <= 0)
                return;
            LayoutId = Convert.ToInt32(objId);
            DialogResult = true;
            Close();
        }

        private static Button NewButton(string strText, RoutedEventHandler evtClick)
        {
            Button btn = new Button { Content = strText, Margin = new Thickness(4), MinWidth = 60 };
            btn.Click += evtClick;
            return btn;
        }
    }
}
