/*
 * Sets the header's CSS class from the shared connection flag on each load; logout clears the
 * session's permission and username, then redirects to the start page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace NetTG
{
    public partial class SiteMaster : MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Global.g_connected)
                header_div1.Attributes.Add("class", "header_connected");
            else
                header_div1.Attributes.Add("class", "header");
        }

        protected void logoutBtn_click(object sender, EventArgs e)
        {
            if (Session["permission"] != null && Session["username"] != null)
            {
                Session["permission"] = null;
                Session["username"] = null;
            }
            Response.Redirect("~/nettg.aspx", true);   
        }
    }
}
