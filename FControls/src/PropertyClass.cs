/*
 * Holds one property entry: its display name, binding name, group, read-only and visible flags,
 * column type and value, plus either a display value or an array of choices. It is a plain data
 * holder. The constructors differ only in which of DisplayValue and DataSource they fill and
 * whether the flags are passed in, and nothing here checks or links the values.
 */
using Focus.Common.DataStructs;

namespace FControls
{
    public class PropertyClass
    {
        string sPropertyName, sBindingName, sGroupName;
        private bool bReadOnly, bVisible;
        private ColumnType objColumnType;
        private object objValue;
        private object objDisplayValue;
        private object[] arrDataSource;

        /// <summary>
        /// Leaves every field at its default, so IsVisible is false here, unlike the other
        /// constructors, which start visible.
        /// </summary>
        public PropertyClass()
        {

        }

        /// <summary>
        /// Flags start editable and visible, and DisplayValue stays null; use this form when the
        /// value is picked from the oDataSource choices.
        /// </summary>
        public PropertyClass(string strPropertyName, string strBindingName, string strGroupName,ColumnType oColumnType, object oValue, object[] oDataSource)
        {
            sPropertyName = strPropertyName;
            sBindingName = strBindingName;
            sGroupName = strGroupName;

            this.bReadOnly = false;
            this.bVisible = true;

            objColumnType = oColumnType;
            objValue = oValue;
            arrDataSource = oDataSource;
        }

        /// <summary>
        /// DataSource stays null here; the value is paired with a separate display value instead of
        /// a list of choices.
        /// </summary>
        public PropertyClass(string strPropertyName, string strBindingName, string strGroupName, ColumnType oColumnType, object oValue, object oDisplayValue)
        {
            sPropertyName = strPropertyName;
            sBindingName = strBindingName;
            sGroupName = strGroupName;

            this.bReadOnly = false;
            this.bVisible = true;

            objColumnType = oColumnType;
            objValue = oValue;
            objDisplayValue = oDisplayValue;
        }

        /// <summary>
        /// Same as the first array form but takes the read-only and visible flags from the caller.
        /// </summary>
        public PropertyClass(string strPropertyName, string strBindingName, string strGroupName, bool ReadOnly, bool Visible, ColumnType oColumnType, object oValue, object[] oDataSource)
        {
            sPropertyName = strPropertyName;
            sBindingName = strBindingName;
            sGroupName = strGroupName;

            this.bReadOnly = ReadOnly;
            this.bVisible = Visible;

            objColumnType = oColumnType;
            objValue = oValue;
            arrDataSource = oDataSource;
        }

        public string PropertyName
        {
            get { return sPropertyName; }
            set { sPropertyName = value; }
        }

        public string BindingName
        {
            get { return sBindingName; }
            set { sBindingName = value; }
        }

        public string GroupName
        {
            get { return sGroupName; }
            set { sGroupName = value; }
        }

        public bool IsReadOnly
        {
            get { return this.bReadOnly; }
            set { this.bReadOnly = value; }
        }

        public bool IsVisible
        {
            get { return this.bVisible; }
            set { this.bVisible = value; }
        }

        public ColumnType ColumnType
        {
            get { return objColumnType; }
            set { objColumnType = value; }
        }

        public object Value
        {
            get { return objValue; }
            set { objValue = value; }
        }

        public object DisplayValue
        {
            get { return objDisplayValue; }
            set { objDisplayValue = value; }
        }

        /// <summary>
        /// The array is kept by reference, so later changes to the caller's array show through this
        /// property.
        /// </summary>
        public object[] DataSource
        {
            get { return arrDataSource; }
            set { arrDataSource = value; }
        }
    } 
}
