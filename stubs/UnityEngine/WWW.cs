// Part of the stand-in for the Unity engine: WWW, a real HTTP GET (through the http_proxy setting).
// The request runs when it is made; isDone turns true when the next frame begins.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        // the http_proxy setting as it is at each request (.NET's own default proxy reads it only once a process)
        static HttpClient Client()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
            var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new System.Net.WebProxy(proxy) };
            return new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
        }
        readonly int made = Engine.frameStarts;

        public string url { get; }
        public string text { get; } = "";
        public byte[] bytes { get; } = Array.Empty<byte>();
        public string error { get; }
        public bool isDone => Engine.frameStarts > made;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                using var client = Client();
                using var resp = client.GetAsync(url).GetAwaiter().GetResult();
                bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                text = System.Text.Encoding.UTF8.GetString(bytes);
                if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException || e is UriFormatException)
            {
                error = e.InnerException?.Message ?? e.Message;
            }
        }
    }
}
