/*
 * Static helpers used across the pages: taking the extension or the digits out of a string,
 * listing files for several patterns, appending timestamped blocks to a log file under App_Data,
 * and doubling single quotes before text is placed in SQL literals. WriteStartLog and WriteEndLog
 * build their lines and pass them to WriteLog. WriteEndLog also reads the three dictionaries kept
 * in application state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Web;
using System.Text.RegularExpressions;
using System.Collections;


namespace NetTG
{
    public static class Common
    {
        public static string GetFileType(string pathFilename)
        {
            string ext = "";
            int dot = pathFilename.LastIndexOf( '.' );
            // A dot is required and it must not be the last character, so "a.tar.gz" gives "gz",
            // while "file." and "file" give an empty string.
            if ((dot > -1) && (dot + 1 < pathFilename.Length))
            {
                ext = pathFilename.Substring( dot + 1 );
            }
            return ext;
        }
        public static string ExtractNumbers(string expr)
        {
            // Splits on every non-digit and joins the pieces, so "field12" becomes "12"; input
            // with no digits gives an empty string.
            return string.Join(null, System.Text.RegularExpressions.Regex.Split(expr, @"[^\d]"));
        }
        public static string RemoveChar(string s, string rem)
        {
            return s.Replace(rem, "");
        }
        public static string[] GetFiles(string SourceFolder, string Filter, System.IO.SearchOption searchOption)
        {
            ArrayList alFiles = new ArrayList();
            // Filters are separated by '|', so "*.jpg|*.png" runs two searches; a file that
            // matches both patterns is listed twice.
            string[] MultipleFilters = Filter.Split('|');
            foreach (string FileFilter in MultipleFilters)
                alFiles.AddRange(Directory.GetFiles(SourceFolder, FileFilter, searchOption));
            return (string[])alFiles.ToArray(typeof(string));
        }
        public static void WriteLog(List<string> myList) //выводит строки во внешний файл лога
        {
            string path = "~/App_Data/App_Log.txt";
            // Strips the leading "~/" and resolves the rest against the application's physical
            // root; the file is opened for appending.
            path = Path.Combine(HttpRuntime.AppDomainAppPath, path.Substring(2));
            StreamWriter sw = new StreamWriter(path, true);
            try
            {
                sw.WriteLine("********** {0} **********", DateTime.Now);
                foreach (string str in myList)
                    sw.WriteLine(str);
                sw.WriteLine();
            }
            catch
            {
                // A failed write is only counted in Global.g_err_io and is not rethrown. An
                // exception while opening the file happens before the try block and reaches the
                // caller.
                Global.g_err_io++;
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
        }
        public static void WriteStartLog()
        {
            WriteLog(new List<string> {"Application_Start",
                                   "BackgroundWorker.IsAlive= " + Global.g_worker.ToString()}); 
        }
        public static void WriteEndLog(HttpApplicationState application)
        {
            List<string> list = new List<string>();
            list.Add("Application_End");
            list.Add("Data in queue:");
            string s;
            // Any of the three entries may be missing, and then "unknown" is logged instead of a
            // count; the casts expect exactly the dictionary types written here.
            if (application["g_datac"] == null)
                s = "unknown";
            else
                s = ( (ConcurrentDictionary<int, string[]>)application["g_datac"]).Count.ToString();
            list.Add("Common test data= " + s);
            if (application["g_dataf"] == null)
                s = "unknown";
            else
                s = ((ConcurrentDictionary<int, string[,]>)application["g_dataf"]).Count.ToString();                      
            list.Add("Data fields= " + s);
            if (application["g_zv"] == null)
                s = "unknown";
            else
                s = ((ConcurrentDictionary<int, string[,]>)application["g_zv"]).Count.ToString();
            list.Add("Answers= " + s);
            WriteLog(list);
        }
        public static void QuotedString(ref string s) //удваивает одиночные кавычки
        {
            // For example, it's becomes it''s, which is the form a single-quoted SQL text literal
            // needs.
            s = s.Replace("'", "''");
        }
        public static void QuotedArray(ref string[,] arr) //удваивает одиночные кавычки
        {
            // Walks both dimensions by their actual bounds; a null element throws on Replace.
            for (int i = arr.GetLowerBound(0); i <= arr.GetUpperBound(0); i++)
                for (int j = arr.GetLowerBound(1); j <= arr.GetUpperBound(1); j++)
                    arr[i, j] = arr[i, j].Replace("'", "''");
        }
    }
}
