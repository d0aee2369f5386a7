/*
 * Page shown for System.IO errors; its load handler does nothing.
 */
using System;

namespace NetTG
{
    public partial class SystemIOErrorPage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
