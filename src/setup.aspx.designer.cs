namespace NetTG
{
    public partial class _setup
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_header;
        protected global::System.Web.UI.WebControls.Label l_no_worker;
        protected global::System.Web.UI.WebControls.Label label1;
        protected global::System.Web.UI.WebControls.Button btnDisconnect;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_mdb;
        protected global::System.Web.UI.WebControls.DropDownList combo1;
        protected global::System.Web.UI.WebControls.Button btnConnect;
        protected global::System.Web.UI.WebControls.Label lRequired;
        protected global::System.Web.UI.WebControls.Label label2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_queue;
        protected global::System.Web.UI.WebControls.Label lqueue;
        protected global::System.Web.UI.WebControls.Table table1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_no_mdb;
        protected global::System.Web.UI.WebControls.Label label3;
        protected global::System.Web.UI.WebControls.Label label4;
        protected global::System.Web.UI.WebControls.HiddenField h_warning;
        protected global::System.Web.UI.WebControls.Label lstatus;
    }
}
