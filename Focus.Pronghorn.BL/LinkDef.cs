// Record type of the Pronghorn socket server's cache (stand-in, see ProngHorn.cs).
namespace Focus.Pronghorn.BL
{
    /// <summary>
    /// Holds plain auto-properties with no logic or validation, so a new instance starts with both
    /// integers at 0 and every flag false until they are set.
    /// </summary>
    public class LinkDef
    {

        public int iLoadPendingDoc { get; set; }

        public int iLoadField { get; set; }

        public bool bRaiseLinkDoc { get; set; }

        public bool bLinkCannotExceedBaseValue { get; set; }

        public bool bUseLinkForLoading { get; set; }

        public bool bLoadBaseDocDtlsAtLinking { get; set; }

        public bool bLinkIsOptional { get; set; }

        public bool bDoNotAllowSelection { get; set; }

        public bool bCheckStock { get; set; }
    }
}
