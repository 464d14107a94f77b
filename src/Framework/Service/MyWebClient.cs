/*
 * WebClient whose every request times out after 3000 milliseconds.
 */
using System;
using System.Net;

namespace Framework.Service
{
    class MyWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            w.Timeout = 3000;
            return w;
        }
    }
}
