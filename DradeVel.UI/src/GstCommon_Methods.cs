using System;

namespace DradeVel.UI
{
    /// <summary>
    /// What the GST screens share for their Excel exports: the folder the save dialogs open in (the
    /// program's folder, where the GST Excel templates lie) and the workbook writer.
    /// </summary>
    public static class GstCommon_Methods
    {
        public static string sExcelsFile_Path = AppDomain.CurrentDomain.BaseDirectory;
        public static ExcelOperations _excelOperations = new ExcelOperations();
    }
}
