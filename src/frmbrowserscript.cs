/*
 * Shows a borderless, topmost window that does not take activation and hosts a web browser on a
 * poll page for a slide code. On load, and again on every activation, it shows a local loading
 * page, then builds the poll URL and either navigates there or shows a local error page if the
 * optional ping check fails. Callers read values from the page through RunScriptParam.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using NetOffice.PowerPointApi;
using Conferences.Properties;
using PowerPointApi = NetOffice.PowerPointApi;

namespace Conferences
{
  public class frmBrowserScript : Form
  {
    private const string errorFileName = "connection-error.html";
    private const string loadingFileName = "loading.html";
    private string pURL;
    private WebBrowser webBrowser1;
    private PowerPointApi.Presentation presentation = PPutils.powerpointApplication.ActivePresentation;
    private int activeSlideIndex = 0;
    private IContainer components = null;
    protected override void DefWndProc(ref Message m)
    {
      switch (m.Msg)
      {
        // Answering MA_NOACTIVATE means a mouse click on the window does not activate it.
        case WindowsMessages.WM_MOUSEACTIVATE:
          m.Result = (IntPtr)WindowsMessages.MA_NOACTIVATE;
          return;
      }
      base.DefWndProc(ref m);
    }
    public frmBrowserScript(string slideCode)
    {
      InitializeComponent();
      pURL = slideCode;
      webBrowser1.ScriptErrorsSuppressed = true;
    }

    /// <summary>
    /// Wired to both Load and Activated, so each activation reloads the loading page and navigates
    /// again.
    /// </summary>
    private void frmBrowserScript_Load(object sender, EventArgs e)
    {
      string addinFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      webBrowser1.Url = new Uri(String.Format("file:///{0}/{1}", addinFolder, loadingFileName));
      SetURL(pURL);
    }

    private void frmBrowserScript_FormClosing(object sender, FormClosingEventArgs e)
    {
      webBrowser1.Stop();
    }

    public string RunScriptParam(string scriptName)
    {
      try
      {
        // Any failure, such as no document or a null script result, yields an empty string.
        return webBrowser1.Document.InvokeScript(scriptName).ToString();
      }
      catch (Exception)
      {
        return string.Empty;
      }
    }

    private void SetURL(string url)
    {
      // The slide code is trimmed, so " abc " becomes "abc", followed by the platform and assembly
      // version query parameters.
      string path = String.Format("{0}{1}", "https://polls.example/", url.Trim());
      path = String.Format("{0}?{1}&{2}", path, "platform=windows", "version=" + Assembly.GetExecutingAssembly().GetName().Version.ToString());
      // The manual flag adds a bare "manual_poll_trigger" parameter.
      if(PPutils.manual)
        path = String.Format("{0}&{1}", path, "manual_poll_trigger");
      if (Settings.Default.usePing)
      {
        if (CheckSite(path))
        {
          Navigate(path);
        }
        else
        {
          string addinFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
          webBrowser1.Url = new Uri(String.Format("file:///{0}/{1}", addinFolder, errorFileName));
        }

      }
      else
      {
        Navigate(path);
      }
      // Runs on every path, so the page never accepts user input.
      webBrowser1.Enabled = false;
    }

    /// <summary>
    /// Pings the fixed poll host with a 32-byte buffer and a 2-second timeout. An exception or any
    /// non-success status counts as unreachable.
    /// </summary>
    private Boolean CheckSite(string address)
    {
      try
      {
        Ping pinger = new Ping();
        String hostname = "polls.example";
        byte[] buffer = new byte[32];
        int timeout = 2000;
        PingOptions pingoption = new PingOptions();
        PingReply reply;
        using (pinger)
          reply = pinger.Send(hostname, timeout, buffer, pingoption);
        return (reply.Status == IPStatus.Success);
      }
      catch(Exception)
      {
        return false;
      }
    }

    private void Navigate(String address)
    {
      // Empty addresses, about:blank and malformed URIs are silently ignored.
      if (String.IsNullOrEmpty(address)) return;
      if (address.Equals("about:blank")) return;
      try
      {
        webBrowser1.Navigate(new Uri(address));
      }
      catch (System.UriFormatException)
      {
        return;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.webBrowser1 = new WebBrowser();
      this.SuspendLayout();
      this.webBrowser1.Dock = DockStyle.Fill;
      this.webBrowser1.Location = new Point(0, 0);
      this.webBrowser1.Margin = new Padding(4);
      this.webBrowser1.MinimumSize = new Size(20, 20);
      this.webBrowser1.Name = "webBrowser1";
      this.webBrowser1.ScriptErrorsSuppressed = true;
      this.webBrowser1.ScrollBarsEnabled = false;
      this.webBrowser1.Size = new Size(374, 174);
      this.webBrowser1.TabIndex = 0;
      this.AutoScaleMode = AutoScaleMode.None;
      this.BackColor = SystemColors.Control;
      this.ClientSize = new Size(374, 174);
      this.ControlBox = false;
      this.Controls.Add(this.webBrowser1);
      this.FormBorderStyle = FormBorderStyle.None;
      this.Margin = new Padding(4);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmBrowserScript";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.Manual;
      this.TopMost = true;
      this.Activated += new EventHandler(this.frmBrowserScript_Load);
      this.FormClosing += new FormClosingEventHandler(this.frmBrowserScript_FormClosing);
      this.Load += new EventHandler(this.frmBrowserScript_Load);
      this.ResumeLayout(false);
    }
  }
}
