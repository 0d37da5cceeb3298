// Stand-in for the cloud services (P360 OData and API, derivative thumbnails, plant projects,
// plant notification, OSS): one HttpListener answering from a JSON data file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    /// <summary>One request as the server received it, recorded before the authorization check.</summary>
    public sealed class ReceivedRequest
    {
        public ReceivedRequest(string pathAndQuery, string authorization)
        {
            PathAndQuery = pathAndQuery;
            Authorization = authorization;
        }

        /// <summary>The raw request target, e.g. "/odata/Projects('P1')?$expand=Documents".</summary>
        public string PathAndQuery { get; }

        /// <summary>The Authorization header, or null when there was none.</summary>
        public string Authorization { get; }
    }

    /// <summary>The cloud stand-in server. Start it with <see cref="Start"/>; Dispose stops it.</summary>
    public sealed class CloudServer : IDisposable
    {
        /// <summary>Members that are navigations: left out of an entity unless $expand names them.</summary>
        private static readonly HashSet<string> s_navigations = new HashSet<string>
        {
            "Documents", "DataSets", "Tables", "Rows", "LineGroups", "Lines", "Drawings", "EntityLinks",
            "StartParts", "InlineParts", "EndParts",
        };

        private sealed class Job
        {
            public string Id;
            public string Data;
            public int PollsLeft;
            public bool Failed;
        }

        private sealed class Reply
        {
            public int Status = 200;
            public string ContentType;
            public byte[] Body;
        }

        private sealed class ServiceException : Exception
        {
            public ServiceException(int status, string message) : base(message)
            {
                Status = status;
            }

            public int Status { get; }
        }

        private readonly JObject m_data;
        private readonly HttpListener m_listener = new HttpListener();
        private readonly List<ReceivedRequest> m_requests = new List<ReceivedRequest>();
        private readonly Dictionary<string, Job> m_jobs = new Dictionary<string, Job>();
        private readonly int m_pageSize;
        private readonly string m_prefixPath;
        private Thread m_thread;
        private int m_jobCounter;

        private CloudServer(JObject data, string prefix, int pageSize)
        {
            m_data = data;
            m_pageSize = pageSize;
            Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            m_prefixPath = new Uri(Prefix.Replace("*", "localhost").Replace("+", "localhost")).AbsolutePath;
            foreach (JObject j in Array("Jobs"))
            {
                JToken jobData = j["Data"];
                var job = new Job
                {
                    Id = (string)j["Id"],
                    Data = jobData == null || jobData.Type == JTokenType.String ? (string)jobData : jobData.ToString(Formatting.None),
                    PollsLeft = (int?)j["Polls"] ?? 0,
                    Failed = (bool?)j["Failed"] ?? false,
                };
                m_jobs[job.Id] = job;
            }
        }

        /// <summary>Loads the data file and starts answering on prefix, paging collections at pageSize.</summary>
        public static CloudServer Start(string dataFile, string prefix = "http://127.0.0.1:5360/", int pageSize = 50)
        {
            JObject data;
            using (var reader = new JsonTextReader(File.OpenText(dataFile)) { DateParseHandling = DateParseHandling.None })
                data = JObject.Load(reader);
            var server = new CloudServer(data, prefix, pageSize);
            server.m_listener.Prefixes.Add(server.Prefix);
            server.m_listener.Start();
            server.m_thread = new Thread(server.Listen) { IsBackground = true, Name = "CloudServer" };
            server.m_thread.Start();
            return server;
        }

        public string Prefix { get; }


        /// <summary>The API version the data file declares (1 or 2, default 2).</summary>
        private int ApiVersion => (int?)m_data["ApiVersion"] ?? 2;

        /// <summary>A snapshot of the requests received so far, oldest first.</summary>
        public IReadOnlyList<ReceivedRequest> Requests
        {
            get
            {
                lock (m_requests)
                    return m_requests.ToList();
            }
        }

        public void Dispose()
        {
            try
            {
                m_listener.Stop();
                m_listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            m_thread?.Join(2000);
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string auth = request.Headers["Authorization"];
            lock (m_requests)
                m_requests.Add(new ReceivedRequest(request.RawUrl, auth));
            Reply reply;
            try
            {
                // Only the scheme is checked: any text after "Bearer " passes and the token is
                // never validated, whereas the real services reject a token that is not valid.
                if (auth == null || !auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    context.Response.AddHeader("WWW-Authenticate", "Bearer");
                    throw new ServiceException(401, "A Bearer Authorization header is required");
                }
                reply = Route(request);
            }
            catch (Exception e)
            {
                int status = e is ServiceException ? ((ServiceException)e).Status : e is FormatException ? 400 : 500;
                reply = Error(status, e.Message);
            }
            try
            {
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private Reply Route(HttpListenerRequest request)
        {
            string raw = request.RawUrl;
            int q = raw.IndexOf('?');
            string rawPath = q < 0 ? raw : raw.Substring(0, q);
            string rawQuery = q < 0 ? "" : raw.Substring(q + 1);
            string self = request.Url.GetLeftPart(UriPartial.Authority) + rawPath;
            if (rawPath.StartsWith(m_prefixPath, StringComparison.Ordinal))
                rawPath = rawPath.Substring(m_prefixPath.Length);
            var query = new Dictionary<string, string>();
            foreach (string pair in rawQuery.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                query[name] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            string[] parts = rawPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string service = parts.Length > 0 ? parts[0] : "";
            string method = request.HttpMethod;

            if (service == "odata" && method == "GET")
            {
                string path = Uri.UnescapeDataString(string.Join("/", parts.Skip(1)));
                return OData(path, query, self, rawQuery);
            }
            if (service == "api" && parts.Length == 3 && parts[1] == "CheckOutProjectItems" && method == "POST")
                return CheckOut(Uri.UnescapeDataString(parts[2]));
            // Every thumbnail request gets the same Png.Blank bytes, whatever resource id or size
            // it names; the real derivative service returns a thumbnail of the requested item.
            if (service == "derivativeservice" && parts.Length == 4 && parts[1] == "v2" && parts[2] == "thumbnails" && method == "GET")
                return new Reply { ContentType = "image/png", Body = Png.Blank };
            if (service == "plant-projects" && parts.Length >= 2 && parts[1] == "hubs" && method == "GET")
            {
                if (parts.Length == 2)
                    return Hubs();
                if (parts.Length == 4 && parts[3] == "projects")
                    return HubProjects(Uri.UnescapeDataString(parts[2]));
            }
            if (service == "plant-notification" && parts.Length == 3 && parts[1] == "jobs" && method == "GET")
                return GetJob(Uri.UnescapeDataString(parts[2]));
            if (service == "oss" && parts.Length >= 5 && parts[1] == "buckets" && parts[3] == "objects" && method == "GET")
                return OssObject(Uri.UnescapeDataString(parts[2]), Uri.UnescapeDataString(string.Join("/", parts.Skip(4))));
            throw new ServiceException(404, "No route for " + method + " " + rawPath);
        }

        #region OData

        /// <summary>Walks an OData path from Projects, then filters, orders and pages a collection
        /// or returns the single entity that the last key names.</summary>
        private Reply OData(string path, Dictionary<string, string> query, string self, string rawQuery)
        {
            string odataRoot = new Uri(self).GetLeftPart(UriPartial.Authority) + m_prefixPath + "odata";
            var segments = ParseSegments(path);
            if (segments.Count == 1 && segments[0].Key == "PartIdsOfPnIDLineGroups")
                return PartIds(query);
            if (segments.Count == 0 || segments[0].Key != "Projects")
                throw new ServiceException(404, "Unknown entity set '" + path + "'");

            JObject dataSet = null;
            IList<JObject> collection = Array("Projects").Cast<JObject>().ToList();
            JObject single = null;
            for (int i = 0; i < segments.Count; i++)
            {
                string name = segments[i].Key, key = segments[i].Value;
                if (i > 0)
                {
                    if (single == null || !s_navigations.Contains(name))
                        throw new ServiceException(404, "Segment '" + name + "' cannot be addressed here");
                    collection = Navigate(single, name, dataSet).ToList();
                }
                single = null;
                if (key != null)
                {
                    single = collection.FirstOrDefault(e => IdOf(e) == key);
                    if (single == null)
                        throw new ServiceException(404, name + "('" + key + "') was not found");
                    if (name == "DataSets")
                        dataSet = single;
                }
            }

            string expandText;
            var expand = query.TryGetValue("$expand", out expandText)
                ? expandText.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList()
                : new List<string>();
            string context = odataRoot + "/$metadata#" + path;
            if (single != null)
            {
                JObject entity = Serialize(single, expand, dataSet);
                entity.AddFirst(new JProperty("@odata.context", context + "/$entity"));
                return Json(entity);
            }

            IEnumerable<JObject> items = collection;
            string filterText;
            if (query.TryGetValue("$filter", out filterText) && filterText.Trim().Length > 0)
            {
                var predicate = ODataFilter.Parse(filterText);
                var scope = new FilterScope { Navigate = (e, n) => Navigate(e, n, dataSet) };
                items = items.Where(e =>
                {
                    scope.Entity = e;
                    return predicate(scope);
                });
            }
            string orderText;
            if (query.TryGetValue("$orderby", out orderText) && orderText.Trim().Length > 0)
            {
                // The whole $orderby text is used as one member name, so "Name desc" or "A,B"
                // looks up a member with that literal name; OData's direction keywords and
                // multiple sort keys are not honoured, and the order is always ascending.
                items = items.OrderBy(e => ODataFilter.ValueOf(e[orderText.Trim()]), Comparer<object>.Create(ODataFilter.Compare));
            }
            List<JObject> all = items.ToList();
            int skip = 0;
            string skipText;
            // $skiptoken is read as a plain decimal offset into the filtered list. $top, $skip,
            // $select and $count are never read, unlike an OData service, which applies them.
            if (query.TryGetValue("$skiptoken", out skipText))
                skip = int.Parse(skipText, CultureInfo.InvariantCulture);

            var result = new JObject
            {
                ["@odata.context"] = context,
                ["value"] = new JArray(all.Skip(skip).Take(m_pageSize).Select(e => Serialize(e, expand, dataSet))),
            };
            if (skip + m_pageSize < all.Count)
            {
                var kept = rawQuery.Split('&').Where(p => p.Length > 0 && !p.StartsWith("$skiptoken=") && !p.StartsWith("%24skiptoken="));
                result["@odata.nextLink"] = self + "?" + string.Join("&", kept.Concat(new[] { "$skiptoken=" + (skip + m_pageSize) }));
            }
            return Json(result);
        }

        /// <summary>Splits an unescaped OData path into (name, key) pairs; key is null when the
        /// segment has none. Keys are single-quoted ('' escapes a quote) or bare.</summary>
        private static List<KeyValuePair<string, string>> ParseSegments(string path)
        {
            var list = new List<KeyValuePair<string, string>>();
            int i = 0;
            while (i < path.Length)
            {
                if (path[i] == '/')
                {
                    i++;
                    continue;
                }
                int start = i;
                while (i < path.Length && path[i] != '/' && path[i] != '(')
                    i++;
                string name = path.Substring(start, i - start);
                string key = null;
                if (i < path.Length && path[i] == '(')
                {
                    i++;
                    if (i < path.Length && path[i] == '\'')
                        key = ODataFilter.ReadQuoted(path, ref i);
                    else
                    {
                        start = i;
                        while (i < path.Length && path[i] != ')')
                            i++;
                        key = path.Substring(start, i - start);
                    }
                    if (i >= path.Length || path[i] != ')')
                        throw new ServiceException(400, "')' expected after the key of '" + name + "'");
                    i++;
                }
                list.Add(new KeyValuePair<string, string>(name, key));
            }
            return list;
        }

        /// <summary>Lists an entity's navigation. Drawings given as row ids are looked up in the
        /// data set's PnPDrawings table (an unknown id gives a row holding only its Id).</summary>
        private static IEnumerable<JObject> Navigate(JObject entity, string name, JObject dataSet)
        {
            var items = entity[name] as JArray;
            if (items == null)
                yield break;
            foreach (JToken item in items)
            {
                if (item is JObject)
                    yield return (JObject)item;
                else if (name == "Drawings")
                {
                    string id = (string)item;
                    JObject table = dataSet == null ? null : Navigate(dataSet, "Tables", null).FirstOrDefault(t => IdOf(t) == "PnPDrawings");
                    yield return (table == null ? null : Navigate(table, "Rows", null).FirstOrDefault(r => IdOf(r) == id)) ?? new JObject { ["Id"] = id };
                }
            }
        }

        /// <summary>The flat wire form of an entity: its members less navigations, Id as a string and
        /// DrawingId as an int, plus the expanded navigations as arrays.</summary>
        private static JObject Serialize(JObject entity, IList<string> expand, JObject dataSet)
        {
            var result = new JObject();
            foreach (JProperty p in entity.Properties())
            {
                if (s_navigations.Contains(p.Name) || p.Name == "ProjectItems")
                    continue;
                if (p.Name == "Id" && p.Value.Type != JTokenType.String && p.Value.Type != JTokenType.Null)
                    result[p.Name] = p.Value.ToString();
                else if (p.Name == "DrawingId" && p.Value.Type == JTokenType.String)
                    result[p.Name] = int.Parse((string)p.Value, CultureInfo.InvariantCulture);
                else
                    result[p.Name] = p.Value.DeepClone();
            }
            foreach (string name in expand.Where(s_navigations.Contains))
                result[name] = new JArray(Navigate(entity, name, dataSet).Select(e => Serialize(e, new string[0], dataSet)));
            return result;
        }

        /// <summary>For each line group of a data set: PartIds = the distinct ids of its lines and their
        /// inline parts; EndPartIds = the distinct ids of their start and end parts not already in PartIds.</summary>
        private Reply PartIds(Dictionary<string, string> query)
        {
            JObject project = Find(Array("Projects"), Literal(query, "projectId"), "Project");
            string dataSetId = query.ContainsKey("dataSetId") ? Literal(query, "dataSetId") : "PnID";
            JObject dataSet = Find(Navigate(project, "DataSets", null), dataSetId, "DataSet");
            var result = new JArray();
            foreach (JObject group in Navigate(dataSet, "LineGroups", null))
            {
                var lines = Navigate(group, "Lines", null).ToList();
                var partIds = lines.Concat(lines.SelectMany(l => Navigate(l, "InlineParts", null)))
                    .Select(IdOf).Distinct().ToList();
                var endIds = lines.SelectMany(l => Navigate(l, "StartParts", null).Concat(Navigate(l, "EndParts", null)))
                    .Select(IdOf).Distinct().Except(partIds);
                result.Add(new JObject
                {
                    ["LineGroupId"] = IdOf(group),
                    ["PartIds"] = new JArray(partIds),
                    ["EndPartIds"] = new JArray(endIds),
                });
            }
            return Json(result);
        }

        /// <summary>Reads a function parameter given as a quoted literal ('P1') or bare text.</summary>
        private static string Literal(Dictionary<string, string> query, string name)
        {
            string text;
            if (!query.TryGetValue(name, out text))
                throw new ServiceException(400, "Parameter '" + name + "' is missing");
            if (!text.StartsWith("'"))
                return text;
            int i = 0;
            return ODataFilter.ReadQuoted(text, ref i);
        }

        #endregion

        #region Project items, thumbnails, hubs, jobs, OSS

        /// <summary>The project's items: a zip with a ".projectitemsinfo" JSON entry for API
        /// version 1, else {"Items":[...]}.</summary>
        private Reply CheckOut(string projectId)
        {
            JObject project = Find(Array("Projects"), projectId, "Project");
            var items = project["ProjectItems"] as JArray ?? new JArray();
            if (ApiVersion != 1)
                return Json(new JObject { ["Items"] = items.DeepClone() });
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry(".projectitemsinfo").Open(), new UTF8Encoding(false)))
                writer.Write(items.ToString(Formatting.None));
            return new Reply { ContentType = "application/zip", Body = zip.ToArray() };
        }

        private Reply Hubs()
        {
            var data = new JArray(Array("Hubs").Select(h => Resource("hubs", (string)h["Id"], new JObject
            {
                ["A360HubId"] = h["Id"],
                ["Name"] = h["Name"],
                ["Edition"] = h["Edition"],
            })));
            return JsonApi(new JObject { ["data"] = data });
        }

        /// <summary>Starts a job whose Data is the JSON:API list of the hub's projects. The hub's
        /// JobPolls and JobFailed say how the job will behave.</summary>
        private Reply HubProjects(string hubId)
        {
            JObject hub = Find(Array("Hubs"), hubId, "Hub");
            var projects = new JArray((hub["Projects"] as JArray ?? new JArray()).Select(p => Resource("projects", (string)p["Id"], new JObject
            {
                ["A360ProjectId"] = p["Id"],
                ["Name"] = p["Name"],
                ["ProjectRootFolderUrn"] = p["RootFolderUrn"],
            })));
            Job job;
            lock (m_jobs)
            {
                string id;
                do
                    id = "J" + (++m_jobCounter).ToString(CultureInfo.InvariantCulture);
                while (m_jobs.ContainsKey(id));
                job = new Job
                {
                    Id = id,
                    Data = new JObject { ["data"] = projects }.ToString(Formatting.None),
                    PollsLeft = (int?)hub["JobPolls"] ?? 0,
                    Failed = (bool?)hub["JobFailed"] ?? false,
                };
                m_jobs[id] = job;
            }
            return JsonApi(new JObject { ["data"] = new JArray(Resource("jobs", job.Id, new JObject { ["JobId"] = job.Id })) });
        }

        /// <summary>A failed job stays "Failed"; others answer "Pending" for their remaining polls,
        /// then "Completed" with their Data.</summary>
        private Reply GetJob(string id)
        {
            string status;
            Job job;
            lock (m_jobs)
            {
                if (!m_jobs.TryGetValue(id, out job))
                    throw new ServiceException(404, "Job '" + id + "' was not found");
                if (job.Failed)
                    status = "Failed";
                else if (job.PollsLeft > 0)
                {
                    job.PollsLeft--;
                    status = "Pending";
                }
                else
                    status = "Completed";
            }
            return Json(new JObject { ["Id"] = job.Id, ["Status"] = status, ["Data"] = status == "Completed" ? job.Data : null });
        }

        private Reply OssObject(string bucket, string key)
        {
            JObject item = Array("Objects").Cast<JObject>().FirstOrDefault(o => (string)o["Bucket"] == bucket && (string)o["Key"] == key);
            if (item == null)
                throw new ServiceException(404, "Object '" + key + "' is not in bucket '" + bucket + "'");
            byte[] bytes = item["Base64"] != null
                ? Convert.FromBase64String((string)item["Base64"])
                : new UTF8Encoding(false).GetBytes((string)item["Text"] ?? "");
            return new Reply { ContentType = "application/octet-stream", Body = bytes };
        }

        private static JObject Resource(string type, string id, JObject attributes)
        {
            return new JObject { ["type"] = type, ["id"] = id, ["attributes"] = attributes };
        }

        #endregion

        private IEnumerable<JToken> Array(string name)
        {
            return m_data[name] as JArray ?? new JArray();
        }

        private static JObject Find(IEnumerable<JToken> items, string id, string what)
        {
            var found = items.OfType<JObject>().FirstOrDefault(e => IdOf(e) == id);
            if (found == null)
                throw new ServiceException(404, what + " '" + id + "' was not found");
            return found;
        }

        private static string IdOf(JObject entity)
        {
            JToken id = entity["Id"];
            return id == null || id.Type == JTokenType.Null ? null : id.ToString();
        }

        private static Reply Json(JToken body, string contentType = "application/json; charset=utf-8")
        {
            return new Reply { ContentType = contentType, Body = new UTF8Encoding(false).GetBytes(body.ToString(Formatting.None)) };
        }

        private static Reply JsonApi(JToken body)
        {
            return Json(body, "application/vnd.api+json");
        }

        private static Reply Error(int status, string message)
        {
            Reply reply = Json(new JObject { ["error"] = new JObject { ["code"] = status.ToString(CultureInfo.InvariantCulture), ["message"] = message } });
            reply.Status = status;
            return reply;
        }
    }
}
