/*
 * Small services: null-safe integer reading, background work items and a web client with a
 * timeout for fetching remote files.
 */
using System;
using System.Net;
using System.Threading;

namespace NorteNor.Modules.xBlog
{
    public static class Utilities
    {
        /// <summary>
        /// 0 for null, DBNull or text that is not an integer.
        /// </summary>
        public static int NullToInteger(object Value)
        {
            int result;
            return Value != null && Value != DBNull.Value && int.TryParse(Convert.ToString(Value), out result) ? result : 0;
        }
    }

    public static class ManagedThreadPool
    {
        /// <summary>
        /// Run the callback on a pool thread; an exception in it is logged, not thrown.
        /// </summary>
        public static void QueueUserWorkItem(WaitCallback Callback, object State)
        {
            ThreadPool.QueueUserWorkItem(s =>
            {
                try { Callback(s); }
                catch (Exception exc) { DotNetNuke.Services.Exceptions.Exceptions.LogException(exc); }
            }, State);
        }
    }

    public class WebClientX : WebClient
    {
        public int Timeout { get; set; } = 30000;

        public bool AllowAutoRedirect { get; set; } = true;

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = Timeout;
            var http = request as HttpWebRequest;
            if (http != null)
            {
                http.UserAgent = "Mozilla/5.0 (compatible; xBlog)";
                http.AllowAutoRedirect = AllowAutoRedirect;
            }
            return request;
        }
    }
}
