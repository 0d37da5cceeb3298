// Replacement for the plant cloud client libraries (Autodesk.Plant.Projects.Client and
// Autodesk.Plant.Notification.Client): HTTP clients for hubs, hub projects, OSS downloads and jobs.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Http.JsonApi;
using Autodesk.JsonApi.Model;
using Autodesk.JsonApi.Serialization;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Notification.Client;
using Autodesk.Plant.Projects.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace Autodesk.Http
{
    /// <summary>Builds and sends GET requests for routes relative to the options' BaseAddress.</summary>
    internal static class RestRequest
    {
        /// <summary>The caller disposes the client. -1 ms equals Timeout.InfiniteTimeSpan.</summary>
        internal static HttpClient CreateClient(RestClientOptions options)
        {
            HttpClient client = new HttpClient();
            if (options.Timeout != TimeSpan.Zero)
                client.Timeout = options.Timeout;
            return client;
        }

        internal static HttpRequestMessage Get(RestClientOptions options, string route)
        {
            string baseAddress = options.BaseAddress.EndsWith("/") ? options.BaseAddress : options.BaseAddress + "/";
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(baseAddress), route));
            if (options.SignerType == RequestSignerType.Custom)
                options.CustomSigner.Sign(request);
            return request;
        }

        internal static void ThrowIfFailed(HttpRequestMessage request, HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException($"GET {request.RequestUri} failed: {(int)response.StatusCode} {response.ReasonPhrase}");
        }

        /// <summary>Returns the body of a successful response; throws on any other status.</summary>
        internal static async Task<string> GetString(RestClientOptions options, string route, CancellationToken cancellationToken)
        {
            using (HttpClient client = CreateClient(options))
            using (HttpRequestMessage request = Get(options, route))
            using (HttpResponseMessage response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false))
            {
                ThrowIfFailed(request, response);
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }
}

namespace Autodesk.Plant.Projects.Client
{
    public class DownloadFileRequest
    {
        /// <summary>Sent as the x-ads-acm-namespace header.</summary>
        public string AcmNamespace { get; set; }
        /// <summary>Local path that the object is written to.</summary>
        public string FileName { get; set; }
        public string BucketKey { get; set; }
        public string ObjectKey { get; set; }
    }

    public interface IPlantProjectsClient
    {
        Task<JsonApiResponse> GetA360Hubs(CancellationToken cancellationToken);

        /// <summary>Starts a job that lists the hub's projects; the document holds the job id (attribute JobId).</summary>
        Task<JsonApiResponse> GetA360HubProjects(string hubId, CancellationToken cancellationToken);

        /// <summary>Downloads an OSS object to request.FileName; false when the object is missing.</summary>
        Task<bool> DownloadFile(DownloadFileRequest request);
    }

    internal class PlantProjectsClient : IPlantProjectsClient
    {
        private readonly RestClientOptions m_projectOptions;
        private readonly RestClientOptions m_ossOptions;

        internal PlantProjectsClient(RestClientOptions projectOptions, RestClientOptions ossOptions)
        {
            m_projectOptions = projectOptions;
            m_ossOptions = ossOptions;
        }

        public Task<JsonApiResponse> GetA360Hubs(CancellationToken cancellationToken)
        {
            return GetDocument("hubs", cancellationToken);
        }

        public Task<JsonApiResponse> GetA360HubProjects(string hubId, CancellationToken cancellationToken)
        {
            return GetDocument($"hubs/{Uri.EscapeDataString(hubId)}/projects", cancellationToken);
        }

        public async Task<bool> DownloadFile(DownloadFileRequest request)
        {
            string route = $"buckets/{Uri.EscapeDataString(request.BucketKey)}/objects/{Uri.EscapeDataString(request.ObjectKey)}";
            using (HttpClient client = RestRequest.CreateClient(m_ossOptions))
            using (HttpRequestMessage message = RestRequest.Get(m_ossOptions, route))
            {
                if (!string.IsNullOrEmpty(request.AcmNamespace))
                    message.Headers.Add("x-ads-acm-namespace", request.AcmNamespace);
                using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    if (response.StatusCode == HttpStatusCode.NotFound)
                        return false;
                    RestRequest.ThrowIfFailed(message, response);
                    using (Stream body = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (FileStream file = File.Create(request.FileName))
                    {
                        await body.CopyToAsync(file).ConfigureAwait(false);
                    }
                    return true;
                }
            }
        }

        private async Task<JsonApiResponse> GetDocument(string route, CancellationToken cancellationToken)
        {
            string json = await RestRequest.GetString(m_projectOptions, route, cancellationToken).ConfigureAwait(false);
            ApiDocument document = JsonConvert.DeserializeObject<ApiDocument>(json, new DocumentJsonConverter());
            return new JsonApiResponse { Document = document };
        }
    }

    public static class PlantProjectsClientServiceCollectionExtensions
    {
        /// <summary>Registers IPlantProjectsClient for the projects service and OSS.</summary>
        public static IServiceCollection AddPlantProjectsClient(this IServiceCollection services, RestClientOptions projectOptions, RestClientOptions ossOptions)
        {
            return services.AddSingleton<IPlantProjectsClient>(new PlantProjectsClient(projectOptions, ossOptions));
        }
    }
}

namespace Autodesk.Plant.Notification.Client
{
    public interface IPlantNotificationClient
    {
        Task<PlantNotificationJob> GetJob(string jobId);
    }

    internal class PlantNotificationClient : IPlantNotificationClient
    {
        private readonly RestClientOptions m_options;

        internal PlantNotificationClient(RestClientOptions options)
        {
            m_options = options;
        }

        public async Task<PlantNotificationJob> GetJob(string jobId)
        {
            string json = await RestRequest.GetString(m_options, $"jobs/{Uri.EscapeDataString(jobId)}", CancellationToken.None).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<PlantNotificationJob>(json);
        }
    }

    public static class PlantNotificationClientServiceCollectionExtensions
    {
        /// <summary>Registers IPlantNotificationClient for the notification service.</summary>
        public static IServiceCollection AddPlantNotificationClient(this IServiceCollection services, RestClientOptions options)
        {
            return services.AddSingleton<IPlantNotificationClient>(new PlantNotificationClient(options));
        }
    }
}
