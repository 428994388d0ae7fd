/*
 * Connects the add-in to PowerPoint: at startup it stores the Application in PPutils, starts
 * logging, subscribes to the three slide-show events and decides once whether to offer an update.
 * The ribbon markup is read from an embedded resource, and its callbacks open the URL or settings
 * dialog or the update prompt. During a show, the begin event writes the slide's on-screen
 * rectangle and sizes into static PPutils fields, each slide change replaces the overlay held in
 * PPutils.wb, and the end event closes it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NetOffice.OfficeApi;
using PowerPointApi = NetOffice.PowerPointApi;

namespace Conferences
{
    /// <summary>
    /// The class PowerPoint loads. On startup it sets up PPutils and the log, follows the slide
    /// show and checks for an update. Its ribbon (RibbonUI.xml) calls the public methods below by
    /// name.
    /// </summary>
    [ComVisible(true), ProgId("Conferences.Addin")]
    public class Addin : PowerPointApi.Tools.COMAddin
    {
        public Addin()
        {
            this.OnStartupComplete += Addin_OnStartupComplete;
        }

        private void Addin_OnStartupComplete()
        {
            try
            {
                PPutils.powerpointApplication = this.Application;
                Log.InitNLog(Assembly.GetExecutingAssembly(), this.Application.Version);

                this.Application.SlideShowBeginEvent += Application_SlideShowBeginEvent;
                this.Application.SlideShowNextSlideEvent += Application_SlideShowNextSlideEvent;
                this.Application.SlideShowEndEvent += Application_SlideShowEndEvent;

                // An empty or unreadable feed leaves the update button hidden.
                Version latest;
                PPutils.updateAvailable = Version.TryParse(PPutils.GetVersion(), out latest)
                    && latest > Assembly.GetExecutingAssembly().GetName().Version;
            }
            catch (Exception ex)
            {
                // Steps after the one that threw are skipped, so a failure here can leave events
                // unsubscribed or the update flag unset.
                Log.LogErrorAll(ex);
            }
        }

        #region Ribbon

        public override string GetCustomUI(string RibbonID)
        {
            // The resource name is the default namespace plus the file name; if it is not found
            // the stream is null and StreamReader throws ArgumentNullException.
            using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Conferences.RibbonUI.xml")))
                return reader.ReadToEnd();
        }

        public Bitmap LoadImage(string imageName)
        {
            // An unknown name gives null, which the cast passes through; a resource that is not a
            // Bitmap throws InvalidCastException.
            return (Bitmap)Properties.Resources.ResourceManager.GetObject(imageName, Properties.Resources.Culture);
        }

        public void OnInsertSlide(IRibbonControl control)
        {
            // ShowDialog blocks until the form closes, and the using block then disposes it.
            using (frmURL form = new frmURL())
                form.ShowDialog();
        }

        public void OnSettings(IRibbonControl control)
        {
            using (frmSettings form = new frmSettings())
                form.ShowDialog();
        }

        public bool GetUpdateVisible(IRibbonControl control)
        {
            return PPutils.updateAvailable;
        }

        public void OnUpdate(IRibbonControl control)
        {
            try
            {
                string text = PPutils.updateDesc + Environment.NewLine + Environment.NewLine + "Open the download page?";
                // The download page opens only on Yes.
                if (MessageBox.Show(text, "Conferences i/o", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    Process.Start(PPutils.updateURL);
            }
            catch (Exception ex)
            {
                Log.LogErrorAll(ex);
            }
        }

        #endregion

        #region Slide show

        /// <summary>
        /// Works out where the slide shows, for frmBrowser.SetSize. The show window's bounds and
        /// PageSetup are in points; the slide is scaled to fit the window and centred in it.
        /// </summary>
        private void Application_SlideShowBeginEvent(PowerPointApi.SlideShowWindow Wn)
        {
            try
            {
                // The DPI comes from a screen device context; the int casts truncate fractional
                // values.
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    PPutils.Xdpi = (int)graphics.DpiX;
                    PPutils.Ydpi = (int)graphics.DpiY;
                }
                PowerPointApi.PageSetup pageSetup = Wn.Presentation.PageSetup;
                // The smaller ratio makes the slide fit both ways: a 960 by 540 point window with
                // a 720 by 540 slide gives min(1.333, 1.0) = 1.0, so the slide stays 720 wide and
                // sits 120 points from each side.
                PPutils.scallingFactor = Math.Min(Wn.Width / pageSetup.SlideWidth, Wn.Height / pageSetup.SlideHeight);
                float width = pageSetup.SlideWidth * PPutils.scallingFactor;
                float height = pageSetup.SlideHeight * PPutils.scallingFactor;
                PPutils.presRect = new Rectangle((int)(Wn.Left + (Wn.Width - width) / 2), (int)(Wn.Top + (Wn.Height - height) / 2), (int)width, (int)height);

                // 72 points make an inch, so at 96 DPI the factor is 1.333 and a 720 point width
                // becomes 960 pixels.
                PPutils.xFactor = PPutils.Xdpi / 72f;
                PPutils.yFactor = PPutils.Ydpi / 72f;
                PPutils.newX = PPutils.presRect.Left;
                PPutils.newY = PPutils.presRect.Top;
                PPutils.newW = (int)(PPutils.presRect.Width * PPutils.xFactor);
                PPutils.newH = (int)(PPutils.presRect.Height * PPutils.yFactor);
                PPutils.wn = Wn;
            }
            catch (Exception ex)
            {
                Log.LogErrorAll(ex);
            }
        }

        /// <summary>
        /// A new slide closes the overlay and opens one for the slide's code. When frmBrowser's
        /// timer went back to the last slide for a manual trigger, the overlay stays and the
        /// trigger runs.
        /// </summary>
        private void Application_SlideShowNextSlideEvent(PowerPointApi.SlideShowWindow Wn)
        {
            try
            {
                // Both flags are cleared before the script runs, so if RunScriptParam throws, the
                // next slide change still takes the normal path.
                if (PPutils.noAdvance)
                {
                    PPutils.noAdvance = false;
                    if (PPutils.runscript)
                    {
                        PPutils.runscript = false;
                        PPutils.wb.RunScriptParam(String.Empty);
                    }
                    return;
                }
                // The old overlay closes before the current slide's notes are read.
                CloseBrowser();
                PPutils.FindNotes(Wn.View.Slide);
            }
            catch (Exception ex)
            {
                Log.LogErrorAll(ex);
            }
        }

        private void Application_SlideShowEndEvent(PowerPointApi.Presentation Pres)
        {
            CloseBrowser();
        }

        private static void CloseBrowser()
        {
            // The null check and reset make a second call do nothing, for example when the show
            // ends after a slide change has already closed the overlay.
            if (PPutils.wb != null)
            {
                PPutils.wb.Close();
                PPutils.wb = null;
            }
        }

        #endregion
    }
}
