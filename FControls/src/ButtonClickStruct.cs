/*
 * Stores a button's group ID, name and click count, and sorts by click count in ascending order
 * through IComparable.
 */
using System;


namespace FControls
{

    public class ButtonClickStruct : IComparable
    {
        public int iGroupID;
        public int iClickCount;
        public string strButtonName;

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is not a ButtonClickStruct.
            ButtonClickStruct ci = (ButtonClickStruct)obj;
            int i = this.iClickCount.CompareTo(ci.iClickCount);

            if (i == 0)
            {
                i = this.iClickCount.CompareTo(ci.iClickCount);

            }

            return i;
        }

        #endregion
    }
    
}
