using System;

namespace FControls
{
    public enum enButtons
    {
        OK,
        CANCEL,
        YES,
        NO,
        SEND,
        DONTSEND,
        LOG
    }
    public enum enDate
    {
        Date,
        Day
    }

    public enum enDateFormat
    {
        Short,
        Long,
        Custom,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        MonthYearDay = 3,
    }
   

    public enum enumBackgroungImageLayout
    {
        Tile,
        Zoom,
        Stretch,
        Center,
        None
    }
    
    public enum enumImageAlign
    {
        TopLeft,
        TopCenter,
        TopRight,
        BottomLeft,
        BottomRight,
        BottomCenter,
        MiddleCenter,
        MiddleLeft,
        MiddleRight,
        None
    }

    public enum enumTextAlign
    {
        TopLeft,
        TopCenter,
        TopRight,
        BottomLeft,
        BottomRight,
        BottomCenter,
        MiddleCenter,
        MiddleLeft,
        MiddleRight,
        None
    }

    public enum enumTextImageRelation
    {
        Overlay,
        ImageAboveText,
        TextAboveImage,
        ImageBeforeText,
        TextBeforeImage,
        None,
        // the name the GST screens give an image button without a caption beside it
        ImageOnly = Overlay,
        // 015's bulk e-invoice ribbon: the caption and then the image, in its name's order
        TextImage = TextBeforeImage,
        // 015's new GST returns ribbon: the caption under its image
        TextUnderImage = ImageAboveText
    }

    /// <summary>
    /// Bit flags: combine states with |; ILS_NORMAL is 0 and so is present in every value.
    /// </summary>
    [Flags]
    public enum ImageListDrawStateConstants
    {
        ILS_NORMAL = 0x00000000,
        ILS_GLOW = 0x00000001, //The icon color is that of a system highlight.
        ILS_SHADOW = 0x00000002, //Adds a shadow effect to the icon. (For dark shadows on light icons, use the SRCAND raster operation.)
        ILS_SATURATE = 0x00000004, //Saturates the icon by increasing each color component of the RGB triplet for each pixel in the icon by 10 percent
        ILS_ALPHA = 0x00000008 //This has been replaced by the ILD_TRANSPARENT value and should no longer be used.
    }

    /// <summary>
    /// Bit flags that can be ORed together; the values are not in ascending order, so never compare
    /// them by size.
    /// </summary>
    [Flags]
    public enum ShellIconStateConstants
    {
        ShellIconStateNormal = 0x00000000,
        ShellIconStateLinkOverlay = 0x00008000,
        ShellIconStateSelected = 0x00010000,
        ShellIconStateOpen = 0x00000002,
        ShellIconAddOverlays = 0x00000020
    }

    /// <summary>
    /// Stored as a byte to keep the value small; only four directions fit the range in use.
    /// </summary>
    public enum ListBoxItemSlideDirection : byte
    {
        Right,
        Left,
        Up,
        Down
    }

    /// <summary>
    /// None comes first so a default-initialised voucher has no state.
    /// </summary>
    public enum VoucherMode
    {
        None,
        Approved,
        Pending,
        Suspended,
        Rejected,
        Stopped,
        Partial,
        Draft,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        Authorized = 8,
        New = 9,
        Normal = 10,
        PartialRejected = 11,
    }

    [Serializable]
    public enum RoutingNodeStyle
    {
        Circle,
        Square
    }

    public enum LinkLabelBehavior
    {
        /// <summary>
        /// Underlines will appear on links depending on the current user's preference set in the web's browser.
        /// </summary>
        SystemDefault,
        /// <summary>
        /// Underlines will appear on all links.
        /// </summary>
        AlwaysUnderline,
        /// <summary>
        /// Underlines will appear on links while the mouse hovers over them.
        /// </summary>
        HoverUnderline,
        /// <summary>
        /// Underlines will not appear on links in the document.
        /// </summary>
        NeverUnderline
    }

    public enum PanelOptions
    {
        Fixed,
        Floating,
        Resizable,
        FloatingResizable
    }

    public enum PageButton
    {
        GoTo,
        First,
        Previous,
        Next,
        Last
    }

    /// <summary>
    /// N, AtLeastN and FromNToM need their counts supplied separately; this enum only names the
    /// kind of repetition.
    /// </summary>
    public enum Repetitions { One, Any, OneOrMore, ZeroOrOne, N, AtLeastN, FromNToM };
    public enum SearchMode { Instant, Delayed};

    public enum SplitButtonMode { Split, Dropdown, Button } 

    public enum PersianMonth
    {
        /// <summary>
        /// Months start at 1 so a cast from a calendar month number maps straight to its name.
        /// </summary>
        فروردین = 1,
        اردیبهشت,
        خرداد,
        تیر,
        مرداد,
        شهریور,
        مهر,
        آبان,
        آذر,
        دی,
        بهمن,
        اسفند
    }

    public enum PersianDayOfWeek
    {
        /// <summary>
        /// Values follow System.DayOfWeek numbering (Sunday 0, Saturday 6), so a cast from
        /// DayOfWeek gives the Persian name.
        /// </summary>
        شنبه = 6,
        /// <summary>
        /// Resetting to 0 here makes the following days count 1 to 5 in order.
        /// </summary>
        یکشنبه = 0,
        دوشنبه,
        ﺳﻪشنبه,
        چهارشنبه,
        پنجشنبه,
        جمعه
    }

    public enum ProgressType
    {
        Bar,
        Circle,
        Progress,
        Reindex,
        DotandCircle,
        WorkWithProgress,
        Busy,
        Determinate,
        Indeterminate,
        // the name the links screen gives the circle
        Circular = Circle,
        // the name the pending-link status gives the bar
        Normal = Bar,
        // 010's check of references and bank reconciliation: a busy indicator while loading, and
        // the bar shown with its progress
        Loading = Busy,
        DisplayWithProgress = Bar
    }

    public enum LineType
    {
        Horizontal,
        Vertical,
        Both,
        None
    }

    
    /// <summary>
    /// Marked as flags, but largeIcons is 0, so a test for it with HasFlag is always true.
    /// </summary>
    [Flags]
    public enum SysImageListSize
    {
        largeIcons = 0x0,
        smallIcons = 0x1,
        extraLargeIcons = 0x2,
        jumbo = 0x4
    }
}
