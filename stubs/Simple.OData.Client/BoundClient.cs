// Replacement for the Simple.OData.Client library: the fluent typed request builder that makes the
// resource path and query options and reads the answer into T.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    /// <summary>
    /// A request on a resource path whose result entities are of type T. Each call returns this
    /// builder or a new one for the next type; nothing is sent until a Find method runs.
    /// </summary>
    public class BoundClient<T>
    {
        private readonly ODataClient m_client;
        private readonly List<string> m_segments;
        private string m_filter;
        private readonly List<string> m_expand = new List<string>();
        private string m_orderBy;
        private string m_propertiesMember;

        internal BoundClient(ODataClient client, string collectionName)
        {
            m_client = client;
            m_segments = new List<string> { collectionName };
        }

        private BoundClient(ODataClient client, List<string> segments)
        {
            m_client = client;
            m_segments = segments;
        }

        /// <summary>Addresses one entity of the current collection: Name('key').</summary>
        public BoundClient<T> Key(object key)
        {
            string text = Convert.ToString(key, System.Globalization.CultureInfo.InvariantCulture);
            int last = m_segments.Count - 1;
            m_segments[last] = string.Format("{0}('{1}')", m_segments[last], Uri.EscapeDataString(text.Replace("'", "''")));
            return this;
        }

        /// <summary>Follows a collection navigation property, e.g. p =&gt; p.DataSets.</summary>
        public BoundClient<U> NavigateTo<U>(Expression<Func<T, IEnumerable<U>>> member)
        {
            return NavigateTo<U>(ODataExpression.MemberPath(member.Body, member.Parameters[0]));
        }

        /// <summary>Follows the navigation property called <paramref name="name"/>.</summary>
        public BoundClient<U> NavigateTo<U>(string name)
        {
            return new BoundClient<U>(m_client, new List<string>(m_segments) { name });
        }

        /// <summary>Reads the same resource as the derived type U; adds no URL segment.</summary>
        public BoundClient<U> As<U>()
        {
            return new BoundClient<U>(m_client, new List<string>(m_segments));
        }

        /// <summary>Sets $filter from a predicate; captured values are evaluated now.</summary>
        public BoundClient<T> Filter(Expression<Func<T, bool>> filter)
        {
            m_filter = ODataExpression.ToFilter(filter);
            return this;
        }

        /// <summary>Adds a navigation property to $expand; calls accumulate.</summary>
        public BoundClient<T> Expand(Expression<Func<T, object>> member)
        {
            m_expand.Add(ODataExpression.MemberPath(member.Body, member.Parameters[0]));
            return this;
        }

        /// <summary>Sets $orderby, e.g. "ParamOnLine".</summary>
        public BoundClient<T> OrderBy(string orderBy)
        {
            m_orderBy = orderBy;
            return this;
        }

        /// <summary>
        /// Names the dictionary property that receives every JSON member that T does not declare
        /// (open properties).
        /// </summary>
        public BoundClient<T> WithProperties(Expression<Func<T, IDictionary<string, object>>> properties)
        {
            m_propertiesMember = ODataExpression.MemberPath(properties.Body, properties.Parameters[0]);
            return this;
        }

        /// <summary>Reads the one entity that the path's last key names.</summary>
        public async Task<T> FindEntryAsync()
        {
            JToken json = await m_client.GetJsonAsync(BuildUri()).ConfigureAwait(false);
            return (T)EntityReader.ReadObject((JObject)json, typeof(T), m_propertiesMember);
        }

        public Task<IEnumerable<T>> FindEntriesAsync()
        {
            return FindEntriesAsync(null, null);
        }

        /// <summary>Reads the first page; <paramref name="annotations"/> gets its next page link.</summary>
        public Task<IEnumerable<T>> FindEntriesAsync(ODataFeedAnnotations annotations)
        {
            return FindEntriesAsync(null, annotations);
        }

        /// <summary>
        /// Reads the page at <paramref name="nextPageLink"/> as given by the service (or the first
        /// page when it is null) and stores the page's next link in <paramref name="annotations"/>.
        /// </summary>
        public async Task<IEnumerable<T>> FindEntriesAsync(Uri nextPageLink, ODataFeedAnnotations annotations)
        {
            JToken json = await m_client.GetJsonAsync(nextPageLink ?? BuildUri()).ConfigureAwait(false);
            var obj = json as JObject;
            if (annotations != null)
            {
                string next = obj?.Value<string>("@odata.nextLink");
                annotations.NextPageLink = next == null ? null : new Uri(next);
            }
            var result = new List<T>();
            if (obj?["value"] is JArray array)
            {
                foreach (JObject item in array.OfType<JObject>())
                    result.Add((T)EntityReader.ReadObject(item, typeof(T), m_propertiesMember));
            }
            return result;
        }

        /// <summary>The request URI: base uri, '/', the path, then the query options.</summary>
        internal Uri BuildUri()
        {
            string root = m_client.Settings.BaseUri ?? "";
            string uri = root.TrimEnd('/') + "/" + string.Join("/", m_segments);
            var query = new List<string>();
            if (m_filter != null)
                query.Add("$filter=" + Uri.EscapeDataString(m_filter));
            if (m_expand.Count > 0)
                query.Add("$expand=" + Uri.EscapeDataString(string.Join(",", m_expand)));
            if (m_orderBy != null)
                query.Add("$orderby=" + Uri.EscapeDataString(m_orderBy));
            if (query.Count > 0)
                uri += "?" + string.Join("&", query);
            return new Uri(uri);
        }
    }
}
