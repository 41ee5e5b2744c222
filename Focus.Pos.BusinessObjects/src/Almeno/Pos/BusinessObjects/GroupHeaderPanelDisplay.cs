/*
 * A serializable choice of how a group header panel shows its group: name, image, both, or name
 * over image, with labels in [Description].
 */
using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum GroupHeaderPanelDisplay
    {
        /// <summary>
        /// Name is 0 and therefore the default display.
        /// </summary>
        [Description("Display Name")]
        Name = 0,
        [Description("Display Image")]
        Image = 1,
        [Description("Display Name & Image")]
        NameImage = 2,
        [Description("Display Name on Image")]
        NameOnImage = 3
    }
}
