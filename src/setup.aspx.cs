/*
 * Admin page for choosing a WinTG .mdb file from App_Data, connecting to it or disconnecting, and
 * watching the write-queue lengths. Connect checks the file's version and lock state, then
 * redirects to login.aspx with the file name; no connection is made at that point. When
 * Session["tmp_mdb"] holds a name, Page_Load calls TryConnect. On success TryConnect copies
 * tmp_permission and tmp_username into the real session keys, then clears the temporary keys.
 * Draw_Page rebuilds every visible element from Global's flags, and it runs again after each
 * connect or disconnect attempt so the page shows the new state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace NetTG
{
    public partial class _setup : System.Web.UI.Page
    {
        /// <summary>
        /// Redirect users who are not administrators to login.aspx page while a database is connected
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            // The admin check applies only while a database is connected; with none connected,
            // anyone can open this page.
            if (Global.g_connected)
            {
                if (!WinTG.IsAdmin())
                    Response.Redirect("~/login.aspx?id=setup.aspx", true);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.ClientIDMode = ClientIDMode.Static;
            // Draws first, then TryConnect redraws after changing the connection.
            Draw_Page();
            if (Session["tmp_mdb"] != null)
            {
                TryConnect((string)Session["tmp_mdb"]);
            }
        }

        private void Draw_Page()
        {
            // Connect is disabled when the background writer did not start.
            if (!Global.g_worker)
            {
                l_no_worker.Visible = true;
                btnConnect.Enabled = false;
            }
            else
            {
                l_no_worker.Visible = false;
                btnConnect.Enabled = true;
            }

            if (Global.g_connected)
                btnDisconnect.Visible = true;
            else
                btnDisconnect.Visible = false;

            // Only file names from the top level of App_Data are listed, and the current database
            // is preselected when it is among them.
            string[] files = Common.GetFiles(Server.MapPath("~/App_Data/"), "*.mdb", System.IO.SearchOption.TopDirectoryOnly);
            if (files.Length > 0)
            {
                List<string> file_list = new List<string>();
                foreach (string f in files)
                    file_list.Add(System.IO.Path.GetFileName(f));
                combo1.DataSource = file_list;
                combo1.DataBind();

                if (file_list.IndexOf(Global.g_mdb_name) != -1)
                    combo1.Text = Global.g_mdb_name;

                div_mdb.Visible = true;
                div_no_mdb.Visible = false;
            }            
            else
            {
                div_mdb.Visible = false;
                div_no_mdb.Visible = true;
            }

            if (Global.g_connected)
            {
                label1.Text = Global.g_mdb_name;
                div_header.Style["background-color"] = "#99ffcc";
                div_queue.Visible = true;
                DrawQueueTable();            
            }
            else 
            {
                // h_warning becomes "1" only in DrawQueueTable, when some queue count is not "0".
                h_warning.Value = "0";
                div_queue.Visible = false;
                label1.Text = "Unconnected";
                div_header.Style["background-color"] = "#f61810";            
            }
        }

        private void DrawQueueTable()
        {
            // Shows div_mdb while connected, even if no .mdb files were found.
            div_mdb.Visible = true;

            string[] header = { "Data in queue", "Count" };
            string[,] content = new string[3, 2];
            content[0, 0] = "General/common test data";
            if (Application["g_datac"] == null)
                content[0, 1] = "0";
            else
                content[0, 1] = ((System.Collections.Concurrent.ConcurrentDictionary<int, string[]>)Application["g_datac"]).Count.ToString();

            content[1, 0] = "Data fields";
            if (Application["g_dataf"] == null)
                content[1, 1] = "0";
            else
                content[1, 1] = ((System.Collections.Concurrent.ConcurrentDictionary<int, string[,]>)Application["g_dataf"]).Count.ToString();

            content[2, 0] = "Answers";
            if (Application["g_zv"] == null)
                content[2, 1] = "0";
            else
                content[2, 1] = ((System.Collections.Concurrent.ConcurrentDictionary<int, string[,]>)Application["g_zv"]).Count.ToString();

            // Clearing first stops rows from doubling when Draw_Page runs twice in one request.
            table1.Rows.Clear();
            if (BindArrayCustom(ref table1, content, header, "cell", "cell"))
                h_warning.Value = "1";
            else
                h_warning.Value = "0";
        }

        protected void btnConnect_Click(object sender, EventArgs e)
        {
            // Reads the raw posted value of the dropdown by key substring. A name shorter than
            // five characters, such as the empty string, counts as no selection; "x.mdb" passes.
            string file = GetPostbackValue("$combo1");
            if (file.Length < 5)
            {
                lRequired.Visible = true;
                return;
            }

            bool is_locked = false;
            // A version of -1 is reported as a file that is not in WinTG format, and versions
            // below 2 as unsupported.
            double version = WinTG.GetVersion(file, ref is_locked);
            if (version < 2)
            {
                lRequired.Visible = false;
                lstatus.Visible = true;
                lstatus.ForeColor = Color.Red;
                if (version == -1)
                    lstatus.Text = "This is not the correct mdb (Access) file type/format." + "<br />" +
                                    "You must use only mdb files created in WinTG application.";
                else if (version < 2)
                    lstatus.Text = "WinTG mdb file version number: " + version.ToString() + "<br />" +
                                    "This Access mdb file type is not supported by this version of the NetTG program (1.0).<br />" +
                                    "In this NetTG version you must use only versions of files >= 2.";
                return;
            }

            // Only locked tests can be used.
            if (!is_locked)
            {
                lstatus.ForeColor = Color.Red;
                lstatus.Text = "This wintg test is unlocked." + "<br>" +
                               "You can not use tests that are in the unlocked state." + "<br />" +
                               "To use this test you have to lock it using WinTG application.";
                return;
            }

            Response.Redirect("~/login.aspx?id=setup.aspx&mdb=" + file, true);
        }

        private void TryConnect(string db_name)
        {
            lRequired.Visible = false;
            lstatus.Visible = true;

            try
            {
                string error_msg = string.Empty;
                bool ret = WinTG.ConnectTest(db_name, out error_msg);
                if (ret)
                {                  
                    // Permissions are promoted only when both temporary values are present.
                    if (Session["tmp_permission"] != null && Session["tmp_username"] != null)
                    {
                        //Successfully connected to the db and return from login.aspx page   
                        Session["permission"] = Session["tmp_permission"];
                        Session["username"] = Session["tmp_username"];
                    }

                    //force reload cached data
                    if (Cache["home_images"] != null)
                        Cache.Remove("home_images");

                    if (Cache["instruction"] != null)
                        Cache.Remove("instruction");

                    lstatus.Text = "Successfully completed connecting to the database" + "<br>" + DateTime.Now.ToString();
                    lstatus.ForeColor = Color.Black;

                    combo1.Text = db_name;
                }
                else
                {
                    lstatus.Text = "Connecting to database failed." + "<br>" + "Cause of error:" + "<br>" + error_msg + "<br>" + DateTime.Now.ToString();
                    lstatus.ForeColor = Color.Red;
                }               
            }
            catch (Exception ex)
            {
                lstatus.Text = "Connecting to database failed. Cause of error: " + ex.Message + "<br>" + DateTime.Now.ToString();
                lstatus.ForeColor = Color.Red;
            }
            finally
            {
                // The temporary keys, including tmp_mdb, are cleared only when both tmp_permission
                // and tmp_username are set; otherwise tmp_mdb stays, and the next load of this
                // page tries to connect again.
                if (Session["tmp_permission"] != null && Session["tmp_username"] != null)
                {
                    Session["tmp_permission"] = null;
                    Session["tmp_username"] = null;
                    Session["tmp_mdb"] = null;
                }
            }

            Draw_Page();
        }

        protected void btnDisconnect_Click(object sender, EventArgs e)
        {
            try
            {
                bool ret = WinTG.DisconnectTest();
                if (ret)
                {
                    //force reload cached data
                    if (Cache["home_images"] != null)
                        Cache.Remove("home_images");

                    if (Cache["instruction"] != null)
                        Cache.Remove("instruction");

                    lstatus.Text = "Disconnect from the database successfully completed<br>" + DateTime.Now.ToString();
                    lstatus.ForeColor = Color.Black;
                }
                else
                {
                    lstatus.Text = "Disconnect from the database failed<br>" + DateTime.Now.ToString();
                    lstatus.ForeColor = Color.Red;
                }
            }
            catch (Exception ex)
            {
                lstatus.Text = "Disconnect from the database failed. Cause of error: " + "<br>" + ex.Message + "<br>" + DateTime.Now.ToString();
                lstatus.ForeColor = Color.Red;
            }

            lstatus.Visible = true;
            lRequired.Visible = false;
            Draw_Page();
        }

        /// <summary>
        /// Returns the first form field whose key contains the substring, so
        /// "ctl00$MainContent$combo1" matches "$combo1"; it returns "" when no key matches.
        /// </summary>
        private string GetPostbackValue(string substring)
        {
            var nv = Request.Form;
            if (nv == null || string.IsNullOrWhiteSpace(substring))
                return "";
           
            var postback_keys = nv.AllKeys;
            for (int i = 0; i != postback_keys.Length; i++)
            {
                if (postback_keys[i].IndexOf(substring) != -1)
                   return nv[i];
            }
            return "";
        }

          /// <summary>
        /// Methods that return the result of a query to html table
        /// </summary>
        /// <param name="mytable">Asp.net table</param>
        /// <param name="data">Content rows,coluumns</param>
        /// <param name="my_header">header</param>
        /// <param name="header_css">css header</param>
        /// <param name="cell_css">css cell</param>
        private bool BindArrayCustom(ref Table mytable, string[,] data, string[] my_header, string header_css, string cell_css)
        {
            // Adds a header row, then one row per data row. Every column after the first is black
            // when it is exactly "0" and red otherwise, and any red cell makes the method return
            // true; for counts "0", "3", "0" it returns true.
            bool found_non_zero = false;
                     
            //Add header
            if (my_header != null)
            {
                TableHeaderRow hRow = new TableHeaderRow();
                for (int j = 0; j != my_header.Length; j++)
                {
                    TableCell hCell = new TableCell();
                    hCell.Controls.Add(new LiteralControl(my_header[j]));

                    if (!string.IsNullOrWhiteSpace(header_css))
                        hCell.CssClass = header_css;

                    hRow.Cells.Add(hCell);
                }

                mytable.Rows.Add(hRow);
            }

            for (int i = 0; i <= data.GetUpperBound(0); i++)
            {
                TableRow row = new TableRow();

                for (int j = 0; j <= data.GetUpperBound(1); j++)
                {
                    TableCell cell = new TableCell();
                    cell.Controls.Add(new LiteralControl(data[i, j]));
                    if (!string.IsNullOrWhiteSpace(cell_css))
                        cell.CssClass = cell_css;

                    if (j > 0)
                    {
                        // This is a string comparison, so "00" or an empty count is treated as
                        // non-zero.
                        if (data[i, j] == "0")
                        {
                            cell.ForeColor = Color.Black;
                        }
                        else
                        {
                            cell.ForeColor = Color.Red;
                            found_non_zero = true;
                        }
                    }

                    row.Cells.Add(cell);
                }

                mytable.Rows.Add(row);
            }

            return found_non_zero;
        }
    }
}
