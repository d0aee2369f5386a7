/*
 * Shows a randomly chosen slide from a folder of images in an AdRotator that sits inside an
 * UpdatePanel. Page_Load runs only when the folder exists. Draw_Page then takes the image list
 * from the application cache, or builds it through CreateCache and GetImages, and shows the
 * rotator. AdCreated_Event picks a random FileInfo from the shared images list each time an ad is
 * created. When there are more than five images, a Timer refreshes the panel by async postback.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Collections;
using System.IO.Compression;
using System.Web.UI.HtmlControls;
using System.Web.Security;

namespace NetTG
{
    public class nettg : System.Web.UI.Page
    {
        // The virtual path to the directory that has the slides for AdRotator control
        private string virtualPath = "~/home_images/";
        /// <summary>
        /// Holds the FileInfo slides shared by Draw_Page and AdCreated_Event; it is null when the
        /// folder could not be read.
        /// </summary>
        private ArrayList images;
        protected HtmlGenericControl body;
        protected HtmlForm form1;
        protected HtmlGenericControl div1;
        protected ScriptManager ScriptManager1;
        protected UpdatePanel up1;
        protected AdRotator AdRot1;
        protected Button btn1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Page.ClientIDMode = ClientIDMode.Static;
            body.Attributes["onload"] = "init();";  // call javascript function
            string serverPath = Server.MapPath(virtualPath);
            // When the folder is missing, the rotator and panel keep their declared visibility.
            if (Directory.Exists(serverPath)) Draw_Page();
        }

        private void Draw_Page()
        {
            // Check whether there is anything in the cache
            if (Cache["home_images"] == null) CreateCache();
            else images = (ArrayList)Cache["home_images"];
            // Configure the AdRotator control when there are slides
            if (images != null && images.Count > 0)
            {
                AdRot1.Width = Unit.Percentage(50);
                AdRot1.Style.Add("Height", "auto");
                // The handler is attached only here, so AdCreated_Event always sees at least one
                // image.
                AdRot1.AdCreated +=new AdCreatedEventHandler(AdCreated_Event);
                // With five or fewer slides, no Timer is added and the slide changes only on a
                // full page load.
                if (images.Count > 5) SetTrigger();
                AdRot1.Visible = true;
                up1.Visible = true;
            }
        }

        private void CreateCache()
        {
            // Get all image files in the directory folder
            string serverPath = Server.MapPath(virtualPath);
            // Filters are split on '|' and searched one at a time, and the results are appended in
            // pattern order.
            images = GetImages(serverPath, "*.jpg|*.gif|*.png|*.bmp", SearchOption.TopDirectoryOnly);
            if (images == null) return; // the folder could not be read: no slides, nothing cached
            // remove background file from file list
            for (int i = (images.Count - 1); i >= 0; i--)
            {
                if (((FileInfo)images[i]).Name.StartsWith("background")) images.RemoveAt(i);
            }
            // Store in cache all the image files in the Directory
            if (Directory.Exists(Server.MapPath(virtualPath)))
            {
                // The folder dependency evicts the list as soon as the folder changes; otherwise
                // it expires after seven days.
                Cache.Insert("home_images", images, new System.Web.Caching.CacheDependency(Server.MapPath(virtualPath)), DateTime.Now.AddDays(7), System.Web.Caching.Cache.NoSlidingExpiration);
            }
            else
            {
                // With no folder to watch, the list, possibly empty, lives for one day.
                Cache.Insert("home_images", images,null, DateTime.Now.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration);
            }
        }

        private ArrayList GetImages(string path, string filter, SearchOption searchOption)
        {
            ArrayList filesFound = new ArrayList();
            DirectoryInfo dir = new DirectoryInfo(path);
            // Support multiple filters seperated by |
            try
            {
                string[] imgTypes = filter.Split('|');
                foreach (string searchPattern in imgTypes)
                {
                    // Any failure drops all matches found so far and returns null.
                    FileInfo[] files = dir.GetFiles(searchPattern, searchOption);
                    if (files.Length > 0) filesFound.AddRange(files);
                }
            }
            catch
            {
                return null;
            }
            return filesFound;
        }
        private void SetTrigger()
        {
            // Setting code-behind by adding Timer control
            Timer Timer1 = new Timer();
            Timer1.ID = "Timer1";
            // 5000 ms, so the panel refreshes every five seconds.
            Timer1.Interval = 5000;
            Timer1.Enabled = true;
            // The Timer must be in the control tree for the trigger's ControlID "Timer1" to
            // resolve.
            div1.Controls.Add(Timer1);
            AsyncPostBackTrigger trigger = new AsyncPostBackTrigger();
            trigger.ControlID = "Timer1";
            trigger.EventName = "Tick";
            up1.Triggers.Add(trigger);
        }

        private void AdCreated_Event(object sender, AdCreatedEventArgs e)
        {
            Random rnd = new Random();
            // The upper bound is exclusive: with 3 images, ind is 0, 1 or 2.
            int ind = rnd.Next(0, images.Count); // Select an index randomly
            // AdRotator control will hyperlink to the instruction page
            e.NavigateUrl = "~/instruction.aspx";
            // ImageUrl specifies the path of slide
            e.ImageUrl = virtualPath + (images[ind] as FileInfo).Name;
        }
    }
}
