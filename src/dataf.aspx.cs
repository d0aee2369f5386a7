/*
 * Builds a data-entry form before a test, with one input for each row of the field table kept in
 * application state, and copies what the user submits into the session for test.aspx. Page_Init
 * turns away requests when there is no connection or the user check fails. When no field table
 * exists, it marks the session as allowed and goes straight to the test. Page_Load takes captions,
 * layout and text case from the application arrays and adds inputs with validators to div1. The
 * button handler start_Test turns each posted value into a SQL-ready literal and redirects once
 * validation passes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;

namespace NetTG
{
    public partial class dataf : System.Web.UI.Page
    {
        /// <summary>
        /// Every generated input ID starts with this prefix, and start_Test keeps only the posted
        /// keys that start with it.
        /// </summary>
        private const string ident = "field";
        /// <summary>
        /// Recomputed in each Page_Load that draws the form; it is true when option 0 is "0".
        /// </summary>
        private bool styles_on;
        private Font myFont;
        /// <summary>
        /// Copied from property 22: "1" puts each caption beside its box, any other value puts the
        /// caption above the box.
        /// </summary>
        private string direction;
        protected void Page_Init(object sender, System.EventArgs e)
        {
            // Redirect with true ends the response, so the checks below run only for a connected
            // user who passed WinTG.CheckUser.
            if (!Global.g_connected) Response.Redirect("~/nocon.aspx", true);

            //аутентификация пользователя
            if (!WinTG.CheckUser())
                Response.Redirect("~/login.aspx?id=dataf.aspx", true); //запись в запрашиваемый ресурс
            // With no field table there is nothing to fill in, so the session flag is set and the
            // user goes straight to the test.
            if (HttpContext.Current.Application["g_fields"] == null) //нет информации о полях
            {
                Session["s_allowed"] = 1;
                Response.Redirect("~/test.aspx", true);
            }
        }
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Static client IDs make the rendered ids equal to the server IDs, such as field0.
            this.Page.ClientIDMode = System.Web.UI.ClientIDMode.Static;
            this.body.Attributes["onload"] = "init();";
            // Validating first means the form is drawn both on the first request and on a postback
            // that fails validation; a valid postback skips the drawing.
            this.Page.Validate();
            if (!IsPostBack || !this.Page.IsValid)
            {
                // Language entries 2 and 3 hold the page title and the button caption.
                this.title.Text = (Application["g_language"] as string[])[2];
                this.btn1.Text = (Application["g_language"] as string[])[3];
                direction = (Application["g_properties"] as string[])[22];
                if ((Application["g_options"] as string[])[0] == "0")
                    styles_on = true;
                else
                    styles_on = false;
                if (styles_on) SetStyles();
                DrawPage();                
            }
        }
        private void SetStyles()
        {
            this.body.Attributes["bgcolor"] = (Application["g_properties"] as string[])[7];
            // Slot 2 of the font and color arrays styles this form; the font size is cut to whole
            // pixels by the int cast.
            myFont = (HttpContext.Current.Application["g_font"] as Font[])[2];
            Style style = new Style();
            style.Font.Size = (int)myFont.Size;
            style.Font.Bold = myFont.Bold;
            style.Font.Italic = myFont.Italic;
            style.Font.Underline = myFont.Underline;
            style.Font.Strikeout = myFont.Strikeout;
            style.ForeColor = (HttpContext.Current.Application["g_color"] as Color[])[2];
            // Registers a .fields rule in the page head; the button, captions and text boxes opt
            // in through their class attribute.
            Page.Header.StyleSheet.CreateStyleRule(style, null, ".fields");
            this.btn1.Attributes.Add("class", "fields");
        }
        private void DrawPage()
        {
            // The row index i becomes the control suffix, so IDs follow table order rather than
            // field ids, and start_Test maps them back through the same row index.
            for (int i = 0; i != (HttpContext.Current.Application["g_fields"] as DataTable).Rows.Count; i++)
            {
                string caption = (HttpContext.Current.Application["g_fields"] as DataTable).Rows[i]["caption"].ToString();
                string ftype = (HttpContext.Current.Application["g_fields"] as DataTable).Rows[i]["ftype"].ToString();
                // requir is cast directly to bool, so the column must hold a non-null boolean in
                // every row.
                bool requir = (bool)(HttpContext.Current.Application["g_fields"] as DataTable).Rows[i]["requir"];
                // Every type other than boolean, including unknown ones, gets a text box.
                if (ftype != "boolean")
                    AddTextBox(i, caption, ftype, requir);
                else
                    AddCheckBox(i, caption, ftype);
            }
        }
        private void AddTextBox(int id, string txt, string ftype, bool requir)
        {
            //literal
            HtmlGenericControl literal = new HtmlGenericControl("span");
            literal.ID = "lfield" + id.ToString();
            // Direction "1" keeps caption and box on one line and tells the client through
            // h_align; any other value breaks the caption above the box and centers div1.
            if (direction == "1")
            {
                literal.InnerHtml = txt + "&nbsp;&nbsp;&nbsp;";
                this.h_align.Value = "1";
            }
            else
            {
                literal.InnerHtml = txt + "<br>";
                this.div1.Style.Add("text-align", "center");
            }
            if (styles_on) literal.Attributes.Add("class", "fields");
            this.div1.Controls.Add(literal);
            //textfield
            HtmlInputText box = new HtmlInputText();
            box.ID = ident + id.ToString();
            // Returning false for key code 13 cancels Enter, so pressing it in a box does not
            // submit the form.
            box.Attributes.Add("onkeydown", "return (event.keyCode!=13);");
            box.Attributes.Add("onfocus", "setColor(this);");
            box.Attributes.Add("onblur", "resetColor(this);");
            // Limits typed input to 255 characters in the browser.
            box.Attributes.Add("maxlength", "255");
            box.Style.Add("background-color", "White");

            // Property 24 selects the case: "1" lower, "2" upper, anything else unchanged.
            // start_Test applies the same conversion to the posted text, because CSS changes only
            // how the text looks.
            switch ((HttpContext.Current.Application["g_properties"] as string[])[24])
            {
                case "1": box.Style.Add("text-transform", "lowercase");
                          break;
                case "2": box.Style.Add("text-transform", "uppercase");
                          break;
            }
            if (styles_on) box.Attributes.Add("class", "fields");
            // Only the first field gets focus, and only on the first request; the registration key
            // stops the script from being added twice.
            if ((id == 0) && (!IsPostBack))
            {//поставить фокус на первое поле
                if (!Page.ClientScript.IsStartupScriptRegistered(this.GetType(), "SetInitialFocus"))
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "SetInitialFocus", "<script>document.getElementById('" + box.ClientID + "').focus();</script>");
            }
            this.div1.Controls.Add(box);
            // Numeric fields get a pattern check. Integers allow an optional leading minus and
            // digits, so -12 passes but +12 and 1.0 fail. Floats allow an optional sign and an
            // optional dot fraction, so +3.5 passes but .5 and 1e3 fail.
            if ((ftype == "integer") || (ftype == "float"))
            {
                RegularExpressionValidator valid = new RegularExpressionValidator();
                valid.ID = "validator" + id.ToString();
                valid.ControlToValidate = box.ID;
                valid.SetFocusOnError = true;
                if (ftype == "integer")
                {
                    valid.ValidationExpression = @"^-[0-9]+$|^[0-9]+$";                  
                    valid.ErrorMessage = "Field " + txt + " must be integer";
                }
                else
                {
                    valid.ValidationExpression = @"^[-+]?\d+(\.\d+)?$";
                    valid.ErrorMessage = "Field " + txt + " must be real number (decimal)";
                }
                // With Display None no inline message is shown; the errors are left to the
                // validation summary declared on the page.
                valid.Display = ValidatorDisplay.None;
                this.div1.Controls.Add(valid);
            }
            if (requir)
            {
                RequiredFieldValidator req_val = new RequiredFieldValidator();
                // The suffix _2 keeps this ID apart from the pattern validator of the same field.
                req_val.ID = "validator" + id.ToString() + "_2";
                req_val.ControlToValidate = box.ID;
                req_val.ErrorMessage = "This field is required: " + txt;
                req_val.SetFocusOnError = true;
                req_val.Display = ValidatorDisplay.None;
                this.div1.Controls.Add(req_val);
            }
            this.div1.Controls.Add(new HtmlGenericControl("br"));
        }
        /// <summary>
        /// Check boxes get no validators, and the box comes before its caption.
        /// </summary>
        private void AddCheckBox(int id, string txt, string ftype)
        {
            HtmlInputCheckBox box = new HtmlInputCheckBox();
            box.ID = ident + id.ToString();
            box.Attributes.Add("onkeydown", "return (event.keyCode!=13);");
            box.Attributes.Add("onfocus", "setColor(this);");
            box.Attributes.Add("onblur", "resetColor(this);");
            box.Style.Add("background-color", "White");
            this.div1.Controls.Add(box);
            HtmlGenericControl literal = new HtmlGenericControl("span");
            literal.ID = "lfield" + id.ToString();
            literal.InnerHtml = txt + "<br><br>";
            if (styles_on) literal.Attributes.Add("class", "fields");
            this.div1.Controls.Add(literal);
        }
        /// <summary>
        /// Writes rows of the form ["data"+id, value] into Session["dataf"] from index 0, then adds
        /// "false" for each boolean field that was not posted.
        /// </summary>
        protected void start_Test(Object sender, EventArgs e)
        {// все данные будут сохранены перед запуском теста
            // The session array is created once per session and overwritten from row 0 on each
            // submit, so it needs room for one row per field.
            if (HttpContext.Current.Session["dataf"] == null)
                WinTG.CreateDataFieldSessionObject();
            NameValueCollection nvc = Request.Form;
            string[] keys = nvc.AllKeys;
            List<int> list = new List<int>();
            int j = 0;
            // Request.Form carries every posted control, so only keys that start with ident are
            // used; an unchecked check box posts nothing at all.
            for (int i = 0; i != keys.Length; i++)
            {
                //одно из полей формы: data + id (names=clientid)
                if (keys[i] != null && keys[i].StartsWith(ident)) //сохранить его
                {
                    string str = keys[i];
                    int ind;
                    // The row index comes from the digits in the key, so "field3" gives 3; keys
                    // with no number or an index outside the table are skipped.
                    if (!int.TryParse(Common.ExtractNumbers(str), out ind)) continue;
                    if (ind < 0 || ind >= (HttpContext.Current.Application["g_fields"] as DataTable).Rows.Count) continue;
                    int id = (int)(HttpContext.Current.Application["g_fields"] as DataTable).Rows[ind]["id"]; //field id
                    // list holds the field ids already stored, so a field that is posted twice is
                    // written only once.
                    if (list.Contains(id)) continue;
                    (Session["dataf"] as string[,])[j, 0] = "data" + id.ToString();
                    // Only the first value posted under a key is used.
                    string val = nvc.GetValues(keys[i])[0];
                    switch ((HttpContext.Current.Application["g_properties"] as string[])[24])
                    {
                        case "1": val = nvc.GetValues(keys[i])[0].ToLower();
                                  break;
                        case "2": val = nvc.GetValues(keys[i])[0].ToUpper();
                                  break;
                    }
                    string ftype = (HttpContext.Current.Application["g_fields"] as DataTable).Rows[ind]["ftype"].ToString();
                    // Blank input becomes the SQL keyword null, whatever the field type.
                    if (string.IsNullOrWhiteSpace(val))
                        val = "null";
                    else
                    {
                        switch (ftype)
                        {
                            // Strings get their quotes doubled and are wrapped in single quotes,
                            // so O'Neil becomes 'O''Neil'.
                            case "string":
                                Common.QuotedString(ref val);
                                val = "'" + val + "'";
                                break;
                            // A checked box posts "on" by default; "on" or "1" map to true and
                            // anything else maps to false.
                            case "boolean":
                                if ((val.ToLower() == "on") || (val.ToLower() == "1"))
                                    val = "true";
                                else
                                    val = "false";
                                break;
                            // Numbers keep the typed text when it parses and become null
                            // otherwise; floats use the invariant culture, so "2.5" is kept and
                            // "2,5" becomes null.
                            case "integer":
                                int int_val;
                                if (!int.TryParse(val, out int_val)) val = "null";
                                break;
                            case "float":
                                double float_val;
                                if (!double.TryParse(val, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float_val)) val = "null";
                                break;
                        }
                    }
                    (Session["dataf"] as string[,])[j, 1] = val;
                    list.Add(id);
                    j++;
                }
            }
            // Unchecked boxes are absent from the post, so each boolean field not stored above is
            // added as "false", continuing from row j.
            for (int i = 0; i != (HttpContext.Current.Application["g_fields"] as DataTable).Rows.Count; i++)
            {
                if ((HttpContext.Current.Application["g_fields"] as DataTable).Rows[i]["ftype"].ToString() == "boolean")
                {
                    if (!list.Contains((int)(HttpContext.Current.Application["g_fields"] as DataTable).Rows[i]["id"])) //boolean флажок снят
                    {//очистить его!
                        string id = (HttpContext.Current.Application["g_fields"] as DataTable).Rows[i]["id"].ToString();
                        (Session["dataf"] as string[,])[j, 0] = "data" + id;
                        (Session["dataf"] as string[,])[j, 1] = "false";
                        j++;
                    }
                }
            }
            // The redirect happens only when validation passed; otherwise the page renders again,
            // with the session rows already written.
            if (this.Page.IsValid)
            {
                // Sets the same session flag that Page_Init sets before it sends the user to
                // test.aspx.
                Session["s_allowed"] = 1;
                Response.Redirect("~/test.aspx", true);
            }
        }
    }
}
