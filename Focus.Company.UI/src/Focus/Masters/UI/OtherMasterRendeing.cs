using System.Collections.Generic;
using System.Windows.Controls;
using Focus.Common.DataStructs;

namespace Focus.Masters.UI
{
    /// <summary>
    /// The fields the master customisation adds to a master type (its layout, from the option
    /// service: CommonMethods.GetMasterLayout), shown on a tab of their own in the master's window
    /// (the company window, master type 3001). The values entered there are kept in Values, by
    /// field name.
    /// </summary>
    public class OtherMasterRendeing
    {
        private readonly int m_iMasterTypeId;
        private readonly Dictionary<string, TextBox> m_dicFields = new Dictionary<string, TextBox>();
        private TabItem m_tabFields;

        public OtherMasterRendeing(int iMasterTypeId, ref TabControl tabControl)
        {
            m_iMasterTypeId = iMasterTypeId;
            ShowOtherMasterFieldCustomization(ref tabControl);
        }

        /// <summary>
        /// The values entered, by field name.
        /// </summary>
        public Dictionary<string, string> Values { get; private set; }

        /// <summary>
        /// Shows the master type's customised fields (again) on their tab; a master type without
        /// such fields gets no tab.
        /// </summary>
        public void ShowOtherMasterFieldCustomization(ref TabControl tabControl)
        {
            FMasterLayout[] arrLayout = FControls.GlobalPref.CallServeRequest(CommonMethods.GetMasterLayout, m_iMasterTypeId) as FMasterLayout[];
            if (m_tabFields != null)
                tabControl.Items.Remove(m_tabFields);
            m_tabFields = null;
            m_dicFields.Clear();
            if (arrLayout == null || arrLayout.Length == 0)
                return;
            StackPanel objPanel = new StackPanel();
            foreach (FMasterLayout objField in arrLayout)
            {
                TextBox txtValue = new TextBox();
                objPanel.Children.Add(new Label { Content = string.IsNullOrEmpty(objField.AliasName) ? objField.Name : objField.AliasName });
                objPanel.Children.Add(txtValue);
                m_dicFields[objField.Name] = txtValue;
            }
            m_tabFields = new TabItem { Header = FControls.GlobalPref.GetResourceValueResx("lblOtherDetails"), Content = new ScrollViewer { Content = objPanel } };
            tabControl.Items.Add(m_tabFields);
        }

        /// <summary>
        /// Takes the values entered on the tab into Values; true when there is nothing to keep
        /// them from being saved.
        /// </summary>
        public bool SaveOtherTabsData(ref TabControl tabControl)
        {
            Values = new Dictionary<string, string>();
            foreach (KeyValuePair<string, TextBox> objField in m_dicFields)
                Values[objField.Key] = objField.Value.Text;
            return true;
        }
    }
}
