/*
 * Gives each instance of this partial class its own set of helper objects and an error-text field,
 * all set by field initializers when the instance is built.
 */
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;

namespace DradeVel.IXVEBEX
{
public partial class GSTR9AW
{
  BL_General objBLGen = new BL_General();
  BLPreferences objBLPref = new BLPreferences();
  GSTPreferences objPref = new GSTPreferences();
  BLGSTR9 objBLG9 = new BLGSTR9();
  BL_DateTime objBLDt = new BL_DateTime();
  string sError = string.Empty;
}
}
