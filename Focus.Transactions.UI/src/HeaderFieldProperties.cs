/*
 * Pairs one header field definition, handed to the base class, with the WPF element that edits it
 * and the label shown beside it; the constructor only stores the two references it is given.
 */
using Focus.Transactions.DataStructs;
using System.Windows;
using System.Windows.Controls;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI
{
    internal class HeaderFieldProperties : FieldProperties
    {
        private UIElement m_objControl;

        public UIElement Control
        {
            get { return m_objControl; }
            set { m_objControl = value; }
        }
        private Label m_objLabel;

        public Label Label
        {
            get { return m_objLabel; }
            set { m_objLabel = value; }
        }

        public HeaderFieldProperties(VWVoucherFields objField, UIElement objControl, Label objLabel)
            : base(objField)
        {
            m_objControl = objControl;
            m_objLabel = objLabel;
        }
    }
}
