/*
 * HttpClientHandler that sets an Authorization header on each outgoing request from
 * AdWebServices.CreateSignature, splitting "Bearer <token>" into scheme and parameter before
 * passing the request on.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace PnIDModeler
{
    public class OAuth1HttpClientHandler : HttpClientHandler
    {
        private static char[] _Space = new char[] { ' ' };

        // override async task and add header manually
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var url = request.RequestUri.ToString();
            string signature = AdWebServices.CreateSignature(url);
            // With a limit of 2, any spaces after the first one stay inside the parameter.
            var tokens = signature.Split(_Space, 2);
            request.Headers.Authorization = new AuthenticationHeaderValue(tokens[0], tokens[1]);

            return base.SendAsync(request, cancellationToken);
        }
    }
}
