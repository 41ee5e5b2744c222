/*
 * Holds, for one footer field of a voucher layout, the text box and the two option controls bound
 * to it, beside the field settings kept by the base class. The apportion value is copied from the
 * field definition once, at construction, and can then be changed through ApportionOn without
 * touching the definition.
 */
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;
namespace Focus.Transactions.UI
{
    internal class FooterFieldProperties : FieldProperties
    {
        private int m_iApportionOn;

        public int ApportionOn
        {
            get { return m_iApportionOn; }
            set { m_iApportionOn = value; }
        }
        private FOptionControl m_ocAcc1;
        private FOptionControl m_ocAcc2;

        private FTextBox m_objText;
        public FTextBox TextControl
        {
            get { return m_objText; }
            set { m_objText = value; }
        }

        public FOptionControl CtrlAcc1
        {
            get { return m_ocAcc1; }
            set { m_ocAcc1 = value; }
        }
        public FOptionControl CtrlAcc2
        {
            get { return m_ocAcc2; }
            set { m_ocAcc2 = value; }
        }
        public FooterFieldProperties(VWVoucherFields objField, FTextBox txtText, FOptionControl ocAcc1, FOptionControl ocAcc2)
            : base(objField)
        {
            m_objText = txtText;
            m_ocAcc1 = ocAcc1;
            m_ocAcc2 = ocAcc2;
            m_iApportionOn = objField.iApportion;
        }
    }
}
