/*
 * Base class for service requests. Subclasses implement GetResponseImpl, and callers go through
 * GetResponse, which returns null instead of sending anything once the host application is
 * closing. Static helpers read a web response or a string into an object with Newtonsoft.Json.
 * EnsureSuccess turns a non-success HTTP status into an exception.
 */
using Autodesk.ProcessPower.P360.Data;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;

namespace PnIDModeler.Web
{
    public abstract class P360Request : IDisposable
    {
        public abstract P360Response GetResponseImpl();

        protected P360Request()
        {
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Callers must handle a null result, which means the host is closing, not that the request
        /// failed.
        /// </summary>
        public P360Response GetResponse()
        {
            if (ClientApp.HostApp != null && ClientApp.HostApp.IsAppClosing())
                return null;
            return GetResponseImpl();
        }


        /// <summary>
        /// Throws P360WebResponseException for any status outside the 2xx range and returns
        /// normally otherwise.
        /// </summary>
        internal void EnsureSuccess(HttpResponseMessage message)
        {
            if (!message.IsSuccessStatusCode)
            { 
                throw new P360WebResponseException(message);
            }
        }

        public static T GetObjectFromResponse<T>(WebResponse response)
        {
            using (Stream s = response.GetResponseStream())
            {
                using (var sr = new StreamReader(s))
                {
                    // Trailing whitespace is trimmed before parsing.
                    var content = sr.ReadToEnd().TrimEnd();
                    return GetObjectFromString<T>(content);
                }
            }
        }

        public static T GetObjectFromString<T>(string str)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                Error = (o, arg) =>
                {
                    // Each error is marked handled, so a member that fails to convert is skipped
                    // instead of throwing, and callers can get a partly filled object.
                    arg.ErrorContext.Handled = true;
                }
            };

            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(str, settings);
        }

    }
}
