/*
 * Runs a test page that shows one item at a time from application-wide item and answer tables and
 * collects the responses in a two-dimensional string array held in Session["zv"], with the current
 * index in Session["item"]. On a full request, Page_Init checks the connection, session and login.
 * Page_Load then reads the posted navigation command and hidden answer fields through
 * RestoreSession, and Page_PreRender saves the index and array back to Session before rendering
 * the item or ending the test. Asynchronous timer post backs skip that path, and Clock_Tick only
 * checks the time limit and redraws the status bar. Settings come from positional Application
 * arrays such as g_properties, g_language and g_options.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace NetTG
{
    /// <summary>
    /// Because view state is off, page state moves between requests only through Session and the
    /// hidden fields below.
    /// </summary>
    public class Test : System.Web.UI.Page
    {
        /// <summary>
        /// Fields bound to the markup controls with the same IDs; static client IDs let client
        /// script and Request.Form use these IDs directly.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlTitle title;
        protected System.Web.UI.HtmlControls.HtmlGenericControl body;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_item;
        protected System.Web.UI.WebControls.Label Question;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_answers;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_navigation;
        protected System.Web.UI.HtmlControls.HtmlInputButton Back;
        protected System.Web.UI.HtmlControls.HtmlInputButton Forw;
        protected System.Web.UI.ScriptManager script_m1;
        protected System.Web.UI.UpdatePanel update_panel;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_bottom;
        protected System.Web.UI.WebControls.Label b_label1;
        protected System.Web.UI.WebControls.Label b_label2;
        protected System.Web.UI.HtmlControls.HtmlGenericControl i_bar_1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl i_bar_2;
        protected System.Web.UI.WebControls.Label b_label3;
        protected System.Web.UI.WebControls.Label b_label4;
        protected System.Web.UI.HtmlControls.HtmlGenericControl t_bar_1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl t_bar_2;
        /// <summary>
        /// Holds the index of the rendered item; RestoreAnswerData reads it back to know which zv
        /// row the posted answers belong to.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField Hitem;
        protected System.Web.UI.WebControls.HiddenField Hkeys;
        /// <summary>
        /// Sender ID written by client script, used only when the standard ASP.NET event target
        /// field is empty.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField Hsender;
        protected System.Web.UI.WebControls.HiddenField Hmode;
        /// <summary>
        /// Parsed as an integer on post back and added to Session["s_correction"]; it is reset to
        /// "0" on each render.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField Hcorrection;
        /// <summary>
        /// Set to the ID of the answer control rendered as a text box, or left empty when the item
        /// has none.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField Heditable;
        /// <summary>
        /// "1" or "0" from g_properties[3], set on each render for client script.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField Hskip;
        /// <summary>
        /// Filled only on the last item, with g_language[8] when that text is not blank.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField Hend;

        /// <summary>
        /// Stays null unless SetTrigger ran, which is why TheEnd checks it before disabling.
        /// </summary>
        private System.Web.UI.Timer Clock = null;
        private int item; // item index: relative to 0
        /// <summary>
        /// Row = item index, column = answer index; each cell holds the chosen or typed answer
        /// text, with blank answers stored as "".
        /// </summary>
        private string[,] zv;
        /// <summary>
        /// Both spans are computed by CheckTestTime; remain goes negative once the limit is passed.
        /// </summary>
        private TimeSpan spend; // time spend testing
        private TimeSpan remain; // remaining test time
        /// <summary>
        /// Time limit in seconds from g_properties[12].
        /// </summary>
        private int max_time;
        /// <summary>
        /// True when g_options[0] is "0"; it gates all font, colour and alignment settings and the
        /// "answers" CSS class.
        /// </summary>
        private bool styles_on;
        private Font itemsFont;
        private Font answersFont;

        /// <summary>
        /// Each failed check redirects with endResponse true, so the later checks and the rest of
        /// the page do not run.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            Page.EnableViewState = false;
            Page.ClientIDMode = System.Web.UI.ClientIDMode.Static;

            // Checked first, so no session or user checks happen without a connection.
            if (!Global.g_connected) Response.Redirect("~/nocon.aspx", true);

            if (System.Web.HttpContext.Current.Session["s_allowed"] == null) Response.Redirect("~/instruction.aspx", true);
            // A missing Session["id"] triggers WinTG.InitTestData before any other session value
            // is read.
            if (Session["id"] == null) WinTG.InitTestData();

            // User and data-field checks run only on the first GET, not on form or timer post
            // backs.
            if (!IsPostBack && !ScriptManager.GetCurrent(Page).IsInAsyncPostBack)
            {
                if (!WinTG.CheckUser()) Response.Redirect("~/login.aspx?id=test.aspx", true);
                // Redirects to dataf.aspx only when the application defines g_fields and this
                // session has no "dataf" entry yet.
                if (System.Web.HttpContext.Current.Session["dataf"] == null && System.Web.HttpContext.Current.Application["g_fields"] != null) Response.Redirect("~/dataf.aspx", true);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The timer must be recreated on every request, its ticks included, because view state
            // is off and dynamically added controls do not survive between requests.
            if (((string[])System.Web.HttpContext.Current.Application["g_options"])[1] == "1") SetTrigger();

            // Timer post backs stop here, so they never advance the item or overwrite answers;
            // Clock_Tick handles them.
            if (IsPostBack && ScriptManager.GetCurrent(Page).IsInAsyncPostBack) return;

            RestoreSession();
        }

        /// <summary>
        /// Creates the timer and wires it as an async trigger of update_panel, so each tick
        /// refreshes only the panel.
        /// </summary>
        private void SetTrigger()
        {
            // sets a PostBack Control for Update Panel

            Clock = new System.Web.UI.Timer();
            // This ID must match the trigger's ControlID set below.
            Clock.ID = "Clock";
            Clock.Tick += new EventHandler<EventArgs>(Clock_Tick);

            // TimeInterval Setting 
            // val can varry between 1s and 10m
            //
            int val = Convert.ToInt32(((string[])System.Web.HttpContext.Current.Application["g_options"])[2]);
            // The interval setting is in seconds and limited to 1..600; for example, "0" or "900"
            // becomes 10 s, while "30" gives 30000 ms.
            if (val < 1 || val > 600) val = 10;
            Clock.Interval = 1000 * val;

            Clock.Enabled = true;

            // The timer is placed inside the script manager's controls so it exists in the tree
            // before the trigger refers to it.
            this.script_m1.Controls.Add(Clock);

            AsyncPostBackTrigger timerTrigger = new AsyncPostBackTrigger();
            timerTrigger.ControlID = "Clock";
            timerTrigger.EventName = "Tick";
            this.update_panel.Triggers.Add(timerTrigger);
        }

        /// <summary>
        /// Applies the posted navigation to Session["item"], loads item and zv, enforces the time
        /// limit and then copies posted answers into zv.
        /// </summary>
        private void RestoreSession()
        {

            if (IsPostBack)
            {
                // correction
                int ncor;
                // A non-numeric or missing correction value is ignored.
                if (Int32.TryParse(Request.Form[Hcorrection.ID], out ncor)) Session["s_correction"] = (int)Session["s_correction"] + ncor;

                // parse post events
                string senderID = string.Empty;
                // The standard event target field wins; Hsender is the fallback used by
                // client-side submits.
                if (!string.IsNullOrEmpty(Request.Form[postEventSourceID])) // asp.net
                {
                    senderID = Request.Form[postEventSourceID];
                }
                else
                {
                    if (!string.IsNullOrEmpty(Request.Form[Hsender.UniqueID])) senderID = Request.Form[Hsender.UniqueID]; // user
                }
                // Any answer control ID ("Answer0", "Answer1", ...) advances exactly like Forw.
                // The index may pass the last row: with 10 items (upper bound 9), pressing forward
                // on item 9 gives 10, and Page_PreRender then calls TheEnd(true).
                if (senderID.StartsWith("Answer"))
                { 
                    // on button click
                    Session["item"] = (int)Session["item"] + 1;
                }
                else if (senderID == Forw.ID)
                {
                    // on forward button click
                    Session["item"] = (int)Session["item"] + 1;

                }
                else if (senderID == Back.ID)
                {
                    // on back button click
                    Session["item"] = Math.Max((int)Session["item"] - 1, 0);
                    // The back counter is incremented even on item 0, where Math.Max keeps the
                    // index at 0.
                    Session["s_goBack"] = (int)Session["s_goBack"] + 1;

                }
                else if (senderID == "First")
                {
                    // "First" and "Last" jump to the bounds of zv's first dimension.
                    Session["item"] = ((string[,])System.Web.HttpContext.Current.Session["zv"]).GetLowerBound(0);
                }
                else if (senderID == "Last")
                {
                    Session["item"] = ((string[,])System.Web.HttpContext.Current.Session["zv"]).GetUpperBound(0);
                }
            }

            // Both fields are read after navigation, so they describe the item about to be
            // rendered.
            item = (int)Session["item"];
            zv = (string[,])Session["zv"];

            // g_properties[13] enables the time limit; CheckTestTime with stop set can call TheEnd
            // and redirect here.
            if (((string[])System.Web.HttpContext.Current.Application["g_properties"])[13] == "true")
            {
                CheckTestTime(true, true);
            }

            // Only post backs carry Hanswer fields.
            if (IsPostBack) RestoreAnswerData();
        }
        /// <summary>
        /// Example: max_time 600 s and 650 s since s_StartTime give remain = -50 s, so
        /// TheEnd(save_test) runs when stop is true. With stop false, only the fields are updated
        /// for the status bar.
        /// </summary>
        private void CheckTestTime(bool stop, bool save_test)
        {
            spend = DateTime.Now.Subtract((System.DateTime)System.Web.HttpContext.Current.Session["s_StartTime"]);
            max_time = Convert.ToInt32(((string[])System.Web.HttpContext.Current.Application["g_properties"])[12]);
            remain = TimeSpan.FromSeconds(max_time) - spend;
            if (stop && remain <= TimeSpan.Zero) TheEnd(save_test);
        }

        /// <summary>
        /// Writes each posted "Hanswer&lt;n&gt;" value into the zv row named by Hitem; keys or
        /// indexes outside zv's bounds are skipped.
        /// </summary>
        private void RestoreAnswerData()
        {
            int id_item;
            // A missing or unparsable item index leaves zv untouched.
            if (!Int32.TryParse(Request.Form[Hitem.ID], out id_item)) return;
            if (id_item < zv.GetLowerBound(0) || id_item > zv.GetUpperBound(0)) return;
            NameValueCollection col = Request.Form;

            foreach (string key in col.AllKeys)
            {
                if (key.StartsWith("Hanswer"))
                {
                    // The string from Common.ExtractNumbers is parsed as the answer column; keys
                    // that give no valid integer are skipped.
                    string sId = Common.ExtractNumbers(key);
                    int id_answer;
                    if (!Int32.TryParse(sId, out id_answer)) continue;
                    if (id_answer < zv.GetLowerBound(1) || id_answer > zv.GetUpperBound(1)) continue;
                    string sValue = col.GetValues(key)[0];

                    // Whitespace-only values are stored as "", the same form as an unanswered
                    // cell.
                    if (string.IsNullOrWhiteSpace(sValue))
                    {
                        zv[id_item, id_answer] = "";
                    }
                    else
                    {
                        zv[id_item, id_answer] = sValue;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the controls for the current item: the question text, one control and one hidden
        /// field per answer, keys, navigation and the status bar.
        /// </summary>
        private void AddItem()
        {
            PreparePage();

            // Table ids are 1-based while item is 0-based: item 0 selects "id=1". A matching row
            // is assumed to exist.
            DataRow[] row_item = ((DataTable)Application["g_items"]).Select("id=" + (item + 1).ToString());
            Question.Text = row_item[0]["caption"].ToString().Replace(Environment.NewLine, "<br />");

            DataRow[] row_answer = ((DataTable)Application["g_answers"]).Select("itemid=" + (item + 1).ToString());

            // When editing is enabled (g_properties[20]) and the item has an editcap, the last
            // answer row is rendered as a text box labelled with editcap instead of its own
            // caption.
            bool editable = ((string[])System.Web.HttpContext.Current.Application["g_properties"])[20] == "true" && row_item[0]["editcap"].ToString().Length > 0;
            for (int i = 0; i < row_answer.Length; i++)
            {
                if (!editable || i < row_answer.Length - 1)
                {
                    string text_answer = row_answer[i]["caption"].ToString();

                    // Text containing quotes always becomes a button, because the checkbox and
                    // radio handlers embed the text in a single-quoted script string, while the
                    // button passes this.value.
                    if (text_answer.IndexOf("'") == -1 && text_answer.IndexOf("\"") == -1)
                    {
                        // g_properties[11] chooses the control type; any unknown value falls back
                        // to a button.
                        switch (((string[])System.Web.HttpContext.Current.Application["g_properties"])[11]) // 0 - button, 1 - checkbox, 2 - radiobutton
                        {
                            case "0":
                                AddButton(i, text_answer);
                                break;
                            case "1":
                                AddCheckBox(i, text_answer);
                                break;
                            case "2":
                                AddRadioButton(i, text_answer);
                                break;
                            default:
                                AddButton(i, text_answer);
                                break;
                        }
                    }
                    else
                    {
                        AddButton(i, text_answer);
                    }
                }
                else
                {
                    AddTextBox(i, row_item[0]["editcap"].ToString());
                    // Tells client script which answer ID is the text box.
                    Heditable.Value = "Answer" + i.ToString();
                    
                }

                // One hidden Hanswer<i> per answer, prefilled from zv; these are the fields
                // RestoreAnswerData reads on the next post.
                HtmlInputHidden h = new HtmlInputHidden();
                h.ID = "Hanswer" + i.ToString();
                h.Value = zv[item, i];
                Form1.Controls.Add(h);

                // Keys are looked up by "id=" answer index + 1 and appended in answer order, so
                // three answers append three k values to Hkeys.
                if (((string[])System.Web.HttpContext.Current.Application["g_properties"])[19] == "true" && System.Web.HttpContext.Current.Application["g_keys"] != null)
                {
                    DataRow[] key = ((DataTable)Application["g_keys"]).Select("id=" + (i + 1).ToString());
                    Hkeys.Value = Hkeys.Value + key[0]["k"].ToString();
                }
            }

            SetNavigation();

            // g_properties[10] turns the status bar on.
            if (((string[])Application["g_properties"])[10].ToLower() == "true") RefreshStatusBar();
        }

        /// <summary>
        /// Resets every hidden field, sets the page text and, when styles are on, applies fonts,
        /// colours and alignment.
        /// </summary>
        private void PreparePage()
        {
            body.Attributes["onload"] = "init();";
            Hsender.Value = "";
            Hitem.Value = item.ToString();
            if (((string[])System.Web.HttpContext.Current.Application["g_properties"])[2] == "true") Hmode.Value = "1"; else Hmode.Value = "0";
            Hcorrection.Value = "0";
            Hkeys.Value = "";
            Heditable.Value = "";
            if (((string[])System.Web.HttpContext.Current.Application["g_properties"])[3] == "true") Hskip.Value = "1"; else Hskip.Value = "0";
            Hend.Value = "";
            // Hend is set only on the last item, so client script can tell it apart from the
            // others.
            if (item == zv.GetUpperBound(0))
            {
                string last = ((string[])System.Web.HttpContext.Current.Application["g_language"])[8];
                if (!string.IsNullOrWhiteSpace(last)) Hend.Value = last;
            }
            title.Text = ((string[])System.Web.HttpContext.Current.Application["g_language"])[2];
            Back.Value = ((string[])System.Web.HttpContext.Current.Application["g_language"])[5];
            Forw.Value = ((string[])System.Web.HttpContext.Current.Application["g_language"])[6];

            if (((string[])System.Web.HttpContext.Current.Application["g_options"])[0] == "0") styles_on = true; else styles_on = false;

            if (styles_on)
            {
                itemsFont = ((Font[])System.Web.HttpContext.Current.Application["g_font"])[0];
                answersFont = ((Font[])System.Web.HttpContext.Current.Application["g_font"])[1];

                body.Attributes["bgcolor"] = ((string[])System.Web.HttpContext.Current.Application["g_properties"])[8];

                // g_properties[27] sets item alignment: "0" left, "1" center, "2" right, anything
                // else center.
                switch (((string[])System.Web.HttpContext.Current.Application["g_properties"])[27])
                {
                    case "0":
                        div_item.Style.Add("text-align", "left");
                        break;
                    case "1":
                        div_item.Style.Add("text-align", "center");
                        break;
                    case "2":
                        div_item.Style.Add("text-align", "right");
                        break;
                    default:
                        div_item.Style.Add("text-align", "center");
                        break;
                }

                // style form font
                Question.Font.Size = (int)itemsFont.Size;
                Question.Font.Bold = itemsFont.Bold;
                Question.Font.Italic = itemsFont.Italic;
                Question.Font.Underline = itemsFont.Underline;
                Question.Font.Strikeout = itemsFont.Strikeout;
                Question.ForeColor = ((Color[])System.Web.HttpContext.Current.Application["g_color"])[0];

                // g_properties[23] sets answer alignment with the same value mapping as the item.
                switch (((string[])System.Web.HttpContext.Current.Application["g_properties"])[23])
                {
                    case "0":
                        div_answers.Style.Add("text-align", "left");
                        break;
                    case "1":
                        div_answers.Style.Add("text-align", "center");
                        break;
                    case "2":
                        div_answers.Style.Add("text-align", "right");
                        break;
                    default:
                        div_answers.Style.Add("text-align", "center");
                        break;
                }

                Style style = new Style();
                style.Font.Size = (int)answersFont.Size;
                style.Font.Bold = answersFont.Bold;
                style.Font.Italic = answersFont.Italic;
                style.Font.Underline = answersFont.Underline;
                style.Font.Strikeout = answersFont.Strikeout;
                style.ForeColor = ((Color[])System.Web.HttpContext.Current.Application["g_color"])[1];

                // Adds one ".answers" rule to the page header; answer controls and navigation
                // buttons get that class only when styles_on is true.
                Page.Header.StyleSheet.CreateStyleRule(style, null, ".answers");
            }
            else
            {
                div_item.Style.Add("text-align", "center");
                div_answers.Style.Add("text-align", "center");
            }
        }

        /// <summary>
        /// The ID prefix "Answer" is what RestoreSession treats as a forward step; a stored answer
        /// equal to this text is shown with the lighter highlight colour.
        /// </summary>
        private void AddButton(int id, string txt)
        {
            HtmlInputButton btn = new HtmlInputButton();
            btn.ID = "Answer" + id.ToString();
            btn.Value = txt;
            btn.Attributes.Add("onclick", "saveAnswer(this.id, this.value)");
            if (styles_on) btn.Attributes.Add("class", "answers");
            if (zv[item, id] == txt) btn.Style.Add("background-color", "#FFF8DC"); else btn.Style.Add("background-color", "#E0E0E0");
            div_answers.Controls.Add(btn);
            div_answers.Controls.Add(new HtmlGenericControl("br"));
        }

        /// <summary>
        /// Checked state comes from an exact match between the stored zv cell and this answer's
        /// text.
        /// </summary>
        private void AddCheckBox(int id, string txt)
        {
            HtmlInputCheckBox cb = new HtmlInputCheckBox();
            cb.ID = "Answer" + id.ToString();
            cb.Value = txt;
            // The text is placed inside single quotes in the handler, which is why AddItem sends
            // quoted text to AddButton instead.
            cb.Attributes.Add("onclick", "saveAnswer(this.id, '" + txt + "')");
            if (zv[item, id] == txt) cb.Checked = true; else cb.Checked = false;

            HtmlGenericControl l1 = new HtmlGenericControl("span");
            l1.InnerHtml = txt + "<br><br>";
            if (styles_on) l1.Attributes.Add("class", "answers");

            div_answers.Controls.Add(cb);
            div_answers.Controls.Add(l1);
        }

        /// <summary>
        /// Same pattern as AddCheckBox: a radio input followed by a span label, checked when zv
        /// holds this text.
        /// </summary>
        private void AddRadioButton(int id, string txt)
        {
            HtmlInputRadioButton rb = new HtmlInputRadioButton();
            rb.ID = "Answer" + id.ToString();
            HtmlGenericControl l1 = new HtmlGenericControl("span");
            l1.InnerHtml = txt + "<br>";
            rb.Value = txt;
            rb.Attributes.Add("onclick", "saveAnswer(this.id, '" + txt + "')");
            if (zv[item, id] == txt) rb.Checked = true; else rb.Checked = false;
            if (styles_on) l1.Attributes.Add("class", "answers");
            div_answers.Controls.Add(rb);
            div_answers.Controls.Add(l1);
        }

        /// <summary>
        /// Renders the free-text answer: an optional label, then an input prefilled from zv and
        /// focused on load.
        /// </summary>
        private void AddTextBox(int id, string txt)
        {
            // label
            if (!string.IsNullOrEmpty(txt))
            {
                HtmlGenericControl l1 = new HtmlGenericControl("span");
                // A whitespace-only label is shown as "_" so the span is not empty.
                if (string.IsNullOrWhiteSpace(txt)) txt = "_";
                l1.InnerHtml = txt + "<br>";
                if (styles_on) l1.Attributes.Add("class", "answers");
                div_answers.Controls.Add(l1);
            }

            // textbox
            HtmlInputText tb = new HtmlInputText();
            tb.ID = "Answer" + id.ToString();
            // Reads Length of the zv cell, so that cell must be a string, not null.
            if (zv[item, id].Length > 0) tb.Value = zv[item, id];
            else tb.Value = string.Empty;
            // Enter is suppressed on key down and submits through submitForm on key up, so Enter
            // does not trigger the browser's default form submission.
            tb.Attributes.Add("onkeydown", "return (event.keyCode!=13);");
            tb.Attributes.Add("onkeyup", "if (event.keyCode == 13) submitForm(this.id);");
            tb.Attributes.Add("maxlength", "255");
            // Parse modes "1" and "2" lower-case the display, matching the lower-casing done in
            // ParseRedirectEditAnswer.
            if (((string[])System.Web.HttpContext.Current.Application["g_properties"])[21] == "1" ||
                ((string[])System.Web.HttpContext.Current.Application["g_properties"])[21] == "2") tb.Style.Add("text-transform", "lowercase");
            if (styles_on) tb.Attributes.Add("class", "answers");
            

            // The focus script is registered once per page under a fixed key.
            if (!Page.ClientScript.IsStartupScriptRegistered(this.GetType(), "SetInitialFocus"))
               Page.ClientScript.RegisterStartupScript(this.GetType(), "SetInitialFocus", "<script>document.getElementById('" + tb.ClientID + "').focus();</script>");

            div_answers.Controls.Add(tb);
            div_answers.Controls.Add(new HtmlGenericControl("br"));
        }

        private void SetNavigation()
        {
            // Back is hidden on the first item; Forw is always shown.
            if (item > 0) Back.Visible = true; else Back.Visible = false;

            if (styles_on)
            {
                Back.Attributes.Add("class", "answers");
                Forw.Attributes.Add("class", "answers");
            }
        }

        /// <summary>
        /// Fills the bottom labels and the two progress bars; a label shows only when its
        /// g_language text is not blank.
        /// </summary>
        private void RefreshStatusBar()
        {
            int iTotal, iPosition;

            // On timer post backs RestoreSession did not run, so item and zv are unset and the
            // values are read from Session instead.
            if (IsPostBack && ScriptManager.GetCurrent(Page).IsInAsyncPostBack) // for clock - sometimes recieves null from Session
            {
                // iTotal is the upper bound, so it equals the item count minus one.
                iTotal = ((string[,])Session["zv"]).GetUpperBound(0);
                iPosition = (int)Session["item"];

            }
            else
            {
                iTotal = zv.GetUpperBound(0);
                iPosition = item;
            }

            CheckTestTime(false, false); // count time

            string isTimeLimit = ((string[])System.Web.HttpContext.Current.Application["g_properties"])[13];

            // char. visible

            if (!string.IsNullOrWhiteSpace(((string[])System.Web.HttpContext.Current.Application["g_language"])[10]))
            {
                div_bottom.Controls.Add(new HtmlGenericControl("br"));
                // Example: 10 items at index 3 show "4/10", and the label below shows 9 - 3 = 6
                // items remaining.
                b_label1.Text = ((string[])System.Web.HttpContext.Current.Application["g_language"])[10] + " " + (iPosition + 1).ToString() + "/" + (iTotal + 1).ToString() + "<br>";
                b_label1.Visible = true;
            }

            if (!string.IsNullOrWhiteSpace(((string[])System.Web.HttpContext.Current.Application["g_language"])[11]))
            {
                div_bottom.Controls.Add(new HtmlGenericControl("br"));
                b_label2.Text = ((string[])System.Web.HttpContext.Current.Application["g_language"])[11] + " " + (iTotal - iPosition).ToString() + "<br>";
                b_label2.Visible = true;
            }

            if (isTimeLimit == "true")
            {

                if (!string.IsNullOrWhiteSpace(((string[])System.Web.HttpContext.Current.Application["g_language"])[12]))
                {
                    div_bottom.Controls.Add(new HtmlGenericControl("br"));
                    b_label3.Text = ((string[])System.Web.HttpContext.Current.Application["g_language"])[12] + " " + spend.ToString(@"hh\:mm\:ss") + "<br>";
                    b_label3.Visible = true;
                }

                if (!string.IsNullOrWhiteSpace(((string[])System.Web.HttpContext.Current.Application["g_language"])[13]))
                {
                    div_bottom.Controls.Add(new HtmlGenericControl("br"));
                    b_label4.Text = ((string[])System.Web.HttpContext.Current.Application["g_language"])[13] + " " + remain.ToString(@"hh\:mm\:ss") + "<br>";
                    b_label4.Visible = true;
                }
            }

            // progress bar

            double barVal;

            if (b_label1.Visible || b_label2.Visible)
            {
                div_bottom.Controls.Add(new HtmlGenericControl("br"));
                i_bar_1.Visible = true;
                i_bar_2.Visible = true;
                // The division is done in integers before the value is stored in the double: 7
                // items at index 0 give 100*6/7 = 85, not 85.7.
                barVal = 100 * (iTotal - iPosition) / (iTotal + 1);
                i_bar_2.Style.Add("width", barVal.ToString() + "%");
            }

            if (isTimeLimit == "true")
            {
                if (b_label3.Visible || b_label4.Visible)
                {
                    div_bottom.Controls.Add(new HtmlGenericControl("br"));
                    t_bar_1.Visible = true;
                    t_bar_2.Visible = true;
                    // The value is computed in double; for example, 450 s remaining of 600 gives a
                    // width of 75%.
                    barVal = 100d * remain.TotalSeconds / max_time;
                    t_bar_2.Style.Add("width", barVal.ToString() + "%");
                }
            }
        }

        /// <summary>
        /// Runs on asynchronous timer post backs; it can end the test when time is up and otherwise
        /// redraws the status bar inside the update panel.
        /// </summary>
        protected void Clock_Tick(object sender, EventArgs e)
        {
            if (((string[])System.Web.HttpContext.Current.Application["g_properties"])[13].ToLower() == "true") CheckTestTime(true, true);
            if (((string[])Application["g_properties"])[10].ToLower() == "true") RefreshStatusBar();
        }

        /// <summary>
        /// Stops the timer, optionally normalizes and transmits the answers, clears the session
        /// except the login entries, and redirects to the receipt.
        /// </summary>
        private void TheEnd(bool save_test)
        {
            if (Clock != null) Clock.Enabled = false;

            if (save_test)
            {
                if (((string[])System.Web.HttpContext.Current.Application["g_properties"])[20] == "true") TransformEditableAnswer();
                // Transmission failures are counted atomically, because the global counter is
                // shared by concurrent requests.
                if (!WinTG.TransmitSessionData()) Interlocked.Increment(ref Global.g_err_transmit);
            }

            // The id is captured before the session is cleared, since it is needed for the receipt
            // URL.
            string id = System.Web.HttpContext.Current.Session["id"].ToString();
            // Runs backward so RemoveAt does not shift the indexes still to be visited.
            for (int i = Session.Count - 1; i >= 0; i--)
            {
                if (Session[i] == null) continue;
                // Entries whose value is the same object as Session["permission"] or
                // Session["username"] (object reference comparison) are kept.
                if (Session[i] == Session["permission"] || Session[i] == Session["username"]) continue;
                Session.RemoveAt(i);
            }

            Response.Redirect("~/receipt.aspx?id=" + id, true);
        }
        /// <summary>
        /// Normalizes the typed answer of every item that has an editcap, using parse mode
        /// g_properties[21]; unknown modes count as "0".
        /// </summary>
        private void TransformEditableAnswer()
        {
            string parse = ((string[])System.Web.HttpContext.Current.Application["g_properties"])[21];
            if (parse != "0" && parse != "1" && parse != "2") parse = "0";

            for (int i = 0; i != ((DataTable)System.Web.HttpContext.Current.Application["g_items"]).Rows.Count; i++)
            {
                // The row position i is used as the zv row index, while the row's id selects the
                // item's answers.
                string editcap = ((DataTable)System.Web.HttpContext.Current.Application["g_items"]).Rows[i]["editcap"].ToString();
                if (!string.IsNullOrEmpty(editcap))
                {
                    int itemid = (int)((DataTable)System.Web.HttpContext.Current.Application["g_items"]).Rows[i]["id"];
                    ParseRedirectEditAnswer(i, itemid, parse);
                }
            }
        }
        /// <summary>
        /// Works on the session array directly; the local zv hides the field of the same name.
        /// </summary>
        private void ParseRedirectEditAnswer(int c_item, int c_id, string parse)
        {
            string[,] zv = (string[,])System.Web.HttpContext.Current.Session["zv"];
            string localcase, result;

            // locate the last index of the non empty array
            int last;
            // Finds the highest answer column that is not empty in this row; if every cell is
            // empty, nothing changes.
            for (last = zv.GetUpperBound(1); last >= zv.GetLowerBound(1); last--)
            {
                if (!string.IsNullOrEmpty(zv[c_item, last])) { break; } //editable
            }
            if (last < zv.GetLowerBound(1)) return;

            // redirect to the last index
            DataRow[] row_answer = ((DataTable)System.Web.HttpContext.Current.Application["g_answers"]).Select("itemid=" + c_id.ToString());
            // Continues only when that column is the item's last answer, which is the text-box
            // slot. Example: with 4 answers, column 3 must be the highest non-empty cell.
            if (last != row_answer.Length - 1) return;
            localcase = zv[c_item, last].Trim();
            result = localcase;
            if (parse == "1" || parse == "2")
            {
                // Case sensitivity
                string lower = localcase.ToLower();
                // Mode "1" lower-cases the text; mode "2" also removes spaces, so " New York "
                // becomes "newyork". Mode "0" only trims.
                if (parse == "2") result = lower.Replace(" ", ""); else result = lower;
            }
            zv[c_item, last] = result;

            // delete parsed duplicates
            for (int i = zv.GetLowerBound(1); i < last; i++)
            {
                // The first earlier cell in the row that equals the normalized text is blanked,
                // and the method stops there.
                if (zv[c_item, i] == zv[c_item, last])
                {
                    zv[c_item, i] = "";
                    return;
                }
            }
        }

        /// <summary>
        /// Writes the navigated index and the updated answer array back to Session for the next
        /// request.
        /// </summary>
        private void SaveSessionData()
        {
            Session["item"] = item;
            Session["zv"] = zv;
        }

        /// <summary>
        /// Skipped on timer post backs; on other requests, the state is saved first so that both
        /// rendering and TheEnd see the latest index and answers.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (IsPostBack && ScriptManager.GetCurrent(Page).IsInAsyncPostBack) return;

            SaveSessionData();

            // An index past the last row, reached by answering or going forward on the final item,
            // ends the test with saving.
            if (item <= zv.GetUpperBound(0)) AddItem(); else TheEnd(true);
        }

        /// <summary>
        /// A 404 HttpException returns without a transfer, leaving default handling; any other
        /// error transfers to the test error page with the form data kept.
        /// </summary>
        private void Page_Error(object sender, EventArgs e)
        {
            // get last error
            Exception serverError = Server.GetLastError();

            // If file or page doesn't support do not go to error page
            if (serverError.GetType() == typeof(HttpException) && ((HttpException)serverError).GetHttpCode() == 404)
            {
                return;
            }

            // go to provided url page if exception occurs
            Server.Transfer("GenericTestErrorPage.aspx", true);
        }
    }
}
