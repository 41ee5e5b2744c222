/*
 * Holds a value together with the ColumnPropertyType that describes it, as a mutable pair that can
 * be built empty and filled through its properties, or set in one step through the two-argument
 * constructor.
 */
using Focus.Common.DataStructs;

namespace Focus.Common.UI
{
    public class ColumnPropertyData
    {
        private object objValue;
        private ColumnPropertyType objColumnPropertyType;

        /// <summary>
        /// Leaves both fields at their defaults until the Value and ColumnPropertyType properties
        /// are assigned.
        /// </summary>
        public ColumnPropertyData()
        {
            ;
        }

        public ColumnPropertyData(object oVaue, ColumnPropertyType oColumnPropertyType)
        {
            this.objValue = oVaue;
            this.objColumnPropertyType = oColumnPropertyType;
        }

        public object Value
        {
            get
            {
                return this.objValue;
            }
            set
            {
                this.objValue = value;
            }
        }

        public ColumnPropertyType ColumnPropertyType
        {
            get
            {
                return this.objColumnPropertyType;
            }
            set
            {
                this.objColumnPropertyType = value;
            }
        }
    }
}
