/*
 * Code-behind for the site's admin and status pages: error placeholders, a not-connected notice,
 * read-only tables of test fields, keyboard keys, language texts and properties, the instruction
 * viewer, the login form, the options editor and the receipt shown after a test. Most pages first
 * read the static Global.g_connected flag. While a test file is connected, they send anyone
 * WinTG.IsAdmin rejects to login.aspx, passing the page's own name as the id query value so login
 * can send the user back. Page data comes from string arrays shared through Application state
 * ("g_properties", "g_language", "g_options"), read at fixed positions. Tables are built by DbUtil
 * helpers that fill a Table passed by ref and return false on failure. The options page writes
 * back into the shared "g_options" array, so a save is seen by every session at once.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Text;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.IO.Compression;
using System.Web.UI.HtmlControls;
using System.Linq;

namespace NetTG
{
/// <summary>
/// The three error pages have empty Page_Load handlers and add no server-side behaviour.
/// </summary>
public class GenericErrorPage : Page
{
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
    }
}

public class Http404ErrorPage : Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}

public class HttpErrorPage : Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}

public class nocon : System.Web.UI.Page
{
    protected HtmlForm form1;
    protected Image Image1;
    protected Button btn1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The response may be cached publicly for seven days. SetValidUntilExpires(true) makes the
        // server's output cache ignore a browser's cache-invalidation headers until then.
        Response.Cache.SetExpires(DateTime.Now.AddDays(7));
        Response.Cache.SetCacheability(HttpCacheability.Public);
        Response.Cache.SetValidUntilExpires(true);
    }
}

public class fields : System.Web.UI.Page
{
    protected Label label1;
    protected HtmlGenericControl div1;
    protected Table table1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The admin check runs only while connected. With no test file connected, both blocks are
        // skipped and the page renders with nothing filled in.
        if (Global.g_connected)
        {
            if (!WinTG.IsAdmin()) Response.Redirect(@"~/login.aspx?id=fields.aspx", true);
        }
        // fill content
        if (Global.g_connected)
        {
            string[] t = { "Position", "Name", "Text", "Field type", "Required" };
            // 'data' & id is Access string concatenation, so field 3 is listed as data3, and rows
            // follow posit. DrawHTMLTable returns false when the query or drawing fails, which
            // hides the table.
            if (DbUtil.DrawHTMLTable("select posit, 'data' & id, caption, ftype, requir from userf order by posit;", t, "tableHeader", "cell", ref table1))
            {
                label1.Text = "Available data fields";
                table1.Visible = true;
            }
            else
            {
                label1.Text = "Not connected - Currently not available";
                table1.Visible = false;
            }
        }
    }
}

public class instruction : System.Web.UI.Page
{
    private string path = null;
    protected HtmlTitle title;
    protected HtmlForm form1;
    protected HtmlGenericControl div1;
    protected Label Label1;
    protected Button btn1;

    /// <summary>
    /// Page_Init runs before Page_Load, so each redirect here (ending the response) stops the
    /// request before any control is filled. The order is: no connection goes to nocon.aspx, an
    /// unchecked user goes to login, and an empty instruction path (property 4, described as
    /// "Instruction full path" on the properties page) goes to dataf.aspx.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        if (!Global.g_connected) Response.Redirect(@"~/nocon.aspx", true);
        if (!WinTG.CheckUser()) Response.Redirect(@"~/login.aspx?id=instruction.aspx", true);
        path = ((string[])HttpContext.Current.Application["g_properties"])[4];
        if (String.IsNullOrWhiteSpace(path)) Response.Redirect(@"~/dataf.aspx", true);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        title.Text = ((string[])HttpContext.Current.Application["g_language"])[2];
        btn1.Text = ((string[])HttpContext.Current.Application["g_language"])[4];
        // The rendered text is cached application-wide under "instruction", so every user shares
        // one copy and only a cache miss reads the file.
        if (Cache["instruction"] == null) Draw_Text();
        else
            Label1.Text = Cache["instruction"].ToString();
    }

    private void Draw_Text()
    {
        // Only the file name of the configured path is kept and looked up in the site's
        // ~/instruction/ folder, so a configured C:\x\sample.txt is read as
        // ~/instruction/sample.txt.
        string fileName = Path.GetFileName(path);
        string fullPath = Server.MapPath(@"~/instruction/") + fileName;
        if (File.Exists(fullPath))
        {
            // The cache is filled only after a successful read, so a failed read is tried again on
            // the next request.
            if (ReadFile(fullPath))  // if read is Success
                CreateCache(@"~/instruction/");
        }
        else
        {
            // A configured file that is not in the folder sends the user on to dataf.aspx.
            Response.Redirect(@"~/dataf.aspx", true);
        }
    }

    private bool ReadFile(string fileName)
    {
        string type = Common.GetFileType(fileName);
        // GetFileType's result is compared with "txt". Any other type still has its contents shown
        // as read, after this warning heading.
        string warning = @"<h3><b>Warning - this file format is not allowed: " + type +
            "<br>You must use only a txt file for instructions.<br>Contents of the file will not be correctly displayed.</b></h3>";

        using (StreamReader sr = new StreamReader(fileName, Encoding.Default))
        {
            try
            {
                string str = sr.ReadToEnd();
                // Windows line breaks become <br> so plain text keeps its lines inside the label.
                if (type == "txt") Label1.Text = str.Replace("\r\n", @"<br>"); //If have simple text
                else Label1.Text = warning + str;
            }
            catch (Exception ex)
            {
                // On a read error, the label shows the exception text and false is returned, which
                // keeps that text out of the cache.
                Label1.Text = "File Read Failed. Reason is as follows: " + ex.ToString();
                return false;
            }
            finally
            {
                sr.Close();
            }
        }
        return true;
    }

    private void CreateCache(string virtualPath)
    {
        // When the folder exists, the cached text depends on it, so any change in the folder drops
        // the entry before its one-day expiry. Otherwise it is kept for seven days with no
        // dependency.
        if (Directory.Exists(Server.MapPath(virtualPath)))
        {
            Cache.Insert("instruction", Label1.Text, new System.Web.Caching.CacheDependency(Server.MapPath(virtualPath)), DateTime.Now.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration);
        }
        else
        {
            Cache.Insert("instruction", Label1.Text, null, DateTime.Now.AddDays(7), System.Web.Caching.Cache.NoSlidingExpiration);
        }
    }
}

public class keyboard : System.Web.UI.Page
{
    protected Label lheader;
    protected HtmlGenericControl div1;
    protected Label label1;
    protected Table table1;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Global.g_connected)
        {
            if (!WinTG.IsAdmin()) Response.Redirect(@"~/login.aspx?id=keyboard.aspx", true);
        }
        if (Global.g_connected)
        {
            lheader.Visible = false;
            Draw_Page();
            div1.Visible = true;
        }
        else
        {
            lheader.Visible = true;
            div1.Visible = false;
        }
    }

    private void Draw_Page()
    {
        string[] t = { "Answer number", "Keyboard key" };
        // g_maxcnt limits the rows to answer numbers up to that count. It is unboxed as an int, so
        // only a number is concatenated into the SQL text.
        int maxcnt = (int)HttpContext.Current.Application["g_maxcnt"];
        string cellformat = null;
        // Property 19 is the keyboard on/off switch. When it is not exactly "true", the same rows
        // are drawn with the cell_dis style.
        if (((string[])HttpContext.Current.Application["g_properties"])[19] == "true")
        {
            label1.Text = "Available Keyboard keys - Enabled";
            cellformat = "cell";
        }
        else
        {
            label1.Text = "Available Keyboard keys - Disabled";
            cellformat = "cell_dis";
        }
        if (DbUtil.DrawHTMLTable("select id, k from keyb where id <= " + maxcnt.ToString() + ";", t, "tableHeader", cellformat, ref table1)) // Test open , draw test
            table1.Visible = true;
        else
            table1.Visible = false;
    }
}

public class language : System.Web.UI.Page
{
    protected Label label1;
    protected HtmlGenericControl div1;
    protected Table table1;
    protected Label legend0;
    protected Label legend1;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Global.g_connected)
        {
            if (!WinTG.IsAdmin()) Response.Redirect(@"~/login.aspx?id=language.aspx", true);
        }
        div1.Visible = false;
        if (Global.g_connected)
        {
            string[] t = { "Properties description", "Properties value" };
            // Only rows with an id above 0 are listed, in id order.
            if (DbUtil.DrawHTMLTable("select d, v from testd where id > 0 order by id;", t, "tableHeader", "cell", ref table1)) // Test open for edit, draw fields
            {
                label1.Text = "Available linguistic properties";
                // Row 7 is coloured red only when it exists, so a short table does not cause an
                // index error.
                if (table1.Rows.Count > 7) table1.Rows[7].ForeColor = System.Drawing.Color.Red;
                div1.Visible = true;
            }
        }
    }
}

public class login : System.Web.UI.Page
{
    protected HtmlForm form1;
    protected Panel panel1;
    protected Label lcaption;
    protected ValidationSummary LoginUserValidationSummary;
    protected Label lusername;
    protected TextBox username;
    protected RequiredFieldValidator UserNameRequired;
    protected Label lpassword;
    protected TextBox password;
    protected RequiredFieldValidator PasswordRequired;
    protected Button LoginBtn;
    protected Label feedback;
    protected HiddenField hidden1;

    /// <summary>
    /// Runs on every request, so both validators are created and added again each time. They reject
    /// any value containing an apostrophe within LoginUserValidationGroup and, with Display None,
    /// appear only in the validation summary.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Page.ClientIDMode = ClientIDMode.Static;
        // The failed-attempt counter lives in ViewState and starts at 0 on the first GET, so it
        // only counts round trips of this form.
        if (!IsPostBack) ViewState["cnt"] = 0;
        // Pressing Enter in the username box does not submit the form; it moves focus to the
        // password box instead.
        username.Attributes.Add("onkeydown", "return (event.keyCode!=13);");
        username.Attributes.Add("onkeyup", "if (event.keyCode == 13) document.getElementById('password').focus();");
        username.Attributes.Add("pattern", @"^[^']*$");                     // Forbidden character '
        password.Attributes.Add("pattern", @"^[^']*$");                     // Forbidden character '

        RegularExpressionValidator rev1 = new RegularExpressionValidator();
        rev1.ID = "RegularExpressionValidator1";
        rev1.ControlToValidate = username.ID;
        rev1.ValidationExpression = "^[^']*$";
        rev1.ErrorMessage = "Forbidden character ' in Username.";
        rev1.Display = ValidatorDisplay.None;
        rev1.ToolTip = "Forbidden character.";
        rev1.ValidationGroup = "LoginUserValidationGroup";
        rev1.ForeColor = System.Drawing.Color.Red;
        panel1.Controls.Add(rev1);

        RegularExpressionValidator rev2 = new RegularExpressionValidator();
        rev2.ID = "RegularExpressionValidator2";
        rev2.ControlToValidate = password.ID;
        rev2.ValidationExpression = "^[^']*$";
        rev2.ErrorMessage = "Forbidden character ' in Password.";
        rev2.Display = ValidatorDisplay.None;
        rev2.ToolTip = "Forbidden character.";
        rev2.ValidationGroup = "LoginUserValidationGroup";
        rev2.ForeColor = System.Drawing.Color.Red;
        panel1.Controls.Add(rev2);

        // hidden1 names the field that should get focus; a click that stays on the page switches
        // it to password.
        hidden1.Value = "username";
    }

    protected void LoginBtn_Click(object sender, EventArgs e)
    {
        // Apostrophes are removed before the values are placed in the SQL text of IdentUser or
        // IdentAdmin, matching the validators' pattern.
        string name = username.Text.Replace("'", String.Empty);
        string pas = password.Text.Replace("'", String.Empty);
        password.BorderColor = System.Drawing.Color.White;

        // Get caller page
        string id = String.Empty;
        // The first query value is taken as the caller page, whatever its key:
        // login.aspx?id=setup.aspx&mdb=x gives setup.aspx.
        if (Request.QueryString.Count > 0) id = Request.QueryString[0];

        int result;
        // An mdb value means the credentials are checked against that named file rather than the
        // connected one.
        if (Request.QueryString["mdb"] == null)
        {
            result = IdentUser(name, pas);
        }
        else
        {
            result = IdentAdmin(name, pas, Request.QueryString["mdb"]);
        }
        // 0 login as supervisor
        // 1 login ok
        // -1 Access denied, wrong password
        // -2 Access denied, insufficient permissions
        // -3 cannot get record from db
        // -4 Access denied, attempt switch from supervisor mode to admin mode
        // -5 Access denied, attempt switch from supervisor mode to admin mode, cannot get record from db

        if (result == 0) // Supervisor
        {
            if (!String.IsNullOrWhiteSpace(id) && System.Text.RegularExpressions.Regex.IsMatch(id, @"^\w+\.aspx$")) Response.Redirect(id, true); //Redirect caller page, a page of this site only
            else Response.Redirect("~/nettg.aspx", true);
        }
        else if (result == 1) // Admin
        {
            // A permission 1 login is sent back only to these three pages; any other caller gets
            // the permission message instead.
            if (id == "instruction.aspx" || id == "dataf.aspx" || id == "test.aspx")
            {
                Response.Redirect(id, true); //Redirect caller page
            }
            else
            {
                feedback.Text = "You do not have the required permission to access the page.";
                feedback.Visible = true;
            }
        }
        else if (result == -1)
        {
            feedback.Text = "The username or password you entered is incorrect.";
            feedback.Visible = true;
        }
        else if (result == -2)
        {
            feedback.Text = "You do not have the required permission to access the page.";
            feedback.Visible = true;
        }
        else if (result == -3)
        {
            feedback.Text = "An error occurred when accessing or reading the database.<br />Check status of database file.";
            feedback.Visible = true;
        }
        else if (result == -4)
        {
            feedback.Text = "You do not have the required permission for the continuation of the process that you started.";
            feedback.Visible = true;
        }
        else if (result == -5)
        {
            feedback.Text = "An error occurred when accessing or reading the database.<br />Note: You must use the mdb (Access) files created within a desktop application WinTG.";
            feedback.Visible = true;
        }

        // Every click that does not redirect is counted, including an admin login whose caller
        // page is refused. The sixth such click (count 6 > 5) sends the browser to nettg.aspx.
        if (ViewState["cnt"] != null)
        {
            ViewState["cnt"] = (int)ViewState["cnt"] + 1;
            if ((int)ViewState["cnt"] > 5) Response.Redirect("~/nettg.aspx", true);
        }
        // After any outcome that stays on this page, the password is cleared, outlined in red and
        // given focus through hidden1.
        password.Text = String.Empty;
        password.BorderColor = System.Drawing.Color.Red;
        hidden1.Value = "password";
    }

    /// <summary>
    /// Exactly one matching row is required; zero or several rows give -1. A per0 row gives 0, and
    /// a row with both per1 and act set gives 1; anything else gives -2. A null result or any
    /// exception gives -3. Session values are written only for 0 and 1.
    /// </summary>
    private int IdentUser(string name, string pas)
    {
        string sql = "select per0, per1, act from users where usr='" + name + "' and pas='" + pas + "';";
        try
        {
            List<List<string>> data = DbUtil.ExecuteReader(sql);
            if (data == null) return -3;
            if (data.Count != 1) return -1;       // account or password incorrect

            // Convert.ToBoolean on the column text accepts True or False in any case. Other text
            // throws and ends in the catch as -3.
            if (Convert.ToBoolean(data[0][0]))
            {
                HttpContext.Current.Session["permission"] = 0; // 0-root login
                HttpContext.Current.Session["username"] = name;
                return 0;
            }
            else if (Convert.ToBoolean(data[0][1]) && Convert.ToBoolean(data[0][2])) // Admin
            {
                HttpContext.Current.Session["permission"] = 1; // 1-admin login
                HttpContext.Current.Session["username"] = name;
                return 1;
            }
            else return -2; // user not have permission
        }
        catch
        {
            return -3;
        }
    }

    /// <summary>
    /// Checks the credentials against the named file through ExecReader, and only a root row (per0)
    /// succeeds. On success it stores tmp_permission, tmp_username and tmp_mdb in the session,
    /// apart from the normal login keys, then redirects to setup.aspx. A non-root match gives -4,
    /// anything but one row gives -1, and a null result or exception gives -5.
    /// </summary>
    private int IdentAdmin(string name, string pas, string mdb_name)
    {
        bool isRoot = false;
        string sql = "select per0, per1, act from users where usr='" + name + "' and pas='" + pas + "';";
        try
        {
            List<List<string>> data = DbUtil.ExecReader(sql, mdb_name);
            if (data == null) return -5;

            if (data.Count != 1) return -1;       // account or password incorrect

            if (Convert.ToBoolean(data[0][0])) // if root
            {
                HttpContext.Current.Session["tmp_permission"] = 0;  // 0 - temp session (mdb from admin page)
                HttpContext.Current.Session["tmp_username"] = name;
                HttpContext.Current.Session["tmp_mdb"] = mdb_name;
                isRoot = true;
            }
            else return -4;    // Attempt switch from supervisor mode to admin mode
        }
        catch
        {
            return -5;
        }
        // The redirect sits outside the try because Redirect with endResponse true aborts the
        // thread, and the bare catch above would otherwise receive that abort.
        if (isRoot) Response.Redirect("~/setup.aspx", true);

        return 0;
    }
}

public class options : System.Web.UI.Page
{
    private NameValueCollection coll = null;
    protected Label lheader;
    protected HtmlGenericControl div_content;
    protected CheckBoxList cBoxList;
    protected DropDownList combo1;
    protected Button btnSave;
    protected Label feedback;
    protected Label warning;

    protected void Page_Load(object sender, EventArgs e)
    {
        Page.ClientIDMode = ClientIDMode.Static;
        if (Global.g_connected)
        {
            if (!WinTG.IsAdmin()) Response.Redirect(@"~/login.aspx?id=options.aspx", true);
        }
        // On a postback this block is skipped and the else branch hides the content. btnSave_Click
        // then calls DrawPage, which shows the content again.
        if (Global.g_connected && !IsPostBack)
        {
            DrawPage();
        }
        else
        {
            lheader.Visible = true;
            div_content.Visible = false;
        }
    }

    private void DrawPage()
    {
        lheader.Visible = false;
        div_content.Visible = true;
        // g_options[2] holds the chosen combo value. A stored value that is not in the list falls
        // back to the third item.
        string dmode = ((string[])HttpContext.Current.Application["g_options"])[2];
        if (combo1.Items.FindByValue(dmode) != null) combo1.SelectedValue = dmode;
        else combo1.SelectedIndex = 2;

        // When called from btnSave_Click (a postback), the checkboxes keep the posted state
        // instead of being reset from g_options.
        if (!IsPostBack)
        {
            for (int i = 0; i != cBoxList.Items.Count; i++)
            {
                // Item i mirrors g_options[i], where "1" means checked.
                if (((string[])HttpContext.Current.Application["g_options"])[i] == "1") cBoxList.Items[i].Selected = true;
                else cBoxList.Items[i].Selected = false;
            }
        }

        // Control of fault by checkbox 1
        cBoxList.Items[1].Enabled = false;
        // Checkbox 1 and the combo start disabled and are enabled only when every condition below
        // holds.
        combo1.Enabled = false;
        
        // Language entry 12 or 13 must be non-blank. Properties 13 (Timer on) and 10 (Status Bar
        // visible, compared case-insensitively) must be "true", and property 20 (Last answer
        // editable) must not be.
        bool check = !String.IsNullOrWhiteSpace(((string[])HttpContext.Current.Application["g_language"])[12]) ||
                !String.IsNullOrWhiteSpace(((string[])HttpContext.Current.Application["g_language"])[13]);

        if (check && ((string[])HttpContext.Current.Application["g_properties"])[13] == "true" &&
            ((string[])HttpContext.Current.Application["g_properties"])[10].ToLower() == "true" &&
            ((string[])HttpContext.Current.Application["g_properties"])[20] != "true")
        {
            cBoxList.Items[1].Enabled = true;
            combo1.Enabled = true;
        }

        // Option 1 is the dynamic clock, as the warning text shows.
        if (((string[])HttpContext.Current.Application["g_options"])[1] == "1") // Warning
        {
            warning.Visible = true;
            warning.Text = "<br />You have selected the option Enable dynamic clock. This option should be used only in cases of rapid network traffic.";
        }
        else warning.Visible = false;
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        // The posted form is kept in coll for FindKey.
        coll = Request.Form;
        feedback.Visible = true;
        try
        {
            // Values are written directly into the shared Application array, so every session sees
            // them at once.
            if (!String.IsNullOrWhiteSpace(combo1.SelectedValue)) ((string[])HttpContext.Current.Application["g_options"])[2] = combo1.SelectedValue;
            // An unchecked box posts no key, so its option is stored as "0". A checked box 0 posts
            // a key containing $cBoxList$0, so its option is stored as "1".
            for (int i = 0; i != 2; i++)            // only use 0 & 1 in web index
            {
                string id = "$cBoxList$" + i.ToString();
                if (FindKey(id)) ((string[])HttpContext.Current.Application["g_options"])[i] = "1";
                else ((string[])HttpContext.Current.Application["g_options"])[i] = "0";
            }
            feedback.Text = "Changes saved successfully at " + DateTime.Now.ToString();
        }
        catch (Exception ex)
        {
            feedback.Text = "The changes are not saved successfully. Cause of error: " + ex.Message;
        }
        // Redraws the page with the saved values and restores the visibility that Page_Load's
        // postback branch changed.
        DrawPage();
    }

    /// <summary>
    /// Tests each posted key for the substring. Returns false when no form was captured or no key
    /// contains it.
    /// </summary>
    private bool FindKey(string substring)
    {
        if (coll == null) return false;
        string[] keys = coll.AllKeys;
        foreach (string s in keys)
        {
            if (s.IndexOf(substring) != -1) return true; // Key find
        }
        return false;
    }
}

public class properties : System.Web.UI.Page
{
    /// <summary>
    /// Descriptions for properties 0 to 30, filled by InitProperties on each draw.
    /// </summary>
    private string[] p = new string[31];
    protected Label lheader;
    protected HtmlGenericControl div1;
    protected Table table1;
    protected Label legend0;
    protected Label legend1;
    protected Label legend2;
    protected Label legend3;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Global.g_connected)
        {
            if (!WinTG.IsAdmin()) Response.Redirect(@"~/login.aspx?id=properties.aspx", true);
        }
        if (Global.g_connected)
        {
            Draw_Page();
            div1.Visible = true;
        }
        else
        {
            div1.Visible = false;
            lheader.Text = "Not connected - Currently not available";
        }
    }

    private void Draw_Page()
    {
        InitProperties();
        // The grid is sized by the Application array, but only the first min(len, 31) rows are
        // filled. With 33 properties, the last two rows stay null.
        int len = ((string[])HttpContext.Current.Application["g_properties"]).Length;
        string[,] s = new string[len, 2];
        int minlen = Math.Min(len, p.Length);
        for (int i = 0; i < minlen; i++)
        {
            s[i, 0] = p[i];
            s[i, 1] = ((string[])HttpContext.Current.Application["g_properties"])[i];
        }
        string[] t = { "Properties description", "Properties value" };
        // Clearing the rows first keeps BindArray from appending to rows left from an earlier
        // draw.
        table1.Rows.Clear();
        if (DbUtil.BindArray(s, t, "tableHeader", "cell", ref table1)) // Test open for edit
        {
            lheader.Text = "Available test properties";
            for (int i = 0; i != table1.Rows.Count; i++)
            {
                // The row index is the case value plus 2. For example, at i = 15, i - 1 = 14 and
                // row 16 turns blue. Case values stop at 29, so the highest row touched is 31.
                switch (i - 1)
                {
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 24:
                    case 28:
                        table1.Rows[i + 1].ForeColor = System.Drawing.Color.Blue; break;
                    case 25:
                    case 27:
                    case 29:
                        table1.Rows[i + 1].ForeColor = System.Drawing.Color.Red; break;
                }
            }
            // When option 0 is "1", rows 6 to 10, 24 and 28 turn green, which needs a table of at
            // least 29 rows.
            if (((string[])Application["g_options"])[0] == "1")
            {
                table1.Rows[6].ForeColor = System.Drawing.Color.Green;
                table1.Rows[7].ForeColor = System.Drawing.Color.Green;
                table1.Rows[9].ForeColor = System.Drawing.Color.Green;
                table1.Rows[24].ForeColor = System.Drawing.Color.Green;
                table1.Rows[28].ForeColor = System.Drawing.Color.Green;
                table1.Rows[8].ForeColor = System.Drawing.Color.Green;
                table1.Rows[10].ForeColor = System.Drawing.Color.Green;
                legend3.Visible = true;
            }
            else
            {
                legend3.Visible = false;
            }
        }
    }

    private void InitProperties()
    {
        p[0] = "Test Lock status. True: test is locked, False: test is Unlock";
        p[1] = "WinTG Test Version info";
        p[2] = "Allow multiple answers (true or false). True: allowed simultaneous selection of multiple answers";
        p[3] = "Allow no answer (true/false). True: permitted to be no answer to a question in the test";
        p[4] = "Instruction full path";
        p[5] = "Items Font: Name;Color;Size;Bold;Italic;Underline;StrikeOut; [1=on 0=off]";
        p[6] = "Answers Font: Name;Color;Size;Bold;Italic;Underline;StrikeOut; [1=on 0=off]";
        p[7] = "Color of Custom Field Panel";
        p[8] = "Color of Test Panel";
        p[9] = "Custom Fields Panel Font: Name;Color;Size;Bold;Italic;Underline;StrikeOut; [1=on 0=off]";
        p[10] = "Status Bar visible or not (true/false)";
        p[11] = "Answers (controls) type (0=Button, 1=CheckBox, 2= RadioButton)";
        p[12] = "Test time (s)";
        p[13] = "Timer on (true) or off (false)";
        p[14] = "User identification on (true) or off (false)";
        p[15] = "Default Value if true";
        p[16] = "Default Value if false";
        p[17] = "Value for first answer in question";
        p[18] = "Step";
        p[19] = "Enable (true) or disable (false) keyboard";
        p[20] = "Last answer editable (true/false)";
        p[21] = "Parse client editable answer (0=Only trim,1=LowerCase,2=LowerCase+Ignore blanks)";
        p[22] = "Data fields Page align (0=Up-Down,1=Left-Right)";
        p[23] = "Test Page answers align (0=Left,1=Center,2=Right)";
        p[24] = "Data fields Page CharCase (0=Normal,1=Lower Case,2=Upper Case)";
        p[25] = "Aposterior analysis (true/false)";
        p[26] = "Generate backup text record";
        p[27] = "Questions align (0=Left,1=Center,2=Right)";
        p[28] = "Save unfinished test";
        p[29] = "Convert start value to null";
        p[30] = "Vertical center (true/false)";
    }
}

public class receipt : System.Web.UI.Page
{
    protected HtmlForm form1;
    protected Label label1;
    protected HtmlGenericControl div_warning;
    protected Label warning_db;
    protected Label warning_bw;
    protected Image Image1;
    protected HyperLink HyperLink1;
    protected HyperLink HyperLink2;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a connection the page goes to nocon.aspx.
        if (!Global.g_connected) Response.Redirect(@"~/nocon.aspx", true);

        // Display feed back text
        string feedback = ((string[])HttpContext.Current.Application["g_language"])[9];
        // Language entry 9 supplies the closing text; when it is blank, a fixed thank-you is used.
        // Any query value, whatever its key, is HTML-encoded and shown above it as the record ID.
        if (!String.IsNullOrWhiteSpace(feedback))
        {
            if (Request.QueryString.Count > 0) label1.Text = @"NetTG. Record ID = " + HttpUtility.HtmlEncode(Request.QueryString[0]) + "<br />" + feedback;
            else label1.Text = feedback;
        }
        else
        {
            feedback = "Test has finished.<br />Thank you for participation in test!";
            if (Request.QueryString.Count > 0) label1.Text = @"NetTG. Record ID = " + HttpUtility.HtmlEncode(Request.QueryString[0]) + "<br />" + feedback;
            else label1.Text = feedback;
        }
        // The warning block shows when the connected file is absent from App_Data, or when the
        // object in Application["worker"] is missing or not running. Each cause has its own label.
        bool isFileMissing = true;
        string filePath = Server.MapPath("~/App_Data/") + Global.g_mdb_name;
        if (File.Exists(filePath)) isFileMissing = false;

        bool isWorkerStopped = true;
        if (Application["worker"] != null && ((BackgroundWorker)Application["worker"]).IsRunning) isWorkerStopped = false;
        if (isFileMissing || isWorkerStopped) div_warning.Visible = true; else div_warning.Visible = false;
        if (isFileMissing) warning_db.Visible = true; else warning_db.Visible = false;
        if (isWorkerStopped) warning_bw.Visible = true; else warning_bw.Visible = false;

    }
}
}
