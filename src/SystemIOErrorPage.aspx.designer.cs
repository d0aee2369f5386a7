namespace NetTG
{
    public partial class SystemIOErrorPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
