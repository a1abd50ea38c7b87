// Part of the stand-in for the Unity engine: WWW, a real HTTP GET (through the http_proxy setting).
// The request runs when it is made; isDone turns true when the next frame begins.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = true }) { Timeout = TimeSpan.FromSeconds(10) };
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

        public void Dispose() { }
    }
}
