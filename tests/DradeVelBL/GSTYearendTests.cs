using System.Data;
using System.Linq;
using DradeVel.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    /// <summary>
    /// The GST year-end over a database whose commands are only noted; its reads give the rows
    /// set for a text they contain.
    /// </summary>
    public class GSTYearendTests
    {
        // Year 2 to year 3: the e-invoice view of year 2 whose year 3 copy is missing is made under
        // the year 3 name; the copy that exists, the views of other years and the preferences view
        // are left as they are.
        [Fact]
        public void EInvoiceViewsStepMakesTheMissingNextYearViews()
        {
            var objDb = new NotedDb();
            objDb.Answer("select * from cGST_Preferences", "iYearId").Rows.Add(2);
            DataTable tblViews = objDb.Answer("select name from sys.objects", "name");
            foreach (string strView in new[] { "vGST_EInvoicePreferences", "vGST_EInvoice3328_2", "vGST_EInvoice5_2", "vGST_EInvoice5_3" })
                tblViews.Rows.Add(strView);
            objDb.Answer("sp_helptext 'vGST_EInvoicePreferences'", "Text").Rows.Add("CREATE VIEW vGST_EInvoicePreferences AS SELECT 1 iPref");
            objDb.Answer("sp_helptext 'vGST_EInvoice3328_2'", "Text").Rows.Add("CREATE VIEW vGST_EInvoice3328_2 AS SELECT * FROM tCore_Header_2");
            objDb.Answer("sp_helptext 'vGST_EInvoice5_2'", "Text").Rows.Add("CREATE VIEW vGST_EInvoice5_2 AS SELECT * FROM tCore_Header_2");
            objDb.Answer("sp_helptext 'vGST_EInvoice5_3'", "Text").Rows.Add("CREATE VIEW vGST_EInvoice5_3 AS SELECT * FROM tCore_Header_3");

            Assert.Equal("", GSTYearendDBCreation.Einvoice_Views_YearWise(new GenericDatabase("", objDb), 3, "020", 75, 2));
            Assert.Equal(new[] { "CREATE VIEW vGST_EInvoice3328_3 AS SELECT * FROM tCore_Header_3" }, objDb.Sql.Where(strSql => strSql.StartsWith("CREATE")));
        }
    }
}
