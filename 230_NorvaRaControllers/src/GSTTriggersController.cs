using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    /// <summary>
    /// The class fields of GSTTriggersController that the pieces in the build use: piece 45 holds
    /// them, and waits for BL_General.CheckJSONGenerated and its generic JSON answers (ff, p); they
    /// compile once, here, with 45's initialisers, while it waits.
    /// </summary>
    public partial class GSTTriggersController : Controller
    {
        DradeVel.BL.BLPreferences objBLPreferences = new DradeVel.BL.BLPreferences();
        DradeVel.DataStructs.GSTPreferences objPref = new DradeVel.DataStructs.GSTPreferences();
        DradeVel.IXVEBEX.ClsTriggersW objTriggers = new DradeVel.IXVEBEX.ClsTriggersW();
        IxlaBex.GST.BL.BLGeneralW objBlWGen = new IxlaBex.GST.BL.BLGeneralW();
    }
}
