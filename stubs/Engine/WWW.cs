// Stand-in for Unity's WWW: real HTTP through one HttpClient, done asynchronously; `yield return www` waits for the reply.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true }) { Timeout = TimeSpan.FromSeconds(30) };
        internal static int pending;

        readonly string _url;
        volatile bool _done;
        byte[] _bytes = new byte[0];
        string _error;
        Dictionary<string, string> _headers = new Dictionary<string, string>();
        string _headersString = "";
        AssetBundle _bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url;
            Interlocked.Increment(ref pending);
            Task.Run(() => Fetch(url, postData, headers));
        }
        WWW(string url, AssetBundle bundle) { _url = url; _bundle = bundle; _done = true; }

        async Task Fetch(string url, byte[] body, Dictionary<string, string> headers)
        {
            try
            {
                var req = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (body != null)
                {
                    req.Content = new ByteArrayContent(body);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var kv in headers)
                    {
                        if (req.Content != null && kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            req.Content.Headers.Remove(kv.Key);
                            req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                        }
                        else req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    }
                using (var resp = await client.SendAsync(req).ConfigureAwait(false))
                {
                    var bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var status = "HTTP/" + resp.Version.Major + "." + resp.Version.Minor + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    var dict = new Dictionary<string, string> { ["STATUS"] = status };
                    var sb = new StringBuilder(status).Append('\n');
                    foreach (var h in resp.Headers.NonValidated.Concat(resp.Content.Headers.NonValidated))
                    {
                        foreach (var v in h.Value) sb.Append(h.Key).Append(": ").Append(v).Append('\n');
                        dict[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    }
                    _bytes = bytes;
                    _headers = dict;
                    _headersString = sb.ToString();
                    if (!resp.IsSuccessStatusCode) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                _error = ex is TaskCanceledException ? "Request timeout" : ex.Message;
                _headers = new Dictionary<string, string>();
                _headersString = "";
            }
            finally
            {
                _done = true;
                Interlocked.Decrement(ref pending);
            }
        }

        public override bool keepWaiting { get { return !_done; } }
        public bool isDone { get { return _done; } }
        /// <summary>
        /// Progress jumps from 0 straight to 1 when the reply is in, whereas Unity's WWW reports
        /// the fraction downloaded as it goes.
        /// </summary>
        public float progress { get { return _done ? 1f : 0f; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
        public string text { get { return _done ? Encoding.UTF8.GetString(_bytes) : ""; } }
        public Dictionary<string, string> responseHeaders { get { return _done ? _headers : new Dictionary<string, string>(); } }
        string responseHeadersString { get { return _headersString; } }
        public Texture2D texture { get { return new Texture2D(2, 2); } }
        /// <summary>
        /// The bundle is a blank one named by the URL, made on first read and kept. The reply's
        /// bytes are never loaded as a bundle, unlike Unity, which builds the bundle from the
        /// downloaded data.
        /// </summary>
        public AssetBundle assetBundle { get { return _bundle ?? (_bundle = new AssetBundle { name = _url }); } }
        /// <summary>
        /// Disposing has no effect here, so a running request still finishes and fills in its
        /// fields, whereas Unity's Dispose aborts the download and frees the data.
        /// </summary>
        public void Dispose() { }

        /// <summary>application/x-www-form-urlencoded escaping.</summary>
        public static string EscapeURL(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            var b = Encoding.UTF8.GetBytes(s);
            return Encoding.ASCII.GetString(WebUtility.UrlEncodeToBytes(b, 0, b.Length));
        }

        // No download: the asset bundles are not here; answers at once with a blank bundle.
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, new AssetBundle { name = url }); }
    }
}
