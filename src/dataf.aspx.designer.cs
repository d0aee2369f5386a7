namespace NetTG
{
    public partial class dataf
    {
        protected global::System.Web.UI.HtmlControls.HtmlTitle title;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div2;
        protected global::System.Web.UI.WebControls.Button btn1;
        protected global::System.Web.UI.WebControls.ValidationSummary val_summary;
        protected global::System.Web.UI.WebControls.HiddenField h_align;
    }
}
