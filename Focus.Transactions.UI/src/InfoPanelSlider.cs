using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The voucher entry's info panel at its side: panels stacked one under another, each under
    /// its caption: the controls the screen builds (the link tree, the image, report panels) and
    /// the user panels, whose variables (caption and value) are worked out again whenever the
    /// screen asks (SetValues).
    /// </summary>
    public class InfoPanelSlider : Grid
    {
        private readonly StackPanel m_pnlPanels = new StackPanel();
        private readonly List<KeyValuePair<VariableDtls, TextBlock>> m_lstVariables = new List<KeyValuePair<VariableDtls, TextBlock>>();

        public InfoPanelSlider()
        {
            Children.Add(new ScrollViewer { Content = m_pnlPanels, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        }

        /// <summary>
        /// Adds a panel for each pair: Name its caption, Tag the control it shows.
        /// </summary>
        public void AddControls(IdNamePair[] arrPanels)
        {
            foreach (IdNamePair objPanel in arrPanels)
                m_pnlPanels.Children.Add(new Expander { Header = objPanel.Name, Content = objPanel.Tag, IsExpanded = true });
        }

        /// <summary>
        /// Adds the user panels, in their rows: each variable as a caption with its value.
        /// </summary>
        public void AddIPControl(InfoPanel[] arrPanels)
        {
            foreach (InfoPanel objPanel in arrPanels)
            {
                StackPanel pnlVars = new StackPanel();
                if (objPanel.VariableColumns != null)
                {
                    foreach (VariableDtls objVar in objPanel.VariableColumns)
                    {
                        TextBlock txtValue = new TextBlock();
                        DockPanel pnlRow = new DockPanel();
                        pnlRow.Children.Add(new TextBlock { Text = objVar.Caption + ": " });
                        pnlRow.Children.Add(txtValue);
                        pnlVars.Children.Add(pnlRow);
                        m_lstVariables.Add(new KeyValuePair<VariableDtls, TextBlock>(objVar, txtValue));
                    }
                }
                m_pnlPanels.Children.Add(new Expander { Header = objPanel.Caption, Content = pnlVars, IsExpanded = objPanel.IsAdded });
            }
        }

        /// <summary>
        /// The user panels' variables take their values again (after field iFieldId changed),
        /// each through fnValue.
        /// </summary>
        public void SetValues(int iFieldId, Func<string, object> fnValue)
        {
            foreach (KeyValuePair<VariableDtls, TextBlock> objVar in m_lstVariables)
                objVar.Value.Text = Convert.ToString(fnValue(objVar.Key.VariableName));
        }
    }
}
