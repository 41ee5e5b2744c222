using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The tag of an action-menu entry: the menu id it carries and the id of the entry it sits
    /// under (0 for a top-level entry).
    /// </summary>
    [Serializable]
    public class ActionMenuStruct
    {
        public int iParent;
        public int iMenu;

        public ActionMenuStruct(int iParent, int iMenu)
        {
            this.iParent = iParent;
            this.iMenu = iMenu;
        }

        /// <summary>
        /// True when this entry is the one objChild is to sit under (its menu id is objChild's parent id).
        /// </summary>
        public bool Equal(ActionMenuStruct objChild)
        {
            return objChild != null && iMenu == objChild.iParent;
        }
    }
}
