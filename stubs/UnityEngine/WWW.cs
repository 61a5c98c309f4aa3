// Stand-in for the Unity engine: WWW and WWWForm, for real through HttpClient (which honours HTTP_PROXY).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient Client = new HttpClient();
        readonly Task _task;
        byte[] _bytes = new byte[0];
        string _error;
        Dictionary<string, string> _headers = new Dictionary<string, string>();

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        // GET when data is null, else POST; the request starts at once.
        public WWW(string url, byte[] data, Dictionary<string, string> headers)
        {
            this.url = url;
            _task = Send(data, headers);
        }

        async Task Send(byte[] data, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(data == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (data != null)
                {
                    request.Content = new ByteArrayContent(data);
                }
                foreach (var header in headers ?? new Dictionary<string, string>())
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var response = await Client.SendAsync(request))
                {
                    var bytes = await response.Content.ReadAsByteArrayAsync();
                    int status = (int)response.StatusCode;
                    // Upper-case names as Unity gives them, with the status line under "STATUS".
                    var result = new Dictionary<string, string>();
                    result["STATUS"] = "HTTP/" + response.Version + " " + status + " " + response.ReasonPhrase;
                    foreach (var header in response.Headers.Concat(response.Content.Headers))
                    {
                        result[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    }
                    _headers = result;
                    _bytes = bytes;
                    // Unity sets no error for 304 Not Modified.
                    if (status >= 400)
                    {
                        _error = status + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return _task.IsCompleted; } }
        public string error { get { return isDone ? _error : null; } }
        public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public Dictionary<string, string> responseHeaders { get { return isDone ? _headers : new Dictionary<string, string>(); } }
    }

    public class WWWForm
    {
        readonly List<string> _fields = new List<string>();

        public void AddField(string k, string v)
        {
            _fields.Add(WebUtility.UrlEncode(k) + "=" + WebUtility.UrlEncode(v));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", _fields)); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
