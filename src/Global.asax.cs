/*
 * Runs the site's application events and a background loop that writes queued test results to the
 * database. At startup, StartWorker launches a worker whose loop every 100 ms takes at most one
 * entry from each of three ConcurrentDictionary queues in Application state ("g_datac", "g_dataf",
 * "g_zv"). It turns that entry into INSERT statements and runs them through
 * DbUtil.ExecuteNonQuery. Failed writes and unhandled request errors only raise the static
 * counters, which the setup and statistics pages read together with the connection flags. An entry
 * is removed whether or not its write succeeded, so a failed write is counted and not retried.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.SessionState;

namespace NetTG
{
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Read by the master page, setup and statistics to choose header style, access checks and
        /// what to display.
        /// </summary>
        public static bool g_connected;
        /// <summary>
        /// Holds StartWorker's result; setup disables its Connect button while this is false.
        /// </summary>
        public static bool g_worker = false;
        public static string g_mdb_name;
        /// <summary>
        /// Statistics shows g_counter minus g_start_counter as the number of started tests.
        /// </summary>
        public static int g_start_counter;
        public static int g_counter;
        public static double g_version = 0;

        /// <summary>
        /// The counters below are raised with Interlocked.Increment where shown, because request
        /// threads and the worker loop can update them at the same time.
        /// </summary>
        public static int g_err_transmit;    //errors in the data transmission
        public static int g_err_datac;       //errors when recording df data (common data)
        public static int g_err_dataf;       //errors when recording custom field data
        public static int g_err_datai;       //errors when recording data of answers
        public static int g_err_test;        //generic Test errors
        public static int g_err_http;        //generic Http errors
        public static int g_err_data;        //generic System.Data errors    
        public static int g_err_io;          //generic System.IO errors
        public static int g_err_mal;         //potentially malicious input is received from the client as part of the request data
        public static int g_err_default;     //All others errors

        /// <summary>
        /// Code that runs on application startup
        /// </summary>      
        void Application_Start(object sender, EventArgs e)
        {
            //try start worker flag for writing data into db
            g_worker = StartWorker();

            //write log
            Common.WriteStartLog();

            string default_db_path = Server.MapPath("~/App_Data/") + "wintg.mdb";
            if (File.Exists(default_db_path))
            {
                //try to connect to really small default db - to load connection settings in Application         
                string errmsg;
                // The result and errmsg are discarded, so startup finishes the same way whether or
                // not this connection succeeds.
                WinTG.ConnectTest("wintg.mdb", out errmsg);
            }
        }

        /// <summary>
        /// Code that runs on application shutdown
        /// </summary>     
        void Application_End(object sender, EventArgs e)
        {
            Common.WriteEndLog(Application);
        }

        /// <summary>
        /// Handle errors raised by any application method on application object
        /// </summary>    
        void Application_Error(object sender, EventArgs e)
        {
            Exception unhandledException = Server.GetLastError();
            // A 404 whose exact type is HttpException returns at once, with no counter raised and
            // no transfer.
            if (unhandledException.GetType() == typeof(HttpException) &&
               ((HttpException)unhandledException).GetHttpCode() == 404)
                return;

            // Only an inner exception with a stack trace is classified, and the first match wins:
            // HTTP type first, then stack-trace text. For example, an inner IOException whose
            // trace contains "System.IO." goes to SystemIOErrorPage.aspx.
            Exception innerException = unhandledException.InnerException;
            if (innerException != null && innerException.StackTrace != null)
            {
                // The is check also matches types derived from HttpException.
                if (innerException.GetType() == typeof(HttpException) || innerException is HttpException)
                {
                    Interlocked.Increment(ref g_err_http);
                    Server.Transfer("HttpErrorPage.aspx"); return;
                }
                else if (innerException.StackTrace.Contains("System.IO."))
                {
                    Interlocked.Increment(ref g_err_io);
                    Server.Transfer("SystemIOErrorPage.aspx"); return;
                }
                else if (innerException.StackTrace.Contains("System.Data."))
                {
                    Interlocked.Increment(ref g_err_data);
                    Server.Transfer("SystemDataErrorPage.aspx"); return;
                }
            }
            else if (unhandledException is HttpRequestValidationException)
            {
                // Reached only when there is no inner exception with a stack trace; any other
                // exception falls through with no counter raised and no transfer.
                Interlocked.Increment(ref g_err_mal);
                return;
            }
        }

        /// <summary>
        /// Code that runs when a new session is started
        /// </summary>     
        void Session_Start(object sender, EventArgs e)
        { }

        /// <summary>
        /// Code that runs when a session ends
        /// </summary>    
        void Session_End(object sender, EventArgs e)
        { }

        /// <summary>
        /// Try start worker flag - return true if start success
        /// </summary>       
        private bool StartWorker()
        {
            // The worker is kept in Application["worker"] so it stays reachable for the life of
            // the application; the method reports whether it is running right after start.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new BackgroundWorker.DoWorkEventHandler(worker_DoWork);
            worker.RunWorker();          
            Application["worker"] = worker;
            return worker.IsRunning;
        }

        /// <summary>
        /// Background worker that executes this method will be responsible for writing test data into the database
        /// </summary>
        private void worker_DoWork()
        {
            // Each pass handles at most one entry per queue, in the fixed order common, fields,
            // answers, so one queue drains at roughly ten entries a second; 30 queued common
            // entries need about three seconds.
            while (true)
            {
                Thread.Sleep(100);

                string[] removed_common;
                string[,] removed_rows;

                // A queue key that has not been created yet is skipped on this pass.
                if (Application["g_datac"] != null)
                {
                    if (!((ConcurrentDictionary<int, string[]>)Application["g_datac"]).IsEmpty)
                    {
                        // ElementAt(0) takes whatever entry the dictionary enumerates first, which
                        // is not necessarily the lowest key or the oldest entry.
                        var data = ((ConcurrentDictionary<int, string[]>)Application["g_datac"]).ElementAt(0);
                        string[] values = data.Value;
                        int key = data.Key;

                        try
                        {
                            // The removal in finally runs even if dispatch returns false or
                            // throws, so each entry is attempted exactly once.
                            if (!DispatchCommonData(key, values))
                                Interlocked.Increment(ref g_err_datac);
                        }
                        finally
                        {
                            ((ConcurrentDictionary<int, string[]>)Application["g_datac"]).TryRemove(key, out removed_common);
                        }
                    }
                }

                if (Application["g_dataf"] != null)
                {
                    if (!((ConcurrentDictionary<int, string[,]>)Application["g_dataf"]).IsEmpty)
                    {
                        var data = ((ConcurrentDictionary<int, string[,]>)Application["g_dataf"]).ElementAt(0);
                        string[,] values = data.Value;
                        int key = data.Key;

                        try
                        {
                            // Same single-attempt pattern as the common data, counted in
                            // g_err_dataf.
                            if (!DispatchFields(key, values))
                                Interlocked.Increment(ref g_err_dataf);
                        }
                        finally
                        {
                            ((ConcurrentDictionary<int, string[,]>)Application["g_dataf"]).TryRemove(key, out removed_rows);
                        }
                    }
                }

                if (Application["g_zv"] != null)
                {
                    if (!((ConcurrentDictionary<int, string[,]>)Application["g_zv"]).IsEmpty)
                    {
                        var data = ((ConcurrentDictionary<int, string[,]>)Application["g_zv"]).ElementAt(0);
                        string[,] values = data.Value;
                        int key = data.Key;

                        try
                        {
                            // Same single-attempt pattern, counted in g_err_datai.
                            if (!DispatchAnswers(key, values))
                                Interlocked.Increment(ref g_err_datai);
                        }
                        finally
                        {
                            ((ConcurrentDictionary<int, string[,]>)Application["g_zv"]).TryRemove(key, out removed_rows);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Try write datac data into the database - return true if success
        /// </summary>
        private bool DispatchCommonData(int id, string[] values)
        {         
            //write common test data into the database     
            try
            {          
                // Each value is pasted verbatim after the id, so the values must already be SQL
                // literal text, in the order of the nine columns after id.
                string query = "insert into datac (id, test_date, test_time, blank_answers, last_answer, go_back, correction_answers, username, finished, os) values (" + id.ToString() + ", ";
                // The loop stops before the last element, which is appended with ");" so that no
                // trailing comma remains; an empty array makes values[-1] throw, and the catch
                // returns false.
                for (int i = values.GetLowerBound(0); i < values.GetUpperBound(0); i++)
                {
                    query += values[i] + ", ";
                }
                query += values[values.GetUpperBound(0)] + ");";

                // Success means exactly one row was affected.
                if (DbUtil.ExecuteNonQuery(query)==1)
                    return true;

                return false;
            }        
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Try write dataf data into the database - return true if success
        /// </summary>
        private bool DispatchFields(int id, string[,] values)
        {          
            //write user-defined data fields into the database
            string pvars = " (id, ";

            try
            {
                // Each row of values is a pair of column name and literal. For example, id 7 with
                // {{"age","'30'"},{"city","'X'"}} becomes: insert into dataf  (id, age, city)
                // values (7, '30', 'X');
                string qvars = "values (" + id.ToString() + ", ";
                for (int i = 0; i <= values.GetUpperBound(0); i++)
                {
                    pvars += values[i, 0] + ", ";
                    qvars += values[i, 1] + ", ";
                }
                // Remove(Length - 2) strips the trailing ", "; with zero rows it strips the comma
                // after id, giving (id) values (7).
                pvars = pvars.Remove(pvars.Length - 2) + ") ";
                qvars = qvars.Remove(qvars.Length - 2) + ")";

                string query = "insert into dataf " + pvars + qvars + ";";

                if (DbUtil.ExecuteNonQuery(query) == 1)
                    return true;

                return false;
            }       
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Try write datazv data into the database - return true if success
        /// </summary>
        private bool DispatchAnswers(int id, string[,] values)
        {
            // This check sits outside the try; an empty item table returns false, which the worker
            // counts as a failure.
            if (((DataTable)Application["g_items"]).Rows.Count == 0)
                return false;

            //insert citation marks in prev array
            Common.QuotedArray(ref values);

            //data stored in several tables
            string separator = Environment.NewLine;
            // Row i of values belongs to row i of the "g_items" table, and its columns are that
            // item's answer parts.
            string tblname, query, pvars, qvars;
            // Counts inserts that did not affect exactly one row; any failure makes the call
            // return false, but inserts that already succeeded stay in the database.
            int failed = 0;
            int i = 0;
            string temp_tblname = string.Empty;
                       
            try
            {
              // Builds one INSERT for each run of consecutive items whose ids map to the same
              // "datai" table. With ids 1, 2, 3 mapping to tables 1, 1, 2, it writes datai1 (id,
              // item1, item2) and then datai2 (id, item3); a table that appears again later gets
              // its own insert.
              do
              {
                  pvars = " (id, ";
                  qvars = "values (" + id.ToString() + ", ";
                  tblname = "datai" + WinTG.GetTableID((int)((DataTable)Application["g_items"]).Rows[i]["id"]).ToString();
                    do
                    {
                        pvars += "item" + ((DataTable)Application["g_items"]).Rows[i]["id"].ToString() + ", ";
                        // Non-blank parts are joined with Environment.NewLine inside one
                        // single-quoted literal. {"A", "", "C"} gives 'A', newline, 'C'; a row
                        // with every part blank gives null.
                        string literal = "'";
                        for (int k = values.GetLowerBound(1); k <= values.GetUpperBound(1); k++)
                        {
                            if (!string.IsNullOrWhiteSpace(values[i, k]))
                            {
                                if (literal == "'")
                                    literal += values[i, k];
                                else
                                    literal += separator + values[i, k];
                            }
                         }
                        if (literal == "'")
                            literal = "null, ";
                        else
                            literal += "', ";
                        qvars += literal;
                        i++;
                        // Looks ahead at the next item's table; once i passes the last row,
                        // temp_tblname keeps its old value, and the row-count test ends both
                        // loops.
                        if (i <= ((DataTable)Application["g_items"]).Rows.Count - 1)
                            temp_tblname = "datai" + WinTG.GetTableID((int)((DataTable)Application["g_items"]).Rows[i]["id"]).ToString();
                    } while ((i <= ((DataTable)Application["g_items"]).Rows.Count - 1) && (temp_tblname == tblname));

                    pvars = pvars.Remove(pvars.Length - 2) + ") ";
                    qvars = qvars.Remove(qvars.Length - 2) + ")";
                    query = "insert into " + tblname + pvars + qvars + ";";
                    // A count other than 1 is recorded without stopping the remaining tables.
                    if (DbUtil.ExecuteNonQuery(query) != 1)
                        failed++;
              } while (i <= ((DataTable)Application["g_items"]).Rows.Count - 1);

                if (failed == 0)
                    return true;

                return false;
            }      
            catch
            {
                return false;
            }
        }
    }
}
