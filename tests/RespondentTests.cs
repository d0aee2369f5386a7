/*
 * Walks a respondent through the sample test over plain HTTP: the instruction page, the data
 * fields, the question page with its hidden state fields, the receipt, and the rows a finished
 * test leaves in wintg.mdb. Each test drives a Browser that keeps its cookies and posts forms back
 * with their hidden fields. Stored rows are then read back with SQL. Cases that need other
 * settings use a named copy of wintg.mdb made by Site.Variant and changed by SQL, so that SQL
 * never touches wintg.mdb itself.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace NetTG.Tests
{
    public class RespondentTests : SiteTest
    {
        public RespondentTests(SiteFixture site) : base(site) { }

        private static Browser Answer(Browser b, int answer, string value)
        {
            // Sends the hidden field of answer button number answer, and names that button as
            // sender, as a click on it would; Answer(b, 0, "x") sends Hanswer0=x and
            // Hsender=Answer0.
            return b.Post("Hanswer" + answer, value, "Hsender", "Answer" + answer);
        }

        [Fact]
        public void InstructionShowsTheTextFileOfTheTest()
        {
            Browser b = new Browser(Site).Get("instruction.aspx");
            // Without a session the page redirects to the login form, which carries the page to
            // return to in its id query.
            Assert.Equal("/login.aspx?id=instruction.aspx", b.Path);
            b.Login("admin", "adminpass");
            Assert.Equal("/instruction.aspx", b.Path);
            Assert.Matches("<title>\\s*NetTG sample test\\s*</title>", b.Html);
            Assert.Contains("Welcome to the sample test.<br>First fill in the data fields", b.Html);
            Assert.Matches("value=\"Continue\"[^>]*dataf\\.aspx[^>]*id=\"btn1\"", b.Html);

            // The variant points the instruction at the written notes.htm, so the page shows its
            // text but also warns that the htm extension is not allowed.
            File.WriteAllText(Path.Combine(Site.Root, "instruction", "notes.htm"), "<p>Read carefully.</p>");
            With(Site.Variant("notes.mdb", "update testd set v='notes.htm' where id=-4; update testd set v='false' where id=-14"), () =>
            {
                string text = new Browser(Site).Get("instruction.aspx").Text;
                Assert.Contains("Warning - this file format is not allowed: htm", text);
                Assert.Contains("Read carefully.", text);
            });
        }

        [Fact]
        public void DataFieldsCarryTheirValidatorsAndLeadToTheTest()
        {
            Browser b = ToDataFields();
            Assert.Equal("/dataf.aspx", b.Path);
            Assert.Contains("id=\"val_summary\"", b.Html);
            Assert.Matches("field0[^>]*onfocus=\"setColor\\(this\\);\" onblur=\"resetColor\\(this\\);\"", b.Html);
            Assert.Contains("validator0_2.errormessage = \"This field is required: Name\"", b.Html);
            Assert.Contains("validator1.errormessage = \"Field Age must be integer\"", b.Html);
            Assert.Contains("validator2.errormessage = \"Field Height (m) must be real number (decimal)\"", b.Html);
            // The match is cut down to the input tag with id field3, so the checkbox type is
            // checked on that field alone.
            Assert.Contains("type=\"checkbox\"", Regex.Match(b.Html, "<input[^>]*id=\"field3\"[^>]*>").Value);
            // Posted by a browser that has not logged in, the form sends it to log in.
            Assert.Equal("/login.aspx?id=dataf.aspx", new Browser(Site) { Html = b.Html }.Post(new System.Collections.Generic.Dictionary<string, string> { { "btn1", "Start the test" }, { "field0", "Eve" } }, "dataf.aspx").Path);

            b.Post("btn1", "Start the test", "field0", "Bo", "field1", "41", "field2", "1.8");
            Assert.Equal("/test.aspx", b.Path);

            // A height with a thousands separator is no decimal of the field: it is stored as null, the rest of the row kept.
            b = StartTest("Cy", "50", "1,000.5");
            // Four answers end the sample test, so the last post lands on the receipt;
            // "/receipt.aspx?id=" has 17 characters, so Substring(17) leaves the record id.
            foreach (int i in new[] { 0, 1, 2, 3 }) Answer(b, 0, "x");
            // ifnull turns the null height into "-", and sqlite3 joins the columns with |, giving
            // Cy|50|-.
            Assert.Equal("Cy|50|-", Stored("wintg.mdb", "select data1, data2, ifnull(data3, '-') from dataf where id=" + b.Path.Substring(17)));

            With(Site.Variant("nofields.mdb", "delete from userf; update testd set v='false' where id=-14"), () =>
            {
                Assert.Equal("/test.aspx", ToDataFields().Path);
            });
        }

        [Fact]
        public void TestPageShowsQuestionsAnswersNavigationAndStatusBar()
        {
            Browser b = StartTest();
            Assert.Equal("/test.aspx", b.Path);
            Assert.Contains("How often do you read a book?", b.Text);
            Assert.Contains("<input name=\"Answer0\" id=\"Answer0\" type=\"button\" value=\"Every week\" onclick=\"saveAnswer(this.id, this.value)\" class=\"answers\" style=\"background-color:#E0E0E0;\"", b.Html);
            Assert.DoesNotContain("id=\"Back\"", b.Html);
            Assert.Contains("id=\"Forw\"", b.Html);
            // The time left is matched only down to its tens of seconds, since a second may pass
            // between the start and the check.
            Assert.Contains("Question 1/4 Remaining questions: 3 Time spent: 00:00:00 Time left: 00:09:5", b.Text);
            Assert.Equal("123", b.Field("Hkeys"));
            Assert.Equal("0", b.Field("Hmode"));
            Assert.Equal("1", b.Field("Hskip"));
            // The hidden answer fields exist before any answer is given, so Field returns "" here
            // and not null.
            Assert.Equal("", b.Field("Hanswer2"));

            Answer(b, 0, "Every week");
            Assert.Contains("Where do you read most?", b.Text);
            Assert.Contains("id=\"Back\"", b.Html);
            // Back posts only the sender; the earlier answer comes back in Hanswer0, and its
            // button is drawn in the chosen colour.
            b.Post("Hsender", "Back");
            Assert.Contains("Question 1/4", b.Text);
            Assert.Equal("Every week", b.Field("Hanswer0"));
            Assert.Contains("value=\"Every week\" onclick=\"saveAnswer(this.id, this.value)\" class=\"answers\" style=\"background-color:#FFF8DC;\"", b.Html);

            // Last jumps to the fourth question, whose answer is typed: Heditable names the text
            // box and Hend holds the confirmation text.
            b.Post("Hsender", "Last");
            Assert.Contains("Which genre do you like best?", b.Text);
            Assert.Equal("Answer2", b.Field("Heditable"));
            Assert.Equal("This is the last question. Finish the test?", b.Field("Hend"));
            Assert.Matches("<input name=\"Answer2\" id=\"Answer2\" type=\"text\"[^>]*submitForm\\(this.id\\)", b.Html);
            b.Post("Hsender", "First");
            Assert.Contains("Question 1/4", b.Text);
        }

        [Fact]
        public void AnswersRenderAsCheckBoxesOrRadioButtons()
        {
            // Each variant changes rows of testd in its own copy; in this one the answers become
            // checkboxes whose handler gets the value as an HTML-encoded quoted string.
            With(Site.Variant("checkbox.mdb", "update testd set v='1' where id=-11; update testd set v='true' where id=-2"), () =>
            {
                Browser b = StartTest();
                Assert.Contains("<input name=\"Answer1\" id=\"Answer1\" type=\"checkbox\" value=\"Every month\" onclick=\"saveAnswer(this.id, &#39;Every month&#39;)\"", b.Html);
                Assert.Equal("1", b.Field("Hmode"));
            });
            With(Site.Variant("radio.mdb", "update testd set v='2' where id=-11"), () =>
            {
                Browser b = StartTest();
                Assert.Contains("<input value=\"Every month\" name=\"\" id=\"Answer1\" type=\"radio\" onclick=\"saveAnswer(this.id, &#39;Every month&#39;)\"", b.Html);
                // A radio choice is posted, then Forw and Back return to the question, which must
                // draw that radio as checked.
                b.Post("Hanswer1", "Every month", "Hsender", "Forw").Post("Hsender", "Back");
                Assert.Matches("id=\"Answer1\" type=\"radio\"[^>]*checked=\"checked\"", b.Html);
            });
        }

        [Fact]
        public void TestEndsAndIsSavedWhenItsTimeIsUp()
        {
            With(Site.Variant("short.mdb", "update testd set v='1' where id=-12"), () =>
            {
                Browser b = StartTest();
                // The 1.5 s sleep lets the test's time run out before the first answer is posted,
                // so that post ends the test on the receipt.
                Thread.Sleep(1500);
                Answer(b, 0, "Every week");
                Assert.StartsWith("/receipt.aspx?id=", b.Path);
                string id = b.Path.Substring("/receipt.aspx?id=".Length);
                // Answers sent after the limit are not saved.
                Assert.Equal(id + "|4|0", Stored("short.mdb", "select id, blank_answers, last_answer from datac where id=" + id));
            });
        }

        [Fact]
        public void ReceiptShowsTheRecordAndWarnsOfAMissingFile()
        {
            Browser b = StartTest();
            foreach (int i in new[] { 0, 1, 2 }) Answer(b, 0, "x");
            Answer(b, 0, "Novels");
            Assert.Matches("^/receipt\\.aspx\\?id=\\d+$", b.Path);
            Assert.Contains("NetTG. Record ID = " + b.Path.Substring(17) + " Thank you for taking part.", b.Text);
            Assert.DoesNotContain("Warning", b.Text);
            // The id query is echoed on the receipt HTML-encoded: the escaped "1 < 2" shows as "1
            // &lt; 2" in the markup.
            Assert.Contains("Record ID = 1 &lt; 2", new Browser(Site).Get("receipt.aspx?id=" + System.Uri.EscapeDataString("1 < 2")).Html);

            With(Site.Variant("gone.mdb", null), () =>
            {
                Browser r = StartTest();
                // The test file is moved away after the test has started on it, so the receipt
                // must warn; finally puts it back even when the assertion fails.
                File.Move(Site.AppData("gone.mdb"), Site.AppData("gone.bak"));
                try
                {
                    Assert.Contains("Warning: the test file is missing", r.Get("receipt.aspx?id=1").Text);
                }
                finally
                {
                    File.Move(Site.AppData("gone.bak"), Site.AppData("gone.mdb"));
                }
            });
        }

        [Fact]
        public void WorkerWritesTheFinishedTestIntoTheFile()
        {
            // The fourth data field is null, so Post leaves it out of the form and the checkbox is
            // stored as 0; the apostrophe in the name must be stored as typed.
            Browser b = StartTest("O'Neil", "27", "1.65", null);
            Answer(b, 0, "Every week");
            b.Post("Hsender", "Back");
            // Back on the first question, the first answer is cleared and the third, Rarely, is
            // sent with Hcorrection=1, which the row counts as one correction.
            b.Post("Hanswer0", "", "Hanswer2", "Rarely", "Hcorrection", "1", "Hsender", "Answer2");
            // Forw leaves the second question unanswered, which gives blank_answers 1 and the
            // empty item2.
            b.Post("Hsender", "Forw");
            Answer(b, 0, "Yes");
            // The typed answer is stored trimmed and in lower case: "  Science Fiction " becomes
            // "science fiction".
            b.Post("Hanswer2", "  Science Fiction ", "Hsender", "Answer2");
            string id = b.Path.Substring("/receipt.aspx?id=".Length);

            // blank answers, last answer, go-back count, corrections, user name, finished
            Assert.Equal("1|4|1|1|admin|1", Stored("wintg.mdb", "select blank_answers, last_answer, go_back, correction_answers, username, finished from datac where id=" + id));
            Assert.Equal("O'Neil|27|1.65|0", Stored("wintg.mdb", "select data1, data2, data3, data4 from dataf where id=" + id));
            Assert.Equal("Rarely||Yes|science fiction", Stored("wintg.mdb", "select item1, ifnull(item2, ''), item3, item4 from datai1 where id=" + id));
        }
    }
}
