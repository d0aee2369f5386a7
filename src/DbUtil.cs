/*
 * Data access over a Jet database file in the application data directory, built on OLE DB. A
 * shared connection string can be pointed at another file name, and four query helpers each open a
 * new connection, run the SQL text, and turn any failure into null or -1. ExecReader runs the same
 * row reading against a file named per call. The remaining helpers fill a Web Forms Table from
 * query rows or from one- and two-dimensional string arrays. DrawHTMLTable reads through
 * ExecuteReader, so it uses whichever database SetConnectionString chose last.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace NetTG
{
    public static class DbUtil
    {
        /// <summary>
        /// Serializes assignments to conString; the query methods read conString without taking
        /// this lock and see the value assigned last.
        /// </summary>
        static readonly object conStringLock = new object();
        /// <summary>
        /// The {wintg_name.mdb} token is replaced by a database file name, and |DataDirectory| is
        /// resolved by the data provider, which in ASP.NET maps to App_Data.
        /// </summary>
        public const string default_conString =
                                    @"Data Source=|DataDirectory|\{wintg_name.mdb};" +
                                    "Provider=Microsoft.Jet.OLEDB.4.0;" +
                                    "Jet OLEDB:Engine Type=5;" +
                                    "Jet OLEDB:Database Password=DB_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Shared by every request in the app domain, so a change redirects all later
        /// ExecuteReader, ExecuteScalar, GetDataTable and ExecuteNonQuery calls, including
        /// DrawHTMLTable.
        /// </summary>
        public static string conString = default_conString;
        public static void SetConnectionString(string db_name)
        {//очевидно, этот метод может работать только с одной БД
            lock (conStringLock)
            {
                // A null or blank name restores the default string with its token left in place; a
                // name such as "tests.mdb" gives Data Source=|DataDirectory|\tests.mdb.
                if (!string.IsNullOrWhiteSpace(db_name))
                {
                    conString = default_conString.Replace("{wintg_name.mdb}", db_name);
                }
                else
                {
                    conString = default_conString;
                }
            }
        }
        /// <summary>
        /// Returns every row as a list of field strings in column order. An empty result gives an
        /// empty list, but any exception while opening, executing or reading gives null, so callers
        /// must tell these two cases apart.
        /// </summary>
        public static List<List<string>> ExecuteReader(string sql)
        {
            List<List<string>> records = new List<List<string>>();
            using (OleDbConnection connection = new OleDbConnection(conString))
            {
                using (OleDbCommand command = new OleDbCommand(sql, connection))
                {
                    OleDbDataReader reader = null;
                    try
                    {
                        connection.Open();
                        reader = command.ExecuteReader();
                        while( reader.Read() )
                        {
                            List<string> dbRecord = new List<string>();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                // ToString turns DBNull into an empty string and formats numbers
                                // and dates with the current culture.
                                dbRecord.Add(reader[i].ToString());
                            }
                            records.Add(dbRecord);
                        }
                    }
                    catch
                    {
                        // Returning from inside catch still runs the finally block, so the reader
                        // and the connection are closed before null reaches the caller.
                        return null;
                    }
                    finally
                    {
                        if (reader != null) reader.Close();
                        if (connection != null) connection.Close();
                    }
                }
            }
            return records;
        }
        /// <summary>
        /// Yields the first column of the first row. Null means either that no row came back or
        /// that a step threw, and a database NULL arrives as DBNull.Value rather than null.
        /// </summary>
        public static object ExecuteScalar(string sql)
        {
            object val = null;
            using (OleDbConnection connection = new OleDbConnection(conString))
            {
                using (OleDbCommand command = new OleDbCommand(sql, connection))
                {
                    try
                    {
                        connection.Open();
                        val = command.ExecuteScalar(); //Вернет NULL, если запрос не возвращает строки
                    }
                    catch
                    {
                        return null;
                    }
                    finally
                    {
                        if (connection != null) connection.Close();
                    }
                }
            }
            return val;
        }
        /// <summary>
        /// Copies the result's columns and rows into a new DataTable. Null reports a failure and an
        /// empty table reports an empty result; the connection is opened here and closed in finally
        /// instead of being left to Fill.
        /// </summary>
        public static DataTable GetDataTable(string sql)
        {
            DataTable dTable = new DataTable();
            using (OleDbConnection connection = new OleDbConnection(conString))
            {
                using (OleDbCommand command = new OleDbCommand(sql, connection))
                {
                    using (OleDbDataAdapter adapter = new OleDbDataAdapter(command))
                    {
                        try
                        {
                            connection.Open();
                            adapter.Fill(dTable);
                        }
                        catch
                        {
                            return null;
                        }
                        finally
                        {
                            if (connection != null) connection.Close();
                        }
                    }
                }
            }
            return dTable;
        }
        /// <summary>
        /// Returns the row count the provider reports, or -1 when opening or executing throws; a
        /// caller cannot tell a failure from a provider result of -1.
        /// </summary>
        public static int ExecuteNonQuery(string sql)
        {
            int retval = -1;
            using (OleDbConnection connection = new OleDbConnection(conString))
            {
                using (OleDbCommand command = new OleDbCommand(sql, connection))
                {
                    try
                    {
                        connection.Open();
                        retval = command.ExecuteNonQuery(); //Число затронутых строк
                    }
                    catch
                    {
                        return -1;
                    }
                    finally
                    {
                        if (connection != null) connection.Close();
                    }
                }
            }
            return retval;
        }
        /// <summary>
        /// Reads rows the same way as ExecuteReader, but against a file named in this call. The
        /// connection string is built locally from the default, so the shared conString is neither
        /// read nor changed, and a blank SQL string or file name returns null without opening
        /// anything.
        /// </summary>
        public static List<List<string>> ExecReader(string sql, string mdb_name)
        {
            if (string.IsNullOrWhiteSpace(sql) || string.IsNullOrWhiteSpace(mdb_name)) return null;

            // For example, mdb_name "archive.mdb" puts Data Source=|DataDirectory|\archive.mdb in
            // this call's string only.
            string new_conString = DbUtil.default_conString.Replace("{wintg_name.mdb}", mdb_name);
            List<List<string>> records = new List<List<string>>();
            using (OleDbConnection connection = new OleDbConnection(new_conString))
            {
                using (OleDbCommand command = new OleDbCommand(sql, connection))
                {
                    OleDbDataReader reader = null;
                    try
                    {
                        connection.Open();
                        reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            List<string> dbRecord = new List<string>();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                dbRecord.Add(reader[i].ToString());
                            }
                            records.Add(dbRecord);
                        }
                    }
                    catch
                    {
                        // As in ExecuteReader, a failure is reported as null after finally has
                        // closed the reader and the connection.
                        return null;
                    }
                    finally
                    {
                        if (reader != null) reader.Close();
                        if (connection != null) connection.Close();
                    }
                }
            }            
            return records;             
        }
        //только для одной выборки данных из БД
        public static bool DrawHTMLTable(string sql, string[] my_header, string header_css, string cell_css, ref Table mytable)
        {
            // False covers a null table, blank SQL and a failed query; an empty result still
            // returns true and adds at most the header row.
            if (mytable == null || string.IsNullOrWhiteSpace(sql)) return false;

            // Padding is set before the query runs, so it stays applied even when the method then
            // returns false.
            mytable.CellPadding = 3;
            // Goes through ExecuteReader and therefore through the shared connection string, not a
            // database file chosen for this call.
            List<List<string>> list = DbUtil.ExecuteReader(sql);
            if (list == null) return false;

            // Header texts go in as literal markup, and their number does not have to match the
            // number of columns the query returns.
            if (my_header != null)
            {
                TableHeaderRow hRow = new TableHeaderRow();
                for (int i = 0; i != my_header.Length; i++)
                {
                    TableCell cell = new TableCell();
                    cell.Controls.Add(new LiteralControl(my_header[i]));
                    if (!string.IsNullOrWhiteSpace(header_css)) cell.CssClass = header_css;
                    hRow.Cells.Add(cell);
                }
                mytable.Rows.Add(hRow);
            }
            // Adds one row per record and one cell per field after any rows the table already
            // holds; values go into LiteralControl as they are.
            for (int i = 0; i != list.Count; i++)
            {
                List<string> vals = list[i];
                TableRow myRow = new TableRow();
                for (int j = 0; j != vals.Count; j++)
                {
                    TableCell cell = new TableCell();
                    cell.Controls.Add(new LiteralControl(vals[j]));
                    if (!string.IsNullOrWhiteSpace(cell_css)) cell.CssClass = cell_css;
                    myRow.Cells.Add(cell);
                }
                mytable.Rows.Add(myRow);
            }
            return true;
        }
        /// <summary>
        /// Lays a string array out as one row of cells when vertical is false, or as one
        /// single-cell row per element when it is true. The single header cell is added only in
        /// vertical mode, so my_header is ignored for a horizontal layout.
        /// </summary>
        public static bool BindArray(string[] data, bool vertical, string my_header, string header_css, string cell_css, ref Table mytable)
        {
            if (data == null || mytable == null) return false;

            mytable.CellPadding = 3;
            // In vertical mode with a header, the header comes first, so {"a","b"} renders as a
            // header row, then a row a and a row b.
            if ((my_header != null) && (vertical))
            {
                TableHeaderRow hRow = new TableHeaderRow();
                TableCell cell = new TableCell();
                cell.Controls.Add(new LiteralControl(my_header));
                if (!string.IsNullOrWhiteSpace(header_css)) cell.CssClass = header_css;
                hRow.Cells.Add(cell);           
                mytable.Rows.Add(hRow);
            }
            if (!vertical)
            {
                // In horizontal mode, {"a","b"} renders as one row with cells a and b and no
                // header.
                TableRow myRow = new TableRow();
                for (int i = 0; i < data.Length; i++)
                {
                    TableCell cell = new TableCell();
                    cell.Controls.Add(new LiteralControl(data[i]));
                    if (!string.IsNullOrWhiteSpace(cell_css)) cell.CssClass = cell_css;
                    myRow.Cells.Add(cell);
                }
                mytable.Rows.Add(myRow);
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    TableRow myRow = new TableRow();
                    TableCell cell = new TableCell();
                    cell.Controls.Add(new LiteralControl(data[i]));
                    if (!string.IsNullOrWhiteSpace(cell_css)) cell.CssClass = cell_css;
                    myRow.Cells.Add(cell);
                    mytable.Rows.Add(myRow);
                }
            }
            return true;
        }
        /// <summary>
        /// Dimension 0 gives the rows and dimension 1 the columns, so a [2,3] array renders as two
        /// rows of three cells under the optional header row.
        /// </summary>
        public static bool BindArray(string[,] data, string[] my_header, string header_css, string cell_css, ref Table mytable)
        {
            if (data == null || mytable == null) return false;

            mytable.CellPadding = 3;
            if (my_header != null)
            {
                TableHeaderRow hRow = new TableHeaderRow();
                for (int i = 0; i != my_header.Length; i++)
                {
                    TableCell cell = new TableCell();
                    cell.Controls.Add(new LiteralControl(my_header[i]));
                    if (!string.IsNullOrWhiteSpace(header_css)) cell.CssClass = header_css;
                    hRow.Cells.Add(cell);
                }
                mytable.Rows.Add(hRow);
            }
            // The loops run from 0 to the upper bounds, which matches arrays created with new
            // string[r, c].
            for (int i = 0; i <= data.GetUpperBound(0); i++)
            {
                TableRow myRow = new TableRow();
                for (int j = 0; j <= data.GetUpperBound(1); j++)
                {
                    TableCell cell = new TableCell();
                    cell.Controls.Add(new LiteralControl(data[i, j]));
                    if (!string.IsNullOrWhiteSpace(cell_css)) cell.CssClass = cell_css;
                    myRow.Cells.Add(cell);
                }
                mytable.Rows.Add(myRow);
            }
            return true;
        }
    }
}
