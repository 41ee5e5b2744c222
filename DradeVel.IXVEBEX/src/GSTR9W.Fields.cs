/*
 * Holds the helper objects from the BL namespace, a preferences object and an error string as
 * instance fields that any part of the partial GSTR9W class can use; each is created when the
 * instance is constructed.
 */
using Focus.Common.DataStructs;
using ClosedXML.Excel;
using DradeVel.DataStructs;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR9W
    {
        DradeVel.BL.BL_General objBLGen = new DradeVel.BL.BL_General();
        DradeVel.BL.BLPreferences objBLPref = new DradeVel.BL.BLPreferences();
        DradeVel.DataStructs.GSTPreferences objPref = new DradeVel.DataStructs.GSTPreferences();
        DradeVel.BL.BLGSTR9 objBLG9 = new DradeVel.BL.BLGSTR9();
        DradeVel.BL.BL_DateTime objBLDt = new DradeVel.BL.BL_DateTime();
        string sError = string.Empty;
    }
}
