namespace NetTG
{
    public partial class statistics
    {
        protected global::System.Web.UI.WebControls.Label lheader;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div1;
        protected global::System.Web.UI.WebControls.Label label1;
        protected global::System.Web.UI.WebControls.Table table1;
        protected global::System.Web.UI.WebControls.Label label2;
        protected global::System.Web.UI.WebControls.Table table2;
        protected global::System.Web.UI.WebControls.Label label3;
        protected global::System.Web.UI.WebControls.Table table3;
    }
}
