/*
 * Declares an empty public BomProcess class in the DravaTra.BL namespace, with no fields, methods
 * or state.
 */
using Focus.Common;
using Focus.DatabaseFactory;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common.DataStructs;
using DravaTra.DataStructs;
using Focus.RD.DataStructs;
using Focus.QC.DataStructs;
using DravaTra.BL;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;


namespace DravaTra.BL
{
    public class BomProcess
    {

    }
}
