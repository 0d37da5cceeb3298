/*
 * Holds service configuration for the plugin as a lazily created static instance. Initialize reads
 * one JSON config file, choosing the staging variant when authentication targets the staging
 * server, through two readers: a configuration root bound onto REST options, and a dynamic JSON
 * view read section by section into ApiRoot/Host objects. It exposes API root URLs derived from
 * those sections and builds project and notification clients from the bound options. Initialize
 * must run before any other member; the Instance getter does this.
 */
using Autodesk.Http;
using Autodesk.Http.OAuth.Implementation;
using Autodesk.Plant.Notification.Client;
using Autodesk.Plant.Projects.Client;
using Autodesk.Revit;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace PnIDModeler.Web
{
    public  class ProjectsService
    {
        static ProjectsService s_service = null;
        private RestClientOptions m_ossOptions;
        private RestClientOptions m_projectOptions;
        private RestClientOptions m_notificationOptions;
        private IConfigurationRoot m_config;
        private P360CloudConfig m_p360config;

        /// <summary>
        /// Clearing the static field here means constructing any instance drops the cached one
        /// until Instance or its setter assigns it again.
        /// </summary>
        internal ProjectsService()
        {
            s_service = null;
        }

        internal void Initialize()
        {
            string p360CloudConfigPath = Utils.GetPluginPath("PnPCloudConfig.json");
            if (AdWebServices.AuthenticationServer == Server.StagingServer)
            {
                p360CloudConfigPath = Utils.GetPluginPath("PnPCloudConfig-Staging.json");
            }

            // The file's directory becomes the base path and its file name the JSON source.
            m_config = new ConfigurationBuilder()
                .SetBasePath(System.IO.Path.GetDirectoryName(p360CloudConfigPath))
                .AddJsonFile(System.IO.Path.GetFileName(p360CloudConfigPath)).Build();

            m_p360config = new P360CloudConfig(p360CloudConfigPath);
            // A -1 ms timeout is an infinite timeout. The signer gets the OAuth2 token through the
            // lambda when it signs, rather than capturing one token now.
            m_projectOptions = new RestClientOptions { Timeout = TimeSpan.FromMilliseconds(-1), SignerType = RequestSignerType.Custom, CustomSigner = new DesktopRequestSigner(() => AdWebServicesBase.GetInstance().GetOAuth2AccessToken()) };
            m_notificationOptions = new RestClientOptions { Timeout = TimeSpan.FromMilliseconds(-1), SignerType = RequestSignerType.Custom, CustomSigner = new DesktopRequestSigner(() => AdWebServicesBase.GetInstance().GetOAuth2AccessToken()) };
            m_ossOptions = new RestClientOptions { Timeout = TimeSpan.FromMilliseconds(-1), SignerType = RequestSignerType.Custom, CustomSigner = new DesktopRequestSigner(() => AdWebServicesBase.GetInstance().GetOAuth2AccessToken()) };
            // Binding runs after the defaults are set, so any matching key in a section replaces
            // the timeout or signer settings.
            m_config.GetSection("plant-projects").Bind(m_projectOptions);
            m_config.GetSection("plant-notification").Bind(m_notificationOptions);
            m_config.GetSection("oss").Bind(m_ossOptions);
        }



        public static ProjectsService Instance
        {
            get
            {
                if (s_service == null)
                {
                    s_service = new ProjectsService();
                    s_service.Initialize();
                }

                return s_service;
            }

            // Allows replacing the shared instance, which then skips Initialize.
            set => s_service = value;
        }

        public string P360APIRoot
        {
            get
            {
                // Version 1 reads the nested "p360api:root" key through the configuration root.
                // Version 2 builds the URL from the "p360" section's host.
                if (P360APIVersion == 1)
                    return m_config["p360api:root"];
                var apiRoot = m_p360config.GetSection<ApiRoot>("p360");
                return apiRoot.host.Url;
            }
        }

        public string P360DataAPIRoot
        {
            get
            {
                var apiRoot = m_p360config.GetSection<ApiRoot>("p360data");
                return apiRoot.host.Url;
            }
        }

        public string DerivativesHost
        {
            get
            {
                var apiRoot = m_p360config.GetSection<ApiRoot>("ds");
                return apiRoot.host.Url;
            }
        }

        public int P360APIVersion
        {
            get
            {
                // A null section, or any Version other than 2, gives 1. For example, Version 3
                // returns 1.
                var apiRoot = m_p360config.GetSection<ApiRoot>("p360");
                if (apiRoot == null)
                {
                    return 1;
                }

                if (apiRoot.Version != 2)
                    return 1;
                return apiRoot.Version;
            }
        }

        public IPlantProjectsClient Client
        {
            get
            {
                // Each access builds a new service collection and provider, so every read returns
                // a client from a fresh container.
                ServiceCollection services = new ServiceCollection();
                services.AddPlantProjectsClient(
                    m_projectOptions,
                    m_ossOptions);
                return services.BuildServiceProvider().GetService<IPlantProjectsClient>();
            }
        }

        public IPlantNotificationClient NotificationClient
        {
            get
            {
                ServiceCollection services = new ServiceCollection();
                services.AddPlantNotificationClient(m_notificationOptions);
                return services.BuildServiceProvider().GetService<IPlantNotificationClient>();
            }
        }
    }

    public class Host
    {
        public string scheme;
        public string host;
        public string path;
        public int port;

        public string Url
        {
            get
            {
                string str = string.Empty;
                if (!string.IsNullOrEmpty(scheme)) str += $"{scheme}://";
                if (!string.IsNullOrEmpty(host)) str += $"{host}";
                if (port != 0) str += $":{port}";
                if (!string.IsNullOrEmpty(path)) str += $"/{path}";

                //make sure no / is at the end
                str = str.TrimEnd('/');
                return str;
            }
        }

    }

    public class ApiRoot
    {
        public Host host;
        public int Version;
    }

    public class P360CloudConfig
    {
   
        /// <summary>
        /// Holds the parsed JSON tree, which is indexed by section name in GetSection.
        /// </summary>
        private dynamic m_config;
        public P360CloudConfig(string fileName)
        {
            var content = File.ReadAllText(fileName);
            m_config = JsonConvert.DeserializeObject(content);
        }

        /// <summary>
        /// Converts the named section to T. The dynamic call resolves at run time.
        /// </summary>
        public T GetSection<T>(string name)
        {
            var section=  m_config[name];
            return section.ToObject<T>();
        }

    }
}
