// Stand-in for Unity's UnityEngine.Networking: UnityWebRequest does real HTTP(S) through HttpClient
// on a Task, or reads a local file (a path with no scheme, or file://), also on a Task; the
// coroutine runner polls isDone each frame. While a request is in flight, each frame waits up to
// Engine.DeltaTime of real time for it (see Runtime.Step), so frames then pace like real ones.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        volatile bool done;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get { return done; } }
        /// <summary>null on success.</summary>
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }
        /// <summary>
        /// Jumps from 0 to 1 when the request finishes, with none of the partial values Unity
        /// reports while a download runs.
        /// </summary>
        public float downloadProgress { get { return done ? 1f : 0f; } }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Runtime.webTasks.Add(Task.Run(Run));
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        async Task Run()
        {
            try
            {
                byte[] body;
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                    {
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (request.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                            if (request.Content == null) request.Content = new ByteArrayContent(new byte[0]);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            responseCode = (long)response.StatusCode;
                            body = await response.Content.ReadAsByteArrayAsync();
                            if (responseCode >= 400)
                            {
                                isHttpError = true;
                                error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                            }
                        }
                    }
                }
                else
                {
                    string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                    body = File.ReadAllBytes(path);
                    responseCode = 200;
                }
                if (downloadHandler != null) downloadHandler.data = body;
            }
            catch (Exception)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
            }
            finally
            {
                done = true;
            }
        }
    }
}
