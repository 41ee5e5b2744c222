/*
 * Two serializable enums list font families and font styles, each member paired with a
 * [Description] string that holds the readable name. FontFamilyRM gives every family an explicit
 * number from 1 to 31 plus a DEFAULT marker, and FontStylesRM gives five styles the numbers 0 to
 * 4.
 */
using System;
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum FontFamilyRM
    {
        /// <summary>
        /// DEFAULT is -1 and the other values start at 1. default(FontFamilyRM), which is 0,
        /// therefore matches no named member.
        /// </summary>
        [Description("DEFAULT")]
        DEFAULT = -1,
        /// <summary>
        /// Because every value is explicit, adding a family between existing ones shifts no number;
        /// a new family would take the next free value, 32.
        /// </summary>
        [Description("Arial")]
        ARIAL = 1,
        [Description("Calibri")]
        CALIBRI = 2,
        [Description("Cambria")]
        CAMBRIA = 3,
        /// <summary>
        /// An underscore in a member name stands where the Description has a space, so CAMBRIA_MATH
        /// shows as Cambria Math; the member name and its display text can be changed separately.
        /// </summary>
        [Description("Cambria Math")]
        CAMBRIA_MATH = 4,
        [Description("Candara")]
        CANDARA = 5,
        [Description("Comic Sans MS")]
        COMIC_SANS_MS = 6,
        [Description("Consolas")]
        CONSOLAS = 7,
        [Description("Constantia")]
        CONSTANTIA = 8,
        [Description("Corbel")]
        CORBEL = 9,
        [Description("Courier")]
        COURIER = 10,
        [Description("Courier New")]
        COURIER_NEW = 11,
        [Description("Fixedsys")]
        FIXEDSYS = 12,
        [Description("Franklin Gothic")]
        FRANKLIN_GOTHIC = 13,
        [Description("Gabriola")]
        GABRIOLA = 14,
        [Description("Georgia")]
        GEORGIA = 15,
        [Description("Impact")]
        IMPACT = 16,
        [Description("Lucida Console")]
        LUCIDA_CONSOLE = 17,
        [Description("Lucida Sans Unicode")]
        LUCIDA_SANS_UNICODE = 18,
        [Description("Microsoft Sans Serif")]
        MICROSOFT_SANS_SERIF = 19,
        [Description("MS Sans Serif")]
        MS_SANS_SERIF = 20,
        [Description("MS Serif")]
        MS_SERIF = 21,
        [Description("Palatino Linotype")]
        PALATINO_LINOTYPE = 22,
        [Description("Segoe Print")]
        SEGOE_PRINT = 23,
        [Description("Segoe Script")]
        SEGOE_SCRIPT = 24,
        [Description("Segoe UI")]
        SEGOE_UI = 25,
        [Description("Segoe UI Symbol")]
        SEGOE_UI_SYMBOL = 26,
        [Description("System")]
        SYSTEM = 27,
        [Description("Tahoma")]
        TAHOMA = 28,
        [Description("Times New Roman")]
        TIMES_NEW_ROMAN = 29,
        [Description("Trebuchet MS")]
        TREBUCHET_MS = 30,
        /// <summary>
        /// The trailing comma is allowed. VERDANA, at 31, is the highest value.
        /// </summary>
        [Description("Verdana")]
        VERDANA = 31,
    }

    /// <summary>
    /// Normal is 0, so an unset FontStylesRM reads as Normal, whereas an unset FontFamilyRM is 0
    /// and names no family.
    /// </summary>
    [Serializable]
    public enum FontStylesRM
    {
        /// <summary>
        /// These are single values, not [Flags], so bold and italic cannot be combined in one
        /// value.
        /// </summary>
        [Description("Normal")]
        Normal = 0,
        [Description("Bold")]
        BOLD = 1,
        [Description("Italic")]
        ITALIC = 2,
        [Description("Underline")]
        UNDERLINE = 3,
        /// <summary>
        /// STRIKE_THROUGH, at 4, is the highest style; its Description spells Strikethrough as one
        /// word.
        /// </summary>
        [Description("Strikethrough")]
        STRIKE_THROUGH = 4
    }
}
