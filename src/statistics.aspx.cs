/*
 * Shows administrators three tables for the connected database: overall counts, current
 * write-queue lengths and the error counters from Global. Non-admins are redirected to login while
 * a database is connected. When none is connected, only a header label is shown.
 */
using System;
using System.Web.UI.WebControls;

namespace NetTG
{
    public partial class statistics : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //Only administrators can visit this page (connect to db)
            if (Global.g_connected)
            {
                // The redirect ends the response, so Draw_Page below runs only for administrators.
                if (!WinTG.IsAdmin())
                    Response.Redirect("~/login.aspx?id=statistics.aspx", true);
            }

            if (!Global.g_connected)
            {
                lheader.Visible = true;
                div1.Visible = false;
            }
            else
            {
                lheader.Visible = false;
                Draw_Page();
                div1.Visible = true;
            }
        }

        private void Draw_Page()
        {
            //Statistics
            string[] header1 = { "Statistics", "Value/Count" };
            string[,] content1 = new string[9, 2];
            content1[0, 0] = "Database name";
            content1[0, 1] = Global.g_mdb_name;
            content1[1, 0] = "Connection time";
            content1[1, 1] = (string)Application["g_connect_time"];
            content1[2, 0] = "Number of items in the test";
            content1[2, 1] = ((System.Data.DataTable)Application["g_items"]).Rows.Count.ToString();
            content1[3, 0] = "Number of user-defined data fields";
            if (Application["g_fields"] != null)
                content1[3, 1] = ((System.Data.DataTable)Application["g_fields"]).Rows.Count.ToString();
            else
                content1[3, 1] = "0";
            content1[4, 0] = "Total number of started Tests (finished + unfinished)";
            // For example, counters of 120 and 100 show 20 started tests.
            content1[4, 1] = (Global.g_counter - Global.g_start_counter).ToString();
            content1[5, 0] = "Number of records (general/common test data )";
            // The scalar is cast straight to int, so the count must come back as an Int32.
            content1[5, 1] = ((int)DbUtil.ExecuteScalar("select count(*) from datac;")).ToString();
            content1[6, 0] = "Number of records (data fields)";
            if (Application["g_fields"] != null)
            {
                // dataf is counted only when a field table exists; a blank result leaves the cell
                // null.
                object temp = DbUtil.ExecuteScalar("select count(*) from dataf;");
                if (!string.IsNullOrWhiteSpace(temp.ToString()))
                    content1[6, 1] = temp.ToString();
            }
            else
                content1[6, 1] = "0";

            content1[7, 0] = "Number of records (answers)";
            // Only table datai1 is counted, so answers written to other datai tables are not
            // included here.
            content1[7, 1] = ((int)DbUtil.ExecuteScalar("select count(*) from datai1;")).ToString();
                                                                
            table1.Rows.Clear();
            // Each table is shown only when DbUtil.BindArray returns true.
            if (DbUtil.BindArray(content1, header1, "tableHeader", "cell", ref table1))
                table1.Visible = true;
            else
                table1.Visible = false;

            //Queue
            string[] header2 = { "Data in queue", "Count" };
            // Same queue counts as the setup page; a queue that has not been created shows 0.
            string[,] content2 = new string[3, 2];           
            content2[0, 0] = "General/common test data";
            if (Application["g_datac"] == null)
                content2[0, 1] = "0";
            else
                content2[0, 1] = ((System.Collections.Concurrent.ConcurrentDictionary<int, string[]>)Application["g_datac"]).Count.ToString();

            content2[1, 0] = "Data fields";
            if (Application["g_dataf"] == null)
                content2[1, 1] = "0";
            else
                content2[1, 1] = ((System.Collections.Concurrent.ConcurrentDictionary<int, string[,]>)Application["g_dataf"]).Count.ToString();

            content2[2, 0] = "Answers";
            if (Application["g_zv"] == null)
                content2[2, 1] = "0";
            else
                content2[2, 1] = ((System.Collections.Concurrent.ConcurrentDictionary<int, string[,]>)Application["g_zv"]).Count.ToString();
                                        
            table2.Rows.Clear();
            if (DbUtil.BindArray(content2, header2, "tableHeader", "cell", ref table2))
                table2.Visible = true;
            else
                table2.Visible = false;
                   
            //Errors
            string[] header3 = { "Error", "Count" };
            // The counters are read with plain reads while other threads may raise them, so each
            // shows its value at that moment.
            string[,] content3 = new string[10, 2];
            content3[0, 0] = "Number of errors in the transmission of data";
            content3[0, 1] = Global.g_err_transmit.ToString();
            content3[1, 0] = "Number of errors when recording data (common data)";
            content3[1, 1] = Global.g_err_datac.ToString();
            content3[2, 0] = "Number of errors when recording data (data fields)";
            content3[2, 1] = Global.g_err_dataf.ToString();
            content3[3, 0] = "Number of errors when recording data (answers)";
            content3[3, 1] = Global.g_err_datai.ToString();
            content3[4, 0] = "Number of generic Test errors";
            content3[4, 1] = Global.g_err_test.ToString();
            content3[5, 0] = "Number of generic Http errors";
            content3[5, 1] = Global.g_err_http.ToString();
            content3[6, 0] = "Number of generic System.IO errors";
            content3[6, 1] = Global.g_err_io.ToString();
            content3[7, 0] = "Number of generic System.Data errors";
            content3[7, 1] = Global.g_err_data.ToString();
            content3[8, 0] = "Potentially malicious input string is received from the client as part of the request data ";
            content3[8, 1] = Global.g_err_mal.ToString();
            content3[9, 0] = "Number of General errors";
            content3[9, 1] = Global.g_err_default.ToString();
           
            table3.Rows.Clear();
            if (DbUtil.BindArray(content3, header3, "tableHeader", "cell", ref table3))
                table3.Visible = true;
            else
                table3.Visible = false;                            
        }
    }
}
