/*
 * Shows live web content in a borderless, topmost window laid over a running PowerPoint slide
 * show. On Load the form places itself over the placeholder, or at a position precomputed in
 * PPutils, and shows a local loading page or about:blank. When that page completes, SetURL builds
 * the full address from PPutils.baseURL and the slide code, optionally pings first, and then
 * navigates or shows a local error page. When the remote page completes, its get_manual_trigger
 * script sets PPutils.manual, which timer1_Tick uses on the last slide. Key presses and clicks are
 * passed back to the slide show, and the paths that close the form also clear PPutils.wb.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.IO;
using System.Threading;

using NetOffice;
using NetOffice.PowerPointApi;

using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi.Enums;

using System.Reflection;
using System.Net.NetworkInformation;

namespace Conferences
{
    /// <summary>
    ///      Summary description for Browser.
    /// </summary>
    public class frmBrowser : Form
    {
        protected override void DefWndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Answering WM_MOUSEACTIVATE with MA_NOACTIVATE keeps a click on the overlay from
                // taking activation away from the slide-show window.
                case WindowsMessages.WM_MOUSEACTIVATE:
                    m.Result = (IntPtr)WindowsMessages.MA_NOACTIVATE;
                    break;
                default:
                    // Call base class WndProc method
                    base.DefWndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// The presentation is captured when the form is created, so the form stays tied to the
        /// presentation that was active at that moment.
        /// </summary>
        private Presentation presentation = PPutils.powerpointApplication.ActivePresentation;
        private int activeSlideIndex = 0;

        /// <summary>
        /// This flag alternates: a key press that moves the show sets it, and the next press only
        /// clears it. As a result, every second key event is ignored.
        /// </summary>
        bool skipNextKeyDown = false;

        const string errorFileName = "connection-error.html";
        const string loadingFileName = "loading.html";

        Rectangle placeholderRect;
        /// <summary>
        /// Holds the slide code from the constructor; SetURL appends it, trimmed, to
        /// PPutils.baseURL.
        /// </summary>
        String pURL;
        /// <summary>
        /// Holds the value returned by the page's get_manual_trigger script. RunScriptParam falls
        /// back to this name when it is called with an empty one.
        /// </summary>
        String functionName;
        private System.Windows.Forms.Timer timer1;
        private browserwrapper browserwrapper1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// placeholder is in slide points; Rectangle.Empty makes SetSize use the precomputed
        /// PPutils position instead. slideCode is the short code that SetURL appends to the base
        /// address.
        /// </summary>
        public frmBrowser(Rectangle placeholder, String slideCode)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            //
            placeholderRect = placeholder;
            pURL = slideCode;

            // InitializeComponent already sets this. With it set, script errors raised by the page
            // are not shown as dialogs.
            browserwrapper1.ScriptErrorsSuppressed = true;

            this.KeyPreview = true;
        }

        #region Form_Events

        private void frmBrowser_Load(object sender, System.EventArgs e)
        {
            try
            {
                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("frmBrowser_Load - start");

                activeSlideIndex = presentation.SlideShowWindow.View.Slide.SlideIndex;
                // timer1 is enabled only when the overlay opens on the last slide. For example,
                // with 12 slides it starts only on slide 12, where timer1_Tick must handle the
                // show ending or going black.
                if (presentation.Slides.Count == presentation.SlideShowWindow.View.Slide.SlideIndex)
                {
                    timer1.Enabled = true;
                }
                // SetSize reads the zoom of the slide-show window, so that window must exist when
                // Load runs.
                SetSize();
                //
                if (Properties.Settings.Default.useLoading)
                {
                    // Both branches end in a DocumentCompleted event for a file URI or
                    // about:blank, and that event calls SetURL. The loading page is only an
                    // interim view.
                    string addinFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    this.browserwrapper1.Url = new System.Uri($"file:///{addinFolder}/{loadingFileName}");
                } else
                {
                    this.browserwrapper1.Navigate("about:blank");
                }

                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("frmBrowser_Load - stop");
            }
            catch (Exception ex)
            {
                Log.LogErrorAll(ex);
            }
        }
        /// <summary>
        /// Each time the overlay is activated, focus is handed back to the slide-show window so
        /// that PowerPoint keeps the input. If no presentation or no slide show remains, the form
        /// closes and PPutils.wb is cleared.
        /// </summary>
        private void frmBrowser_Activated(object sender, System.EventArgs e)
        {
            try
            {
                if (PPutils.powerpointApplication.Presentations.Count == 0)
                {
                    this.Close();
                    PPutils.wb = null;
                }
                else
                {
                    if (PPutils.powerpointApplication.SlideShowWindows.Count > 0 && presentation.SlideShowWindow != null)
                    {
                        if(presentation.SlideShowWindow.Active != MsoTriState.msoTrue)
                            presentation.SlideShowWindow.Activate();

                    }
                    else
                    {
                        this.Close();
                        PPutils.wb = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while checking the slide show also closes the form. The failure is
                // logged only in debug mode.
                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal(ex);
                this.Close();
                PPutils.wb = null;
            }
        }
        private void frmBrowser_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (Properties.Settings.Default.useDebug)
                Log.LogErrorLocal("frmBrowser_FormClosing - start");

            // This gives the page a chance to disconnect before the browser is stopped.
            // RunScriptParam swallows any failure, so closing continues even if the script is
            // missing.
            RunScriptParam("try_manual_poll_disconnect");

            this.browserwrapper1.Stop();

            if (Properties.Settings.Default.useDebug)
                Log.LogErrorLocal("frmBrowser_FormClosing - stop");
        }

        private void frmBrowser_MouseClick(object sender, MouseEventArgs e)
        {
            presentation.SlideShowWindow.View.Next();
            // skipSecondEvent is reset after moving, just as the key handler does.
            PPutils.skipSecondEvent = false;
        }
        #endregion

        #region WebBrowser_Events

        private void browserwrapper1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Escape ends the show. Backspace, PageUp, Left, Up and P go back a slide with
            // PPutils.goToPreviousSlide set, and any other key advances. Because of
            // skipNextKeyDown, two Left events move back only once.
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    presentation.SlideShowWindow.View.Exit();
                    break;

                case Keys.Back:
                case Keys.PageUp:
                case Keys.Left:
                case Keys.Up:
                case Keys.P:
                    if (skipNextKeyDown)
                    {
                        skipNextKeyDown = false;
                    }
                    else
                    {
                        skipNextKeyDown = true;
                        PPutils.goToPreviousSlide = true;
                        presentation.SlideShowWindow.View.Previous();
                        PPutils.skipSecondEvent = false;
                    }
                    break;

                default:
                    if (skipNextKeyDown)
                    {
                        skipNextKeyDown = false;
                    }
                    else
                    {
                        skipNextKeyDown = true;
                        presentation.SlideShowWindow.View.Next();
                        PPutils.skipSecondEvent = false;
                    }
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Slide coordinates are in points, 72 per inch, so each value is multiplied by dpi/72 to
        /// convert it to pixels. It is then scaled by the slide-show zoom and
        /// PPutils.scallingFactor and offset by PPutils.presRect. For example, at 96 dpi, zoom 100,
        /// a scaling factor of 1 and presRect.Left 0, a placeholder at Left 72 pt gives 72 * 96 /
        /// 72 = 96 pixels.
        /// </summary>
        private void SetSize()
        {
            if (placeholderRect == Rectangle.Empty)
            {
                // An empty rectangle means the precomputed PPutils position is used. Only Left and
                // Top are scaled, by xFactor and yFactor, and Width and Height are taken as they
                // are.
                Left = (int)(PPutils.newX * PPutils.xFactor);
                Top = (int)(PPutils.newY * PPutils.yFactor);
                Width = PPutils.newW;
                Height = PPutils.newH;
            }
            else
            {
                // Zoom is a percentage, so a zoom of 100 gives a factor of 1.0, and 50 gives 0.5.
                double factor = (double)presentation.SlideShowWindow.View.Zoom / 100;

                Left = (int)(PPutils.presRect.Left * PPutils.Xdpi / 72 + factor * placeholderRect.Left * PPutils.Xdpi / 72.0 * PPutils.scallingFactor);
                Top = (int)(PPutils.presRect.Top * PPutils.Ydpi / 72 + factor * placeholderRect.Top * PPutils.Ydpi / 72.0 * PPutils.scallingFactor);
                Width = (int)(factor * placeholderRect.Width * PPutils.Xdpi / 72.0 * PPutils.scallingFactor);
                Height = (int)(factor * placeholderRect.Height * PPutils.Ydpi / 72.0 * PPutils.scallingFactor);
            }
        }

        private void browserwrapper1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // The error page is also a file URI, so when it completes, SetURL runs once more and
            // pings again. If that ping fails, the check in SetURL leaves the error page in place.
            if (e.Url.IsFile || e.Url.AbsoluteUri == "about:blank")
            {
                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("browserwrapper1_DocumentCompleted - start: loading.html");
                SetURL(pURL);
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("browserwrapper1_DocumentCompleted - stop: loading.html");
            }
            else
            {
                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("browserwrapper1_DocumentCompleted - start: " + e.Url.AbsoluteUri);

                // The result sets PPutils.manual. An empty result, which is also what a missing or
                // failing script returns, or "false" in any letter case, means automatic. Any
                // other value means manual.
                functionName = RunScriptParam("get_manual_trigger");

                if (String.IsNullOrEmpty(functionName) || functionName.ToLower() == "false")
                {
                    PPutils.manual = false;
                }
                else
                {
                    PPutils.manual = true;
                }

                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("browserwrapper1_DocumentCompleted - stop: " + e.Url.AbsoluteUri);
            }
        }

        private void browserwrapper1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (Properties.Settings.Default.useDebug)
                Log.LogErrorLocal("browserwrapper1_Navigated - " + e.Url.AbsoluteUri);
        }
        private void browserwrapper1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (Properties.Settings.Default.useDebug)
                Log.LogErrorLocal("browserwrapper1_Navigated - " + e.Url.AbsoluteUri);
        }

        /// <summary>
        /// Calls a page script by name with no arguments and returns its result as text. An empty
        /// name falls back to functionName. The method returns an empty string when there is no
        /// name, when the script returns null, or when anything throws.
        /// </summary>
        public String RunScriptParam(string scriptName)
        {
            try
            {
                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("RunScriptParam - start; scriptName: " + scriptName);

                if (String.IsNullOrEmpty(scriptName)) 
                    scriptName = functionName;
                if (String.IsNullOrEmpty(scriptName)) 
                    return String.Empty;

                object obj = this.browserwrapper1.Document.InvokeScript(scriptName);

                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("RunScriptParam - stop; scriptName: " + scriptName);

                if (obj != null)
                    return obj.ToString();
                else
                    return String.Empty;

            }
            catch (Exception ex)
            {
                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("RunScriptParam - Exception - " + ex.Message);
                return String.Empty;
            }
        }

        public void ShowBrowserVersion()
        {
            MessageBox.Show(browserwrapper1.Version.ToString());
        }

        /// <summary>
        /// Builds the address as baseURL, then the trimmed code, then a query string. For example,
        /// the code "abc" gives {baseURL}abc?platform=windows&amp;version={add-in
        /// version}&amp;ie_version={browser version}.
        /// </summary>
        private void SetURL(string url)
        {
            try
            {
                string strNavigateTo = String.Format("{0}{1}", PPutils.baseURL, url.Trim());

                strNavigateTo = String.Format("{0}?{1}&{2}&{3}",
                    strNavigateTo, "platform=windows",
                    "version=" + Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    "ie_version=" + browserwrapper1.Version.ToString()
                    );

                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("SetURL - start; url: " + strNavigateTo);

                if (Properties.Settings.Default.usePing)
                {
                    if (this.CheckSite(strNavigateTo))
                    {
                        this.Navigate(strNavigateTo);
                    }
                    else
                    {
                        string addinFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        // Url is reassigned only when the error page is not already shown, so a
                        // failed retry does not reload it.
                        if (this.browserwrapper1.Url != new System.Uri($"file:///{addinFolder}/{errorFileName}")) this.browserwrapper1.Url = new System.Uri($"file:///{addinFolder}/{errorFileName}");
                    }
                }
                else
                {
                    this.Navigate(strNavigateTo);
                }

                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("SetURL - stop; url: " + url);
            }
            catch (Exception ex)
            {
                Log.LogErrorAll(ex);
            }

            // This line runs on every path, even after an exception above, so the browser control
            // is left disabled once an address has been tried.
            this.browserwrapper1.Enabled = false;
        }

        //ping-проверка соединения с интернетом
        bool CheckSite(string address)
        {
            try
            {
                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("CheckSite - start; address: " + address);

                // Sends one echo request with a 32-byte zero-filled buffer and a 2000 ms timeout.
                // Only IPStatus.Success counts as reachable, and any exception, for example a host
                // name that does not resolve, returns false.
                Ping ping = new Ping();
                String hostNameOrAddress = "slides.example";
                byte[] buffer = new Byte[32];
                int timeout = 2000;
                PingOptions pingOptions = new PingOptions();
                PingReply reply;
                using (ping)
                    reply = ping.Send(hostNameOrAddress, timeout, buffer, pingOptions);

                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("CheckSite - stop; address: " + address);

                if (reply.Status == IPStatus.Success)
                    return true;
                else
                    return false;
                
            }
            catch (Exception ex)
            {
                Log.LogErrorLocal("CheckSite - error Exception - " + ex.Message);
                return false;
            }
        }

        void Navigate(String address)
        {
            if (Properties.Settings.Default.useDebug)
                Log.LogErrorLocal("Navigate - start; address: " + address);

            // Empty addresses and about:blank are ignored. Only UriFormatException is caught here,
            // so any other failure from NavigateAndWait reaches SetURL, which reports it through
            // LogErrorAll.
            if (String.IsNullOrEmpty(address)) return;
            if (address.Equals("about:blank")) return;
            try
            {
                browserwrapper1.NavigateAndWait(address);

                if (Properties.Settings.Default.useDebug)
                    Log.LogErrorLocal("Navigate - stop; address: " + address);
            }
            catch (UriFormatException ex)
            {
                Log.LogErrorLocal("Navigate - error UriFormatException - " + ex.Message);
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                // This runs only while the overlay opened on the last slide. When the show turns
                // black or ends in manual mode, manual is cleared, noAdvance and runscript are
                // set, and the show returns to the last slide. Otherwise the overlay closes.
                if (presentation.SlideShowWindow.View.State == PpSlideShowState.ppSlideShowBlackScreen || presentation.SlideShowWindow.View.State == PpSlideShowState.ppSlideShowDone)
                {
                    if (Properties.Settings.Default.useDebug)
                        Log.LogErrorLocal("timer1_Tick - start");

                    if (PPutils.manual)
                    {
                        PPutils.manual = false;
                        PPutils.noAdvance = true; // cause of double fired SlideEnd from PPoint
                        PPutils.runscript = true;
                        // Slides.Count is the index of the last slide.
                        presentation.SlideShowWindow.View.GotoSlide(presentation.Slides.Count);
                    }
                    else
                    {
                        Close();
                        PPutils.wb = null;
                    }
                    
                    if (Properties.Settings.Default.useDebug)
                        Log.LogErrorLocal("timer1_Tick - stop");

                }
            }
            catch (Exception ex)
            {
                // Polling stops after the first failure, so the same error is not reported on
                // every tick.
                timer1.Enabled = false;
                Log.LogErrorAll(ex);
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((components != null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.browserwrapper1 = new browserwrapper();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // browserwrapper1
            // 
            this.browserwrapper1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browserwrapper1.Location = new System.Drawing.Point(0, 0);
            this.browserwrapper1.MinimumSize = new System.Drawing.Size(20, 20);
            this.browserwrapper1.Name = "browserwrapper1";
            this.browserwrapper1.ScriptErrorsSuppressed = true;
            this.browserwrapper1.ScrollBarsEnabled = false;
            this.browserwrapper1.Size = new System.Drawing.Size(374, 174);
            this.browserwrapper1.TabIndex = 1;
            this.browserwrapper1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.browserwrapper1_DocumentCompleted);
            this.browserwrapper1.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.browserwrapper1_Navigated);
            this.browserwrapper1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.browserwrapper1_Navigating);
            this.browserwrapper1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.browserwrapper1_PreviewKeyDown);
            // 
            // frmBrowser
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(374, 174);
            this.ControlBox = false;
            this.Controls.Add(this.browserwrapper1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmBrowser";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.Activated += new System.EventHandler(this.frmBrowser_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmBrowser_FormClosing);
            this.Load += new System.EventHandler(this.frmBrowser_Load);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.frmBrowser_MouseClick);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
