using System;
using System.Windows.Forms;

namespace Conferences
{
    /// <summary>
    /// The overlay's web browser. NavigateAndWait returns once the page is complete, or after
    /// waitSeconds at the most.
    /// </summary>
    public class browserwrapper : WebBrowser
    {
        const int waitSeconds = 10;

        public void NavigateAndWait(string address)
        {
            Navigate(new Uri(address));
            DateTime until = DateTime.Now.AddSeconds(waitSeconds);
            while (ReadyState != WebBrowserReadyState.Complete && DateTime.Now < until)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
