// Stand-in for the engine's WWW: a real HTTP GET or POST (or a file:// read) running in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : YieldInstruction, IDisposable
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task task;

        public WWW(string url) : this(url, null)
        {
        }

        // With a body it POSTs it as a form post, as the engine does.
        public WWW(string url, byte[] postData)
        {
            task = Task.Run(() => Fetch(url, postData));
        }

        public bool isDone => task.IsCompleted;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        internal override bool Wait => !isDone;

        async Task Fetch(string url, byte[] postData)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                // A client per request, so it takes the proxy setting (HttpClient.DefaultProxy) in force now.
                using var http = new HttpClient();
                var body = postData == null ? null : new ByteArrayContent(postData);
                if (body != null)
                {
                    body.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                using (var r = body == null ? await http.GetAsync(uri, cancel.Token) : await http.PostAsync(uri, body, cancel.Token))
                {
                    bytes = await r.Content.ReadAsByteArrayAsync();
                    error = r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void Dispose() => cancel.Cancel();
    }
}
