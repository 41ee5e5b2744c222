/*
 * Code-behind for a help page that lists voucher names in grdSelVch and can close itself through a
 * client script carrying textBox1's text.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DradeVel.DataStructs.Ledgers;
using DradeVel.DataStructs;
using DradeVel.DataStructs.Help;
using static DradeVel.DataStructs.Help.Help_DataStructs;

public partial class Help_Help_Narration : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            this.grdSelVch.DataSource = Help_DataStructs.getVoucherName();
            this.grdSelVch.DataBind();
        }
    }

    #region JSFunctions
    protected void closepreview()
    {
        // JavaScriptStringEncode escapes quotes and backslashes so the text stays inside the
        // single-quoted argument to CloseAdvanceSearch.
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Close Advanced Window", "Javascript:CloseAdvanceSearch('" + HttpUtility.JavaScriptStringEncode(textBox1.Text) + "')", true);
    }
    #endregion
}
