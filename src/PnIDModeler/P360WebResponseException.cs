/*
 * Exception that carries an HttpResponseMessage, which can be replaced after construction, and
 * supplies no message text of its own.
 */
using System.Net.Http;
using System;

namespace PnIDModeler
{
    public class P360WebResponseException : Exception
    {
        public P360WebResponseException(HttpResponseMessage message)
        {
            Response = message;
        }
        public HttpResponseMessage Response { get; set; }
    }
}
