/*
 * Page load lets only administrators through while a connection exists; anyone else is sent to the
 * login page, which is told to return to about.aspx.
 */
using System.Web.UI.WebControls;

namespace NetTG
{
    public partial class About : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (Global.g_connected)
            {
                if (!WinTG.IsAdmin())
                    Response.Redirect("~/login.aspx?id=about.aspx", true);
            }
        }
    }
}
