using System;
using System.Net;

namespace Conferences
{
    /// <summary>
    /// A WebClient whose requests give up after timeoutMilliseconds.
    /// </summary>
    class WebClientWithTimeout : WebClient
    {
        const int timeoutMilliseconds = 10000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = timeoutMilliseconds;
            return request;
        }
    }
}
