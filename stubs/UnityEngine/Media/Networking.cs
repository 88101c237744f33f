// Stand-in for Unity's UnityWebRequest (UnityEngine.Networking): real, synchronous HTTP; UNITY_WEB_BASE redirects every request.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly string method;
        private readonly string url;
        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private byte[] body;

        private UnityWebRequest(string method, string url, bool download)
        {
            this.method = method;
            this.url = url;
            downloadHandler = download ? new DownloadHandler() : null;
        }

        public DownloadHandler downloadHandler { get; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest("GET", uri, true);

        public static UnityWebRequest Head(string uri) => new UnityWebRequest("HEAD", uri, false);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest("POST", uri, true);
            r.body = formData.data;
            // Content-Type is always form-urlencoded here, while Unity takes it from the form,
            // which switches to multipart/form-data once binary data is added.
            r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return r;
        }

        public static string EscapeURL(string s) => System.Web.HttpUtility.UrlEncode(s);

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out string v) ? v : null;

        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out string v) ? v : null;

        // Done before it returns: the request is made at once.
        public AsyncOperation Send()
        {
            Web.Response r = Web.Request(method, url, requestHeaders, body);
            responseCode = r.code;
            responseHeaders = r.headers;
            isNetworkError = r.code == 0;
            error = isNetworkError ? r.error : r.code >= 400 ? "HTTP/1.1 " + r.code + " " + r.reason : null;
            if (downloadHandler != null)
            {
                downloadHandler.data = r.data;
            }
            return new AsyncOperation { isDone = true };
        }

        /// <summary>
        /// Empty, because nothing native is held here, unlike Unity, whose Dispose frees the native
        /// request and its handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }

    internal static class Web
    {
        internal class Response
        {
            public long code;
            public string reason;
            public string error;
            public byte[] data = new byte[0];
            public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Every request here gives up after 30 seconds and does not use a proxy, while Unity's
        /// request timeout defaults to 0, meaning no limit.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

        // With UNITY_WEB_BASE set, the base replaces scheme and host; path and query are kept as written.
        internal static string Target(string url)
        {
            string webBase = Environment.GetEnvironmentVariable("UNITY_WEB_BASE");
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            if (string.IsNullOrEmpty(webBase) || scheme < 0)
            {
                return url;
            }
            int path = url.IndexOfAny(new[] { '/', '?' }, scheme + 3);
            return webBase.TrimEnd('/') + (path < 0 ? "/" : url.Substring(path));
        }

        internal static Response Request(string method, string url, Dictionary<string, string> headers, byte[] body)
        {
            string target = Target(url);
            Response r = new Response();
            try
            {
                HttpRequestMessage m = new HttpRequestMessage(new HttpMethod(method), target);
                if (body != null)
                {
                    m.Content = new ByteArrayContent(body);
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (!m.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        {
                            m.Content ??= new ByteArrayContent(new byte[0]);
                            m.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                using HttpResponseMessage res = client.SendAsync(m).GetAwaiter().GetResult();
                r.code = (long)res.StatusCode;
                r.reason = res.ReasonPhrase;
                r.data = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                foreach (var h in res.Headers)
                {
                    r.headers[h.Key] = string.Join(", ", h.Value);
                }
                foreach (var h in res.Content.Headers)
                {
                    r.headers[h.Key] = string.Join(", ", h.Value);
                }
                Engine.Print("[web] " + method + " " + target + " -> " + r.code);
            }
            catch (Exception e)
            {
                r.code = 0;
                r.error = e.InnerException?.Message ?? e.Message;
                Engine.Print("[web] " + method + " " + target + " -> error: " + r.error);
            }
            return r;
        }
    }
}
