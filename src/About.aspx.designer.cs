namespace NetTG
{
    public partial class About
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div;
        protected global::System.Web.UI.WebControls.Image Image1;
    }
}
