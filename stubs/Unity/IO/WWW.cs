// Stand-in for UnityEngine.WWW and UnityEngine.WWWForm (Unity's HTTP request): real HTTP in the background.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The setting UNITY_WWW_HOSTS ("host=127.0.0.1:5080;host2=127.0.0.1:5081") maps a host name to an
    /// address on this machine: the request goes to plain http://address with the URL's path and query.
    /// Unmapped hosts fail at once as offline.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// The 30-second limit belongs to this stub. Unity's WWW has no timeout of its own. A
        /// request that runs past the limit ends with the error "Request timeout".
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static int inFlight;
        /// <summary>Stand-in only: requests not answered yet (the host waits for them between frames).</summary>
        public static int InFlight { get { return inFlight; } }
        volatile bool done;
        string _error;
        byte[] _bytes = new byte[0];

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public string error { get { return done ? _error : null; } }
        public byte[] bytes { get { return done ? _bytes : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(_bytes) : ""; } }
        public override bool keepWaiting { get { return !done; } }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            string target = MapUrl(url);
            if (target == null)
            {
                _error = "Cannot resolve destination host";
                done = true;
                return;
            }
            System.Threading.Interlocked.Increment(ref inFlight);
            Task.Run(() => Send(target, postData, headers));
        }

        static string MapUrl(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return null;
            string hosts = Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS") ?? "";
            foreach (string pair in hosts.Split(';'))
            {
                string[] kv = pair.Split('=');
                if (kv.Length == 2 && string.Equals(kv[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                    return "http://" + kv[1].Trim() + uri.PathAndQuery;
            }
            return null;
        }

        async Task Send(string target, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using (HttpResponseMessage resp = await client.SendAsync(req))
                {
                    _bytes = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (TaskCanceledException) { _error = "Request timeout"; }
            catch (Exception) { _error = "Cannot connect to destination host"; }
            finally { done = true; System.Threading.Interlocked.Decrement(ref inFlight); }
        }
    }

    /// <summary>
    /// This stub takes only text fields. Unlike Unity's WWWForm, it has no integer AddField, no
    /// AddBinaryData and no headers property.
    /// </summary>
    public class WWWForm
    {
        readonly StringBuilder fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (fields.Length > 0) fields.Append('&');
            fields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }
    }
}
