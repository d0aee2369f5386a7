namespace NetTG
{
    public partial class GenericTestErrorPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
