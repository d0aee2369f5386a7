/*
 * Loads a test database built by the desktop application into ASP.NET application state, then
 * gathers each session's answers into shared dictionaries. ConnectTest holds the application lock
 * while it clears state, keeping only "worker". It then resets the counters in Global and checks
 * the file's version and lock flag through GetVersion. Next it loads item, answer and field tables
 * and the raw testd table, from which ReadProperties, ReadStyles and ReadLanguage build their
 * arrays in that order, since ReadStyles and the later CheckAppData calls read g_properties. For
 * each session, InitTestData takes an id from the shared counter and sizes an empty answer matrix
 * from items_cnt and g_maxcnt, and TransmitSessionData later files that session's data under the
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Collections.Concurrent;
using System.Data;

namespace NetTG
{
    /// <summary>
    /// Every member reads HttpContext.Current, so each call must run inside a request with
    /// Application (and, for the per-session methods, Session) available.
    /// </summary>
    public static class WinTG
    {
        /// <summary>
        /// Clears the application state, all but the background worker, and reloads it from the
        /// given file. Returns false with error set on any failure. g_connected becomes true only
        /// at the very end, after every step has succeeded.
        /// </summary>
        public static bool ConnectTest(string dbname, out string error)
        {
            // Starts empty so a successful load returns String.Empty, and result stays false until
            // the final step, so every early exit reports failure.
            error = String.Empty;
            bool result = false;

            try
            {
                // The lock covers the whole reload, so concurrent requests never see half-built
                // state; the finally below releases it on every path, early returns included.
                HttpContext.Current.Application.Lock();
                // The "worker" entry is read before Clear and put back after it, so it survives
                // the reset while all other keys are dropped.
                object worker = HttpContext.Current.Application["worker"];
                HttpContext.Current.Application.Clear();
                HttpContext.Current.Application["worker"] = worker;

                // inicializacija app podatkov
                Global.g_connected = false;
                // The connection string is set here, before any of the DbUtil queries below run.
                Global.g_mdb_name = dbname;
                DbUtil.SetConnectionString(Global.g_mdb_name);

                // Counters are zeroed before validation, so a rejected file leaves them at zero as
                // well.
                Global.g_version = 0;
                Global.g_start_counter = 0;
                Global.g_counter = 0;
                Global.g_err_transmit = 0;
                Global.g_err_datac = 0;
                Global.g_err_dataf = 0;
                Global.g_err_datai = 0;
                Global.g_err_test = 0;
                Global.g_err_http = 0;
                Global.g_err_data = 0;
                Global.g_err_io = 0;
                Global.g_err_mal = 0;
                Global.g_err_default = 0;

                // preveri ali je pravilna datoteka in ustrezena verzija
                bool is_locked = false;
                // GetVersion opens the named file itself and reports the lock flag through the ref
                // argument; it returns -1 when the file cannot be read as a test.
                double verzija = GetVersion(dbname, ref is_locked);

                // For example, a file reporting 2.0 gets the message quoting "2" as its version,
                // while -1 gets the wrong-format message; 2.1 or higher falls through to the lock
                // check.
                if (verzija < 2.1)
                {
                    if (verzija == -1)
                        error = "This is not the correct mdb (Access) file type/format.<br />You must use only mdb files created in WinTG desktop application.";
                    else if (verzija<2.1)
                        error = "WinTG mdb file version number: " + verzija.ToString()
                            + "<br />"+
                            "This Access mdb file type is not supported by this version " +
                            "of the NetTG program (1.0).<br />In this NetTG version " +
                            "you must use only versions of files >= 2.1";
                    // Returning here skips the catch, so Application stays cleared except for
                    // worker, and g_mdb_name and the connection string keep dbname while
                    // g_connected stays false.
                    return result;
                }
                else
                {
                    // A file of a supported version is still refused unless its lock flag parsed
                    // as true.
                    if (!is_locked)
                    {
                        error = "This WinTG test is unlocked." +
                            "<br>" +
                            "You can not use tests that are in the unlocked state." +
                            "<br />" +
                            "To use this test you have to lock it using WinTG desktop applications.";
                        return result;
                    }
                }

                // nastavi najvisje stevilo odgovorov na postavko
                HttpContext.Current.Application["g_maxcnt"] =
                    (int)DbUtil.ExecuteScalar("select count(id) from answers group by itemid order by 1 desc;");

                // nastavi starting the counter - to je maximum vseh vnesenih 
                //tabel testov - vsako vrstico lahko racunalnik v mrezi brez strahu prenese v svoj counter
                object oNext = DbUtil.ExecuteScalar("select max(id) from datac;");
                // max over an empty datac table yields DBNull, whose ToString is empty, so the
                // counter starts at 0; with a highest id of 120 it starts at 120 and the first
                // GetNext_id returns 121.
                if (string.IsNullOrWhiteSpace(oNext.ToString()))
                    Global.g_start_counter = 0;
                else
                    Global.g_start_counter = (int)oNext;
                // g_counter is what GetNext_id increments, so session ids continue after those
                // already stored in datac.
                Global.g_counter = Global.g_start_counter;

                // nastavi app objekt z vsemi vprasanji 
                //(to niso odgovori - gre za >= 2.1 za obsole struktur)
                HttpContext.Current.Application["g_items"] =
                    DbUtil.GetDataTable("select id, caption, editcap from items order by 1;");

                // nastavi app objekt z vsemi moznimi odgovori
                HttpContext.Current.Application["g_answers"] =
                    DbUtil.GetDataTable("select itemid, caption from answers order by itemid, id;");
                // items_cnt becomes the row count of each session's zv matrix, and g_maxcnt, the
                // largest per-item answer count taken from the first row of the descending query,
                // becomes its column count.
                HttpContext.Current.Application["items_cnt"] =
                    (int)DbUtil.ExecuteScalar("select count(*) from items;");

                // nastavi app objekt z organizacijskimi spremenljivkami
                HttpContext.Current.Application["g_fields"] =
                    DbUtil.GetDataTable("select id, posit, caption, ftype, requir from userf order by posit;");
                // An empty field list is stored as null; CreateDataFieldSessionObject reads Rows
                // without a null check, so it needs a non-null g_fields.
                if (((DataTable)HttpContext.Current.Application["g_fields"]).Rows.Count == 0)
                    HttpContext.Current.Application["g_fields"] = null;

                // nastavi zbirne objekte objektov
                HttpContext.Current.Application["g_datac"] = new ConcurrentDictionary<int, string[]>();
                // These three dictionaries are keyed by session id and filled by
                // TransmitSessionData.
                HttpContext.Current.Application["g_dataf"] = new ConcurrentDictionary<int, string[,]>();
                // Holds each session's answer matrix under the same id used in g_datac.
                HttpContext.Current.Application["g_zv"] = new ConcurrentDictionary<int, string[,]>();
                // The whole testd table is kept only while ReadProperties, ReadStyles and
                // ReadLanguage run; it is set to null once they and the checks finish.
                HttpContext.Current.Application["dtest"] = DbUtil.GetDataTable("SELECT * from testd;");

                // nastavi temeljne lastnosti testa
                if (!ReadProperties())
                    return false;
                // nastavi stile testa
                if (!ReadStyles())
                    return false;
                // nastavi jezikovni vmesnik
                if (!ReadLanguage())
                    return false;

                // preveri konsistenco vrednosti lastnosti testa in mozne napake ispravi
                if (!CheckAppData(((string[])HttpContext.Current.Application["g_properties"])[1], null, "d"))
                    return false;
                // A non-numeric property 1 aborts the load above with error still empty, while a
                // non-boolean property 3 is repaired to "true" instead of failing.
                if (!CheckAppData(((string[])HttpContext.Current.Application["g_properties"])[3], null, "b"))
                    ((string[])HttpContext.Current.Application["g_properties"])[3] = "true";
                // ReadStyles has already run and may have replaced properties 7 and 8 with raw
                // values from the style string, so these checks also cover those values and fall
                // back to white.
                if (!CheckAppData(((string[])HttpContext.Current.Application["g_properties"])[7], null, "c"))
                    ((string[])HttpContext.Current.Application["g_properties"])[7] = "#FFFFFF";
                if (!CheckAppData(((string[])HttpContext.Current.Application["g_properties"])[8], null, "c"))
                    ((string[])HttpContext.Current.Application["g_properties"])[8] = "#FFFFFF";

                // nastavi app array z navideznimi tipkami
                if (((string[])HttpContext.Current.Application["g_properties"])[19] == "true")
                    HttpContext.Current.Application["g_keys"] = DbUtil.GetDataTable("select id, k from keyb order by id;");
                else
                    HttpContext.Current.Application["g_keys"] = null;

                // nastavi odstranitev tabele iz memorije
                HttpContext.Current.Application["dtest"] = null;

                // nastavi cas prijave v test
                HttpContext.Current.Application["g_connect_time"] = System.DateTime.Now.ToString();

                // With three slots and only index 2 special, options ends up as ["0", "0", "5"].
                string[] options = new string[3];
                for (int f = 0; f < options.Length; f++)
                {
                    if (f == 2)
                        options[f] = "5"; //stevilo kategorij v histogramu;
                    else
                        options[f] = "0";
                }
                HttpContext.Current.Application["g_options"] = options;

                // The version and the connected flag are set only after every load and check has
                // passed.
                Global.g_version = verzija;
                Global.g_connected = true;
                result = true;
            }
            catch (Exception e)
            {
                // On an exception the file name and connection string are cleared and the message
                // is returned; Application keeps worker plus any keys set before the throw.
                Global.g_connected = false;
                DbUtil.SetConnectionString("");
                Global.g_mdb_name = "";
                error = e.Message;
                result = false;
            }
            finally
            {
                // Runs after early returns too, so a rejected file never leaves Application
                // locked.
                HttpContext.Current.Application.UnLock();
            }

            return result;
        }

        /// <summary>
        /// Reads rows id -1 and 0 in ascending id order, so the first holds the version and the
        /// second the lock flag; for "2.1" and "True" it returns 2.1 and sets is_locked true. A
        /// missing row or an unparsable value is caught and gives -1, and a version that parses
        /// followed by a bad flag also gives -1.
        /// </summary>
        public static double GetVersion(string mdb_name, ref bool is_locked)
        {
            double response = -1;
            is_locked = false;

            List<List<String>> results =
                DbUtil.ExecReader("select v from testd where id in (-1, 0) order by id;", mdb_name);

            // A null result from ExecReader is treated the same as a file that is not a test.
            if (results == null)
                return -1;
            else
            {
                try
                {
                    response = Convert.ToDouble(results[0][0].Trim());
                    is_locked = Convert.ToBoolean(results[1][0].Trim());
                }
                catch
                {
                    return -1;
                }

                return response;
            }
        }

        /// <summary>
        /// Funkcija za preverjanje domain values.
        /// </summary>
        /// <param name="arg">Vrednost, ki se mora preveriti</param>
        /// <param name="domena">Veljavne vrednosti. Ce je null, ni omejitev, doloceni pa podatkovni tip.</param>
        /// <returns>Ce je vrednost kodirana zunaj domene, vrne false - drugace true.</returns>
        private static bool CheckAppData(string arg, string[] domena, string data_type)
        {
            // Only the domain check uses this flag; the type checks below signal failure through
            // exceptions.
            bool valid = false;

            try
            {
                // With a domain, arg must equal one entry exactly (ordinal, case-sensitive) before
                // the type check runs; a null domain skips this step.
                if (domena != null)
                {
                    foreach (string f in domena)
                        if (arg == f)
                            valid = true;
                    if (!valid)
                        return false;
                }
                // obravnavaj primere, ko mora biti conversion to bool, int ali double
                if (data_type == "b")
                    Convert.ToBoolean(arg);
                else if (data_type == "i")
                    Convert.ToInt32(arg);
                else if (data_type == "d")
                    Convert.ToDouble(arg);
                else if (data_type == "c")
                {
                    // ColorConverter accepts both named colours such as "White" and hex forms such
                    // as "#FFFFFF"; anything else throws and yields false.
                    System.Drawing.ColorConverter converter = new System.Drawing.ColorConverter();
                    converter.ConvertFromString(arg);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private static bool ReadProperties()
        {
            try
            {
                // Fewer than 32 rows with id at most 0 fails the load, so later fixed indexes up
                // to 31 exist.
                DataRow[] rows = ((DataTable)HttpContext.Current.Application["dtest"]).Select("id<=0");
                if (rows.Length < 32)
                    return false;

                string[] aws = new string[rows.Length];
                for (int f = 0; f != rows.Length; f++)
                {
                    aws[f] = rows[f]["v"].ToString();
                }
                // If Select yields rows in ascending id order with ids running down from 0 without
                // gaps, index k ends up holding the value of id -k; index 1 is then id -1, the
                // version GetVersion reads, which is why ConnectTest checks index 1 as a double.
                Array.Reverse(aws);
                HttpContext.Current.Application["g_properties"] = aws;
            }
            catch
            {
                return false;
            }
            
            return true;
        }

        private static bool ReadLanguage()
        {
            try
            {
                // Row id 0 matches both this filter and the one in ReadProperties, and at least 14
                // rows are required.
                DataRow[] rows = ((DataTable)HttpContext.Current.Application["dtest"]).Select("id>=0");
                if (rows.Length < 14)
                    return false;

                string[] aws = new string[rows.Length];
                for (int f = 0; f != rows.Length; f++)
                {
                    aws[f] = rows[f]["v"].ToString();
                }
                HttpContext.Current.Application["g_language"] = aws;
            }
            catch
            {
                return false;
            }

            return true;
        }

        private static bool ReadStyles()
        {
            // Both arrays are allocated outside the try so the finally always stores them, even on
            // failure, with null for any font not yet loaded and black for every colour not read.
            System.Drawing.Font[] fonts = new System.Drawing.Font[3];
            System.Drawing.Color[] colors = new System.Drawing.Color[3];
            for (int f = 0; f != colors.Length; f++) colors[f] = System.Drawing.Color.Black;

            try
            {
                // Fonts come from properties 5, 6 and 9, the same numbers used as keys -5, -6 and
                // -9 in the style string below.
                fonts[0] = LoadFont(5);
                fonts[1] = LoadFont(6);
                fonts[2] = LoadFont(9);

                // Property 31 is a ';'-separated list of key=value pairs; for "-5=Red;-7=#EEEEEE",
                // colors[0] becomes Red and g_properties[7] becomes "#EEEEEE".
                string stili = ((string[])HttpContext.Current.Application["g_properties"])[31];
                string[] ar = stili.Split(new char[] { ';' });
                string[] font_ar;
                foreach (string font_params in ar)
                {
                    // Skips empty pieces such as the one after a trailing ';'.
                    if (string.IsNullOrWhiteSpace(font_params)) continue;
                    font_ar = font_params.Split(new char[] { '=' });
                    // ReadColor rescans the whole string and returns the first match, so an
                    // unreadable colour value becomes black instead of failing the load.
                    if (font_ar[0] == "-5") // akcije pri postaviti
                    {
                        colors[0] = ReadColor("-5", System.Drawing.Color.Black);
                    }
                    if (font_ar[0] == "-6") //podnaslov pri vprasanju
                    {
                        colors[1] = ReadColor("-6", System.Drawing.Color.Black);
                    }
                    if (font_ar[0] == "-9") //navodilo pri vprasanjih
                    {
                        colors[2] = ReadColor("-9", System.Drawing.Color.Black);
                    }
                    // Keys -7 and -8 copy their raw text over properties 7 and 8; a -7 or -8 piece
                    // with no '=' throws on index 1 and makes this method return false.
                    if (font_ar[0] == "-7") //barva ozadja
                    {
                        ((string[])HttpContext.Current.Application["g_properties"])[7] = font_ar[1];
                    }
                    if (font_ar[0] == "-8") //barva potrditvenega okna
                    {
                        ((string[])HttpContext.Current.Application["g_properties"])[8] = font_ar[1];
                    }
                }

                // The finally still runs after this return, storing fonts and colors.
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                HttpContext.Current.Application["g_font"] = fonts;
                HttpContext.Current.Application["g_color"] = colors;
            }
        }
        /// <summary>
        /// Expects at least seven ';'-separated fields, reading size from field 2 and flags "1" for
        /// bold, italic, underline and strikeout from fields 3 to 6; "a;b;12;1;0;0;0" gives a
        /// 12-point bold font. Fewer fields throw into ReadStyles' catch, and the family is always
        /// the generic sans serif.
        /// </summary>
        private static System.Drawing.Font LoadFont(int id)
        {
            string[] strf = ((string[])HttpContext.Current.Application["g_properties"])[id].Split(new char[] { ';' });
            float size;
            if (!float.TryParse(strf[2], out size))
                size = System.Drawing.SystemFonts.DefaultFont.Size;
            System.Drawing.FontStyle fs = System.Drawing.FontStyle.Regular;
            if (strf[3] == "1")
                fs = fs | System.Drawing.FontStyle.Bold;
            if (strf[4] == "1")
                fs = fs | System.Drawing.FontStyle.Italic;
            if (strf[5] == "1")
                fs = fs | System.Drawing.FontStyle.Underline;
            if (strf[6] == "1")
                fs = fs | System.Drawing.FontStyle.Strikeout;
            return new System.Drawing.Font(
                System.Drawing.FontFamily.GenericSansSerif, size, fs);
        }
        /// <summary>
        /// Returns defColor when no piece has the key, when the matching piece lacks '=', or when
        /// ColorConverter rejects its value; empty pieces split to an empty key and never match.
        /// </summary>
        private static System.Drawing.Color ReadColor(string id, System.Drawing.Color defColor)
        {
            try
            {
                string stili = ((string[])HttpContext.Current.Application["g_properties"])[31];
                string[] ar = stili.Split(new char[] { ';' });
                System.Drawing.ColorConverter converter = new System.Drawing.ColorConverter();
                string[] col_ar;
                foreach (string font_params in ar)
                {
                    col_ar = font_params.Split(new char[] { '=' });
                    if (col_ar[0] == id)
                    {
                        return (System.Drawing.Color)converter.ConvertFromString(col_ar[1]);
                    }
                }
            }
            catch
            {
                return defColor;
            }
            return defColor;
        }

        public static void InitTestData()
        {
            // The id comes from the shared Interlocked counter, so concurrent sessions get
            // distinct ids.
            HttpContext.Current.Session["id"] = GetNext_id();
            HttpContext.Current.Session["item"] = 0;
            // Unboxing these values requires a prior successful ConnectTest; after a disconnect
            // they are null and the casts throw.
            int postavk = (int)HttpContext.Current.Application["items_cnt"];
            int maxcnt = (int)HttpContext.Current.Application["g_maxcnt"];
            // array s postavkami testa, ki se izpolni s praznimi nizi - brez odgovora
            // stolpci so odgovori
            string[,] zv = new string[postavk, maxcnt];
            // With 3 items and at most 4 answers per item the matrix is 3 by 4, every cell ""
            // meaning no answer yet.
            for (int f = zv.GetLowerBound(0); f <= zv.GetUpperBound(0); f++)
            {
                for (int f2 = zv.GetLowerBound(1); f2 <= zv.GetUpperBound(1); f2++)
                    zv[f, f2] = "";
            }

            HttpContext.Current.Session["zv"] = zv;
            // SetSessionCommonData subtracts this start time to get the duration it reports.
            HttpContext.Current.Session["s_StartTime"] = System.DateTime.Now;
            HttpContext.Current.Session["s_goBack"] = 0; //stevec uporabe gumba nazaj
            HttpContext.Current.Session["s_correction"] = 0; // stevec izboljsave v test
        }

        /// <summary>
        /// Callers are expected to check g_fields for null first, since the Rows read below throws
        /// when there are no fields.
        /// </summary>
        public static void CreateDataFieldSessionObject()
        {
            int fields = ((DataTable)HttpContext.Current.Application["g_fields"]).Rows.Count;
            // array s polji, ki se izpolni s praznimi nizi - brez odgovora
            // stolpca naj bi bila odgovor polje in zaprtost polja
            string[,] dataf = new string[fields, 2];
            // Each row is one organisational field, with both of its columns starting as "".
            for (int f = dataf.GetLowerBound(0); f <= dataf.GetUpperBound(0); f++)
            {
                dataf[f, 0] = "";
                dataf[f, 1] = "";
            }

            HttpContext.Current.Session["dataf"] = dataf;
        }

        public static int GetNext_id()
        {
            // Interlocked.Increment returns the new value, so a counter starting at 120 hands out
            // 121, 122 and so on.
            return System.Threading.Interlocked.Increment(ref Global.g_counter);
        }
        /// <summary>
        /// TryAdd returns false for an id already present, for example a second transmit from the
        /// same session; the method then returns false, but entries added earlier in the same call
        /// stay.
        /// </summary>
        public static bool TransmitSessionData()
        {
            bool b1, b2, b3;
            try
            {
                string[] common = SetSessionCommonData();
                int id = (int)HttpContext.Current.Session["id"];
                // The dictionaries store references to the session's arrays, not copies, so later
                // changes to those arrays show through.
                b1 = ((ConcurrentDictionary<int, string[]>)HttpContext.Current.Application["g_datac"]).TryAdd(
                    id, common);
                b2 = ((ConcurrentDictionary<int, string[,]>)HttpContext.Current.Application["g_zv"]).TryAdd(
                    id, (string[,])HttpContext.Current.Session["zv"]);
                // A session with no dataf, as when there are no fields, counts as success for this
                // part.
                if (HttpContext.Current.Session["dataf"] != null)
                    b3 = ((ConcurrentDictionary<int, string[,]>)HttpContext.Current.Application["g_dataf"]).TryAdd(
                        id, (string[,])HttpContext.Current.Session["dataf"]);
                else
                    b3 = true;
            }
            catch
            {
                return false;
            }

            if (b1 && b2 && b3)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Text values are wrapped in single quotes, and quotes inside the user name are doubled,
        /// while numbers and the fixed status and count stay bare, so each slot reads as an SQL
        /// literal.
        /// </summary>
        public static string[] SetSessionCommonData()
        {
            string[] aws = new string[9];
            // The date is formatted with the current culture's default ToString.
            aws[0] = "'" + System.DateTime.Today.ToString() + "'";

            TimeSpan diff = System.DateTime.Now.Subtract((DateTime)HttpContext.Current.Session["s_StartTime"]);
            // The hh specifier gives only the hours component, so whole days are dropped; 1 h 5
            // min 3 s becomes '01:05:03'.
            aws[1] = "'" + diff.ToString("hh\\:mm\\:ss") + "'";

            // Both counts come from the same zv matrix that InitTestData created.
            aws[2] = GetBlankAnswers((string[,])HttpContext.Current.Session["zv"]).ToString();
            aws[3] = GetLastAnswer((string[,])HttpContext.Current.Session["zv"]).ToString();
            aws[4] = HttpContext.Current.Session["s_goBack"].ToString();
            aws[5] = HttpContext.Current.Session["s_correction"].ToString();

            if (HttpContext.Current.Session["username"] != null)
                aws[6] = "'" + HttpContext.Current.Session["username"].ToString().Replace("'", "''") + "'";
            else
                aws[6] = "''";

            aws[7] = "true"; // status testa
            aws[8] = "10"; // st. prekinitev

            return aws;
        }

        /// <summary>
        /// Vrne stevilo prazni vrstic v matriki
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        private static int GetBlankAnswers(string[,] values)
        {
            // Counts rows in which every cell is null, empty or whitespace; in a 3-by-4 matrix
            // with answers only in row 1 the result is 2.
            int retVal = 0;
            for (int row = values.GetLowerBound(0); row <= values.GetUpperBound(0); row++)
            {
                bool blank = true;
                for (int col = values.GetLowerBound(1); col <= values.GetUpperBound(1); col++)
                {
                    if (!string.IsNullOrWhiteSpace(values[row, col]))
                    {
                        blank = false;
                        break;
                    }
                }
                if (blank)
                    retVal++;
            }

            return retVal;
        }

        /// <summary>
        /// Vrne indeks zadnje najdene neprazne vrstice v matriki.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        private static int GetLastAnswer(string[,] values)
        {
            // Scans from the last row up and returns the 1-based number of the last row holding
            // any answer, or 0 when none do; answers in rows 0 and 2 give 3.
            for (int row = values.GetUpperBound(0); row >= values.GetLowerBound(0); row--)
            {
                for (int col = values.GetLowerBound(1); col <= values.GetUpperBound(1); col++)
                {
                    if (!string.IsNullOrWhiteSpace(values[row, col]))
                        return row + 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Getting a table id (rounding to the next integer) from the field id - ID of item structure table.
        /// There is a possibility of 254 fields per table.
        /// </summary>
        /// <param name="fieldID"></param>
        /// <returns></returns>
        public static int GetTableID(int fieldID)
        {
            // For positive ids this is the ceiling of fieldID / 254: 254 gives 1, 255 gives 2, and
            // 0 gives 0.
            double tableID = Math.Truncate((double)fieldID / 254);
            if (fieldID % 254 > 0)
                tableID++;
            return (int)tableID;
        }

        /// <summary>
        /// Preverja, ali je trenutni uporabnik admin ali normal. Ta metoda je pomembna za security concerns.
        /// </summary>
        /// <returns>Vrne true, ce ni vklopljena zascita gesla ali je trenutni user bil prijavljen v skladu s tem.</returns>
        public static bool CheckUser()
        {
            //0 - admin
            //1 - normal
            //2 - ban

            if (((string[])HttpContext.Current.Application["g_properties"])[14] != "true")
                return true;
            else if (HttpContext.Current.Session["permission"] == null)
                return false;
            else if ((int)HttpContext.Current.Session["permission"] == 0 || (int)HttpContext.Current.Session["permission"] == 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Preverja, ali je trenutni user admin (true vrednost) ali ne. Ta metoda je pomembna za security reasons.
        /// </summary>
        /// <returns>
        /// Vrne true ce je user prijavljen kot admin. Ce ni admin, vrne false.
        /// </returns>
        public static bool IsAdmin()
        {
            // Only permission 0 counts as admin; a missing value returns false, and a stored value
            // that is not an int makes the cast throw.
            if (HttpContext.Current.Session["permission"] == null)
                return false;
            else if ((int)HttpContext.Current.Session["permission"] == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Resets the same globals that ConnectTest sets and empties Application, all but the
        /// background worker, under the lock.
        /// The lock is released even when this fails.
        /// </summary>
        public static bool DisconnectTest()
        {
            // Lock sits inside the try, and the finally releases it whether the reset succeeds or
            // throws.
            try
            {
                HttpContext.Current.Application.Lock();

                Global.g_connected = false;
                Global.g_mdb_name = "";
                DbUtil.SetConnectionString("");
                Global.g_version = 0;
                Global.g_start_counter = 0;
                Global.g_counter = 0;

                Global.g_err_transmit = 0;
                Global.g_err_datac = 0;
                Global.g_err_dataf = 0;
                Global.g_err_datai = 0;
                Global.g_err_test = 0;
                Global.g_err_http = 0;
                Global.g_err_data = 0;
                Global.g_err_io = 0;
                Global.g_err_mal = 0;
                Global.g_err_default = 0;

                // As in ConnectTest, worker is read before Clear and restored after it, so it
                // outlives the disconnect.
                object worker = HttpContext.Current.Application["worker"];
                HttpContext.Current.Application.Clear();
                HttpContext.Current.Application["worker"] = worker;
            }
            catch
            {
                return false;
            }
            finally
            {
                HttpContext.Current.Application.UnLock();
            }

            return true;
        }
    }
}
