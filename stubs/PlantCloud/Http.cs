// Replacement for the cloud REST client library (Autodesk.Http): client options, request signing
// and the JSON:API response wrapper that the plant clients hand back.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Autodesk.JsonApi.Model;

namespace Autodesk.Http
{
    public enum RequestSignerType
    {
        None,
        Custom
    }

    /// <summary>Signs an outgoing request, e.g. by adding an Authorization header.</summary>
    public interface IRequestSigner
    {
        void Sign(HttpRequestMessage request);
    }

    /// <summary>
    /// Settings of one REST client. Plain settable properties, so a configuration section can be
    /// bound onto them.
    /// </summary>
    public class RestClientOptions
    {
        /// <summary>Request timeout; -1 ms means no timeout, zero keeps the HttpClient default.</summary>
        public TimeSpan Timeout { get; set; }
        public RequestSignerType SignerType { get; set; }
        /// <summary>Signer used when SignerType is Custom.</summary>
        public IRequestSigner CustomSigner { get; set; }
        /// <summary>Absolute url that the client's routes are relative to.</summary>
        public string BaseAddress { get; set; }
    }
}

namespace Autodesk.Http.OAuth.Implementation
{
    /// <summary>Adds "Authorization: Bearer &lt;token&gt;", reading the token at each request.</summary>
    public class DesktopRequestSigner : IRequestSigner
    {
        private readonly Func<string> m_tokenProvider;

        public DesktopRequestSigner(Func<string> tokenProvider)
        {
            m_tokenProvider = tokenProvider;
        }

        public void Sign(HttpRequestMessage request)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", m_tokenProvider());
        }
    }
}

namespace Autodesk.Http.JsonApi
{
    public class JsonApiResponse
    {
        public ApiDocument Document { get; set; }
    }
}
